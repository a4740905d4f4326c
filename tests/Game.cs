// Test helper: loads a scene through the example's builders and runs frames without waiting.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        /// <summary>A fresh engine with the given prefs, the scene loaded and its first frame run.</summary>
        public static void Load(string scene, params (string key, int value)[] prefs)
        {
            Host.Reset();
            Host.isEditor = false;
            Example.Scenes.Register();
            foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
            Host.LoadScene(scene);
            Host.Frame();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Host.Frame();
        }

        public static void Seconds(float seconds) => Frames((int)System.Math.Ceiling(seconds * 60));

        /// <summary>Presses a button for one frame, then releases it.</summary>
        public static void Press(string button)
        {
            Input.SetButton(button, true);
            Host.Frame();
            Input.SetButton(button, false);
            Host.Frame();
        }

        public static void Send(string objectName, string method, string arg = null)
        {
            Example.Program.Send(objectName, method, arg);
            Host.Frame();
        }

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        public static string Shown() => Example.Program.Show();
    }
}
