// The start: does Unity's part. It builds the scene, points the game's web address at the
// stand-in server, and runs the engine stand-in's player loop, reading the device's lines
// (tap NAME, touch X Y, wait SECONDS, back, pause, resume, screen, quit) from standard input between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace ArenaStarsStart {
    public static class Program {
        public static int Main(string[] args) {
            Scene.PointWebAddressAtStandInServer();
            Scene.Build();

            var lines = new BlockingCollection<string>();
            new Thread(() => {
                string line;
                while ((line = Console.In.ReadLine()) != null) {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double nextFrame = 0;
            int waitFrames = 0;
            while (!PlayerLoop.quitting) {
                if (waitFrames == 0 && lines.TryTake(out string line)) {
                    waitFrames = Device.Run(line);
                    continue;
                }
                if (waitFrames == 0 && lines.IsCompleted) {
                    break;
                }
                // Frames run in real time, so web requests and timers keep their pace.
                double wait = nextFrame - clock.Elapsed.TotalSeconds;
                if (wait > 0) {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds - PlayerLoop.fixedStep) + PlayerLoop.fixedStep;
                PlayerLoop.Frame();
                if (waitFrames > 0) {
                    waitFrames--;
                }
            }
            PlayerLoop.Quit();
            return 0;
        }
    }

    /// <summary>The stand-in phone's screen and touch panel.</summary>
    public static class Device {
        /// <summary>Runs one device line; returns how many frames to run before the next one.</summary>
        public static int Run(string line) {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) {
                return 0;
            }
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0]) {
            case "tap":
                GameObject target = FindActive(arg);
                if (target == null) {
                    Console.WriteLine("no active object named " + arg);
                } else {
                    UICamera.Tap(target);
                }
                return 1;
            case "touch":
                string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                UnityEngine.Device.Touch(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                return 1;
            case "wait":
                return Math.Max(1, (int)Math.Round(double.Parse(arg, CultureInfo.InvariantCulture) / PlayerLoop.fixedStep));
            case "back":
                UnityEngine.Device.PressKey(KeyCode.Escape);
                return 2;
            case "pause":
            case "resume":
                PlayerLoop.Pause(parts[0] == "pause");
                return 1;
            case "screen":
                Console.Write(Screen());
                return 0;
            case "quit":
                PlayerLoop.quitting = true;
                return 0;
            default:
                Console.WriteLine("unknown line: " + line);
                return 0;
            }
        }

        /// <summary>
        /// The first active object of that name, or the Nth (Name#N) in the order the screen
        /// shows them; a name may be led by names of its ancestors (Parent/Name) to tell apart
        /// objects that share one.
        /// </summary>
        public static GameObject FindActive(string path) {
            int n = 1, hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int nth)) {
                n = nth;
                path = path.Substring(0, hash);
            }
            string[] names = path.Split('/');
            foreach (GameObject go in PlayerLoop.AllGameObjects) {
                if (go.activeInHierarchy && go.name == names[names.Length - 1] && HasAncestors(go.transform.parent, names, names.Length - 2) && --n == 0) {
                    return go;
                }
            }
            return null;
        }

        static bool HasAncestors(Transform t, string[] names, int i) {
            for (; i >= 0 && t != null; t = t.parent) {
                if (t.name == names[i]) {
                    i--;
                }
            }
            return i < 0;
        }

        /// <summary>Each active object with a label's text or a sprite's name, indented by depth.</summary>
        public static string Screen() {
            var text = new System.Text.StringBuilder();
            foreach (GameObject go in PlayerLoop.AllGameObjects) {
                if (!go.activeInHierarchy) {
                    continue;
                }
                UILabel label = go.GetComponent<UILabel>();
                UISprite sprite = go.GetComponent<UISprite>();
                if (label == null && sprite == null) {
                    continue;
                }
                int depth = 0;
                for (Transform t = go.transform.parent; t != null; t = t.parent) {
                    depth++;
                }
                text.Append(' ', depth * 2).Append(go.name);
                if (label != null) {
                    text.Append(" \"").Append(label.text).Append('"');
                }
                if (sprite != null) {
                    text.Append(" [").Append(sprite.spriteName).Append(']');
                }
                text.Append('\n');
            }
            return text.ToString();
        }
    }
}
