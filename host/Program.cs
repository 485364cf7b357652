// The start: a headless host that does the engine's part. It registers the scenes and prefabs, runs the
// player loop at a fixed step from Splashscreen, is the input device, and takes typed commands.
using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public const float Step = 0.02f;

        public static int Main(string[] args)
        {
            Setup();
            Engine.LoadLevel("Splashscreen");
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                try { Execute(line); }
                catch (FormatException e) { Console.WriteLine("? " + e.Message); }
            }
            return 0;
        }

        /// <summary>Registers every scene and prefab; the scenes and prefabs come with their issues.</summary>
        public static void Setup()
        {
            MenuScenes.Register();
            MissionScenes.Register();
        }

        public static void Frames(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Step));
            for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Step(Step);
        }

        /// <summary>Points at x, y for a frame, as a mouse stands over the spot before it presses, then clicks.</summary>
        public static void Click(float x, float y, int button = 0)
        {
            InputDevice.MoveMouse(x, y);
            Engine.Step(Step);
            InputDevice.PressMouse(button);
            Engine.Step(Step);
            InputDevice.ReleaseMouse(button);
            Engine.Step(Step);
        }

        /// <summary>Presses the button at x1, y1, moves to x2, y2 over ten frames and releases it there.</summary>
        public static void Drag(float x1, float y1, float x2, float y2, int button = 0)
        {
            InputDevice.MoveMouse(x1, y1);
            Engine.Step(Step);
            InputDevice.PressMouse(button);
            Engine.Step(Step);
            for (int i = 1; i <= 10; i++)
            {
                InputDevice.MoveMouse(x1 + (x2 - x1) * i / 10f, y1 + (y2 - y1) * i / 10f);
                Engine.Step(Step);
            }
            InputDevice.ReleaseMouse(button);
            Engine.Step(Step);
        }

        public static void Key(KeyCode key)
        {
            InputDevice.PressKey(key);
            Engine.Step(Step);
            InputDevice.ReleaseKey(key);
            Engine.Step(Step);
        }

        /// <summary>Clicks the centre of the active GUI component of that name, after its scale mode's matrix.</summary>
        public static bool ClickNamed(string name, int button = 0)
        {
            foreach (XGUIComponent c in UnityEngine.Object.FindObjectsOfType<XGUIComponent>())
            {
                if (c.name != name) continue;
                Rect r = c.GetPosition();
                Vector3 p = new Vector3(r.center.x, r.center.y, 0f);
                if (c.scaleMode == 1) p = cscr_GUIManager.Instance.CenterRescaleMatrix().MultiplyPoint3x4(p);
                else if (c.scaleMode == 2) p = cscr_GUIManager.Instance.BottomCenterRescaleMatrix().MultiplyPoint3x4(p);
                Click(p.x, p.y, button);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs one typed command: click NAME, click X Y, rclick X Y, drag X1 Y1 X2 Y2 [BUTTON], scroll AMOUNT,
        /// key KEYCODE, hold KEYCODE, release KEYCODE, wait SECONDS, screen, quit.
        /// </summary>
        public static void Execute(string line)
        {
            string[] p = line.Trim().Split(new[] { ' ' }, 2);
            string arg = p.Length > 1 ? p[1].Trim() : "";
            switch (p[0])
            {
                case "":
                    break;
                case "click":
                case "rclick":
                    string[] xy = arg.Split(' ');
                    float x, y;
                    if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                        Click(x, y, p[0] == "click" ? 0 : 1);
                    else if (!ClickNamed(arg, p[0] == "click" ? 0 : 1))
                        throw new FormatException("no GUI component named " + arg);
                    break;
                case "drag":
                    string[] args = arg.Split(' ');
                    if (args.Length < 4 || args.Length > 5)
                        throw new FormatException("drag takes X1 Y1 X2 Y2 [BUTTON]");
                    float[] n = Array.ConvertAll(args, a => float.Parse(a, CultureInfo.InvariantCulture));
                    Drag(n[0], n[1], n[2], n[3], args.Length == 5 ? (int)n[4] : 0);
                    break;
                case "scroll":
                    InputDevice.Scroll(float.Parse(arg, CultureInfo.InvariantCulture));
                    Engine.Step(Step);
                    break;
                case "key":
                    Key(KeyNamed(arg));
                    break;
                case "hold":
                    InputDevice.PressKey(KeyNamed(arg));
                    Engine.Step(Step);
                    break;
                case "release":
                    InputDevice.ReleaseKey(KeyNamed(arg));
                    Engine.Step(Step);
                    break;
                case "wait":
                    Frames(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "screen":
                    foreach (Engine.Drawing d in Engine.Drawn) Console.WriteLine(d);
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    throw new FormatException("unknown command " + p[0]);
            }
        }

        private static KeyCode KeyNamed(string name)
        {
            KeyCode key;
            if (!Enum.TryParse(name, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
                throw new FormatException("no key named " + name);
            return key;
        }
    }
}
