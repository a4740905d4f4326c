// The start: does Unity's part for the game's scripts. It holds the build's scene list, loads
// StartMenu, runs the frame loop at 60 frames a second and takes one command a line.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any argument equal to "--editor" turns the flag on, wherever it appears in the list.
            Host.isEditor = args.Contains("--editor");
            // The Create option makes the ApplicationData folder exist if it is missing. The
            // game's own subfolder is then created under it, and creating it again when it already
            // exists does nothing.
            string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "arena-game");
            System.IO.Directory.CreateDirectory(folder);
            // Preferences are pointed at this file before any scene is registered or loaded, so
            // scripts running from the first frame use it.
            PlayerPrefs.UseFile(System.IO.Path.Combine(folder, "playerprefs.txt"));
            Scenes.Register();
            Host.LoadScene("StartMenu");
            // One frame is run before the first command is read, so the start menu is already up
            // when input begins.
            RunFrames(1);
            string line;
            // The loop ends in three ways: the game asks to quit, input reaches end of file
            // (ReadLine returns null), or the line "quit" is read.
            while (!Host.quitRequested && (line = Console.ReadLine()) != null)
            {
                // A '#' starts a comment that runs to the end of the line.
                int hash = line.IndexOf('#');
                // Only spaces separate words, and runs of them count as one. For example, "press
                // Jump # start" becomes ["press", "Jump"].
                string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Blank lines and comment-only lines are skipped without running a frame.
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                // Any exception is printed after "! " and the loop goes on. This covers a missing
                // argument (index out of range) and a number that fails to parse.
                try { Run(words); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
            }
            return 0;
        }

        static void Run(string[] w)
        {
            // Commands that change input or send messages run one frame afterwards so their effect
            // shows. "axis" and "joysticks" run none; their values take effect on the next frame
            // that runs.
            switch (w[0])
            {
                case "frames": RunFrames(int.Parse(w[1])); break;
                case "press": Input.SetButton(w[1], true); RunFrames(1); break;
                case "release": Input.SetButton(w[1], false); RunFrames(1); break;
                // Invariant culture means "0.5" parses the same under any locale.
                case "axis": Input.SetAxis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture)); break;
                case "key": Input.PressKey(w[1]); RunFrames(1); break;
                // The list is split on commas. With no argument, the joystick list becomes empty.
                case "joysticks": Input.SetJoystickNames(w.Length > 1 ? w[1].Split(',') : new string[0]); break;
                // Every word after the method name is joined back with single spaces. When there
                // are none, the argument is null.
                case "send": Send(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); RunFrames(1); break;
                case "show": Console.Write(Show()); break;
                default: Console.WriteLine("! unknown command: " + w[0]); break;
            }
        }

        /// <summary>GameObject.Find(name).SendMessage(method, arg): what a click, an event trigger or an animation event calls.</summary>
        public static void Send(string objectName, string method, string arg)
        {
            GameObject target = GameObject.Find(objectName);
            // A missing target is reported rather than thrown, so the command loop prints it
            // without the "! " exception path.
            if (target == null) { Console.WriteLine("! no active object named " + objectName); return; }
            target.SendMessage(method, arg);
        }

        /// <summary>Runs frames at real time, 60 a second, until done or the game quits.</summary>
        public static void RunFrames(int count)
        {
            var clock = Stopwatch.StartNew();
            // Frame i is due at (i+1)*1000/60 ms from the start, using integer division: 16, 33,
            // 50, and so on. Each sleep only waits out the gap to that deadline. A slow frame is
            // therefore caught up by the next ones instead of shifting every later frame. The loop
            // stops early once a quit is requested.
            for (int i = 0; i < count && !Host.quitRequested; i++)
            {
                Host.Frame();
                int wait = (int)((i + 1) * 1000 / 60 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
        }

        /// <summary>The active scene, the selected UI object, the visible texts and images, and the active sprites.</summary>
        public static string Show()
        {
            var sb = new System.Text.StringBuilder();
            // The null-conditional gives null when there is no current event system, and that is
            // printed as "none".
            var selected = UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject;
            sb.AppendLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            sb.AppendLine("selected: " + (selected == null ? "none" : selected.name));
            foreach (Text t in Kit.All<Text>().Where(t => t.enabled && t.text != "" && Kit.Visible(t.transform)))
                sb.AppendLine("text " + t.name + ": " + t.text.Replace("\n", " / "));
            foreach (Image i in Kit.All<Image>().Where(i => i.enabled && Kit.Visible(i.transform)))
                sb.AppendLine("image " + i.name + " (" + (i.sprite == null ? "none" : i.sprite.name) + ") " + i.color);
            // Sprites are not filtered through Kit.Visible, only by renderer enabled and sprite
            // present.
            foreach (SpriteRenderer r in Kit.All<SpriteRenderer>().Where(r => r.enabled && r.sprite != null))
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "sprite {0} ({1}) at {2:F2}, {3:F2}",
                    r.name, r.sprite.name, r.transform.position.x, r.transform.position.y));
            return sb.ToString();
        }
    }
}
