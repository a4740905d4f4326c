// The build's scene list: each scene's name and its builder.
using UnityEngine;

namespace Example
{
    public static class Scenes
    {
        /// <summary>The eleven stages, by the names StageSelectController loads.</summary>
        public static readonly string[] Stages =
        {
            "Temple_I", "Temple_II", "Temple_IV", "Desert_I", "Desert_II", "Desert_III", "Desert_IV", "Desert_V",
            "Space_I", "Space_II", "Space_III",
        };

        public static void Register()
        {
            // A second call adds nothing, so the list never holds duplicate names.
            if (Host.scenes.Count > 0) return;
            Host.scenes.Add(new System.Collections.Generic.KeyValuePair<string, System.Action>("StartMenu", StartMenuScene.Build));
            for (int i = 0; i < Stages.Length; i++)
            {
                // The value is copied in each pass so every lambda keeps its own number. Index 0
                // gives Temple_I levelID 1, and index 10 gives Space_III levelID 11.
                int levelId = i + 1;
                Host.scenes.Add(new System.Collections.Generic.KeyValuePair<string, System.Action>(Stages[i], () => StageScene.Build(levelId)));
            }
            // The tutorial is listed last and reuses the stage builder with levelID -99.
            Host.scenes.Add(new System.Collections.Generic.KeyValuePair<string, System.Action>("Tutorial", () => StageScene.Build(-99)));
        }
    }
}
