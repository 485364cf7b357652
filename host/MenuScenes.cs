// The host's menu scenes (Splashscreen, Main Menu, Map, EndBriefing, End Scene) and their prefabs, built in
// code in their plainest working form: the objects, names and fields that the scripts look up or bind, no art.
// GUI objects are named so that `click NAME` finds them: a button is named after the message it sends.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class MenuScenes
    {
        /// <summary>
        /// Each scene goes through Scene, so its managers and main camera exist before the
        /// builder's own objects. The integers passed to RegisterScene are kept as given.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterResource("Interface/LoadingScreen", Engine.Prefab(LoadingScreen));
            Engine.RegisterResource("Misc/Theme Sound", Engine.Prefab(ThemeSound));
            Engine.RegisterScene("Splashscreen", 0, Scene(BuildSplash));
            Engine.RegisterScene("Main Menu", 21, Scene(BuildMainMenu));
            Engine.RegisterScene("Map", 22, Scene(BuildMap));
            Engine.RegisterScene("EndBriefing", 23, Scene(BuildEndBriefing));
            Engine.RegisterScene("End Scene", 24, Scene(BuildEndScene));
        }

        /// <summary>
        /// Creates the persistent managers (cscr_GUIManager, cscr_AudioManager with its theme clips) unless they
        /// exist. A scene builder calls it first, so the GUI manager wakes before the GUI components.
        /// </summary>
        public static void Managers()
        {
            // Both managers are looked up first, so loading another scene does not add a second
            // one. Because of the early return, an audio manager that already exists keeps the
            // clips it was given.
            if (!UnityEngine.Object.FindObjectOfType(typeof(cscr_GUIManager)))
                new GameObject("cscr_GUIManager").AddComponent<cscr_GUIManager>();
            if (UnityEngine.Object.FindObjectOfType(typeof(cscr_AudioManager)))
                return;
            var audio = new GameObject("cscr_AudioManager").AddComponent<cscr_AudioManager>();
            audio.mainSound = Clip("Main Theme");
            audio.briefingSound = Clip("Briefing Theme");
            audio.playingSound = Clip("Playing Theme");
            audio.endSound = Clip("End Theme");
        }

        /// <summary>Adds a child GUI component at x, y (pixels from the parent's rect) in the centred layout.</summary>
        public static T Gui<T>(Transform parent, string name, float x, float y, float w, float h, string text = null) where T : XGUIComponent
        {
            // A null parent leaves the object at the scene root. The level prefabs in
            // MissionScenes use this for the objective label.
            var go = new GameObject(name);
            go.transform.parent = parent;
            return Place(go.AddComponent<T>(), x, y, w, h, text);
        }

        /// <summary>A button that sends message (with argument, if any) up to its receiver.</summary>
        public static XButton Button(Transform parent, string name, string message, string argument, float x, float y, float w = 200, float h = 40)
        {
            // The name is also the button's label. Dialog passes the same string as name and
            // message, so `click NAME` sends the message it reads.
            XButton button = Gui<XButton>(parent, name, x, y, w, h, name);
            button.str_message = message;
            button.str_argument = argument;
            return button;
        }

        /// <summary>A dialog box with a text and one button per receiver method, each named after its method.</summary>
        public static XBox Dialog(Transform parent, string name, string text, params string[] methods)
        {
            // Every dialog has the same box: 500 by 200 at 362, 250. Buttons sit at x = 30 + 240 *
            // i. With two methods they land at 30 and 270, each 200 wide. A call such as Dialog(t,
            // "Won Dialog", null) binds the null to text, so methods is empty and the box has
            // neither text nor buttons.
            XBox box = Gui<XBox>(parent, name, 362, 250, 500, 200, text);
            for (int i = 0; i < methods.Length; i++)
                Button(box.transform, methods[i], methods[i], null, 30 + 240 * i, 140, 200);
            return box;
        }

        public static Texture2D Tex(string name)
        {
            // A blank 64 by 64 texture that carries only its name.
            return new Texture2D(64, 64) { name = name };
        }

        public static AudioClip Clip(string name)
        {
            // An empty clip that carries only its name.
            return new AudioClip { name = name };
        }

        private static T Place<T>(T component, float x, float y, float w, float h, string text) where T : XGUIComponent
        {
            // z is 0 here. The loading screen sets its own z afterwards. Text is written only when
            // given, so an omitted text leaves the component's own.
            component.transform.localPosition = new Vector3(x, y, 0f);
            component.width = w;
            component.height = h;
            component.scaleMode = 1;
            if (text != null) component.Text = text;
            return component;
        }

        /// <summary>Sets a private [SerializeField] field, as the inspector would.</summary>
        internal static void Bind(object target, string field, object value)
        {
            // GetField with these flags searches the runtime type for a non-public instance field.
            // A wrong field name gives null, and SetValue then throws. A value of the wrong type
            // makes SetValue throw as well.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static Action Scene(Action build)
        {
            return () =>
            {
                // Managers runs first so the GUI manager wakes before any GUI component the
                // builder adds. The camera is tagged MainCamera, which is what Camera.main looks
                // for.
                Managers();
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                build();
            };
        }

        private static GameObject ThemeSound()
        {
            // The tag is how the object can be found by tag. The source loops so the theme keeps
            // playing.
            var go = new GameObject("Theme Sound") { tag = "ThemeSound" };
            go.AddComponent<AudioSource>().loop = true;
            return go;
        }

        private static GameObject LoadingScreen()
        {
            var go = new GameObject("LoadingScreen");
            go.AddComponent<cscr_LoadingBar>();
            // Place needs the XProgressBar found on the object once cscr_LoadingBar is added. If
            // it is missing, Place dereferences null.
            Place(go.GetComponent<XProgressBar>(), 312, 600, 400, 30, "0%");
            go.transform.localPosition = new Vector3(312, 600, -1f); // drawn over the scene
            var circle = new GameObject("LoadingCircle");
            circle.transform.parent = go.transform;
            circle.AddComponent<MeshRenderer>();
            circle.AddComponent<cscr_ProgressCircular>();
            return go;
        }

        private static void BuildSplash()
        {
            // An instance is created directly in the splash scene, separate from the registered
            // Theme Sound prefab.
            ThemeSound();
            var splash = new GameObject("Splashscreen").AddComponent<cscr_SplashScreen>();
            splash.image = Tex("Logo");
            splash.sound = Clip("Splash Sound");
            // This must match the name under which Register adds the main menu scene.
            splash.sceneToLoad = "Main Menu";
        }

        private static void BuildMainMenu()
        {
            var menu = new GameObject("Main Menu").AddComponent<cscr_MainMenu>();
            menu.afkTimer = 60f;
            // Each item is both the button's name and its message. The rows run down from y = 250
            // in steps of 60, so Exit sits at 490.
            string[] items = { "NewGame", "Continue", "Options", "HelpCredits", "Exit" };
            for (int i = 0; i < items.Length; i++)
                Button(menu.transform, items[i], items[i], null, 80, 250 + 60 * i);

            var end = new GameObject("EndScreen").AddComponent<cscr_EndScreen>();
            Transform t = end.transform;
            // Only the new game and exit dialogs get buttons here. The other six are empty boxes,
            // so every dialog field still refers to an object.
            end.xbox_newgamescreen = Dialog(t, "New Game Dialog", "Start a new game?", "ButtonClickStartNewGame", "ButtonClickDisappearWindow");
            end.xbox_exitgame = Dialog(t, "Exit Dialog", "Quit the game?", "ButtonClickExitGame", "ButtonClickDisappearWindow");
            end.xbox_winningscreen = Dialog(t, "Won Dialog", null);
            end.xbox_losingscreen = Dialog(t, "Lost Dialog", null);
            end.xbox_restartmission = Dialog(t, "Restart Dialog", null);
            end.xbox_exitmenuscreenmap = Dialog(t, "Exit To Map Dialog", null);
            end.xbox_exitmenuscreenmainmenu = Dialog(t, "Exit To Menu Dialog", null);
            end.xbox_newordersscreen = Dialog(t, "New Orders Dialog", null);

            menu.optionViewer = BuildOptions();
            menu.helpViewer = BuildHelp();
        }

        /// <summary>
        /// The mission scenes register this same builder as their options menu.
        /// </summary>
        internal static cscr_OptionsScreen BuildOptions()
        {
            var options = new GameObject("OptionsScreen").AddComponent<cscr_OptionsScreen>();
            Transform panel = Gui<XBox>(options.transform, "Options Panel", 362, 80, 600, 600, "Options").transform;
            options.xsl_quality = Slider(panel, "Quality", "1", 40);
            // Quality steps by 1 and gets 6 segments. The other sliders step by 0.1.
            options.xsl_quality.segments = 6;
            options.xsl_mouse_sensitivity = Slider(panel, "Camera", "0.1", 100);
            options.xsl_background_volume = Slider(panel, "Music", "0.1", 160);
            options.xsl_sfx_volume = Slider(panel, "SFX", "0.1", 220);
            // Resolution keeps the arrow buttons, but a button with no message shows the value in
            // place of a slider.
            Arrows(panel, "Resolution", "1", 280);
            options.xbtn_resolution = Button(panel, "Resolution", null, null, 220, 280, 160);
            options.cbox_mute_volume = Checkbox(panel, "Mute", 340);
            options.cbox_fullscreen = Checkbox(panel, "Fullscreen", 400);
            Button(panel, "Btn_Apply", "Btn_Apply", null, 80, 520);
            Button(panel, "Btn_Cancel", "Btn_Cancel", null, 320, 520);
            // The panel is hidden only after all its children are built, so the options screen
            // starts hidden.
            panel.gameObject.SetActive(false);
            return options;
        }

        /// <summary>A slider row with its -step and +step buttons, named e.g. "Music_-0.1" and "Music_0.1".</summary>
        private static XSlider Slider(Transform panel, string type, string step, float y)
        {
            // A row lays out as "-" at x 160 (40 wide), the slider at 220 (160 wide, ending at
            // 380) and "+" at 400.
            Arrows(panel, type, step, y);
            return Gui<XSlider>(panel, type, 220, y, 160, 40);
        }

        private static void Arrows(Transform panel, string type, string step, float y)
        {
            // For type "Music" with step "0.1" the buttons are named "Music_-0.1" and "Music_0.1".
            // Both send "Slider_Buttons" with their own name as the argument. Setting Text
            // afterwards swaps the name label for the sign.
            Button(panel, type + "_-" + step, "Slider_Buttons", type + "_-" + step, 160, y, 40).Text = "-";
            Button(panel, type + "_" + step, "Slider_Buttons", type + "_" + step, 400, y, 40).Text = "+";
        }

        private static XTexture Checkbox(Transform panel, string name, float y)
        {
            XTexture box = Gui<XTexture>(panel, name, 220, y, 40, 40);
            box.texture = Tex("Checkmark");
            box.bool_checkbox = true;
            return box;
        }

        private static cscr_HelpViewer BuildHelp()
        {
            var help = new GameObject("HelpViewer").AddComponent<cscr_HelpViewer>();
            help.library = new GameObject("HelpLibrary").AddComponent<cscr_HelpLibrary>();
            help.library.transform.parent = help.transform;
            string[] titles = { "Controls", "Objectives", "Credits" };
            for (int i = 0; i < titles.Length; i++)
            {
                var topic = new GameObject(titles[i]).AddComponent<cscr_Topic>();
                topic.transform.parent = help.library.transform;
                topic.title = titles[i];
                topic.image = Tex(titles[i]);
                // The topics are linked by index, with -1 marking an end. Controls gets (-1, 1),
                // Objectives (0, 2) and Credits (1, -1).
                topic.prevIndex = i - 1;
                topic.nextIndex = i + 1 < titles.Length ? i + 1 : -1;
            }
            XBox container = Gui<XBox>(help.transform, "Help", 362, 80, 600, 600);
            // These viewer fields are private, so they are set by name through Bind. A renamed
            // field makes Bind throw.
            Bind(help, "xcom_container", container);
            Bind(help, "xbox_contentbox", Gui<XBox>(container.transform, "Help Content", 20, 20, 560, 480));
            Bind(help, "xbox_previousbutton", Button(container.transform, "ButtonPrevious", "ButtonPrevious", null, 20, 540, 160));
            Bind(help, "xbox_nextbutton", Button(container.transform, "ButtonNext", "ButtonNext", null, 220, 540, 160));
            // The close button is the one part that is not bound. It only sends its message.
            Button(container.transform, "ButtonClose", "ButtonClose", null, 420, 540, 160);
            container.gameObject.SetActive(false);
            return help;
        }

        private static void BuildMap()
        {
            var map = new GameObject("Map").AddComponent<cscr_MapGUI>();
            // Both arrays hold 20 entries, one per level scene registered in MissionScenes.
            map.xbutton_buttons = new XButton[20];
            map.t2d_highlightImage = new Texture2D[20];
            for (int i = 0; i < 20; i++)
            {
                // The invariant culture keeps the button argument a plain digit string.
                string n = (i + 1).ToString(CultureInfo.InvariantCulture);
                // The buttons form a grid of 5 columns and 4 rows. For i = 7, "Level 8" sits at x
                // = 112 + 160 * 2 = 432 and y = 120 + 100 * 1 = 220.
                map.xbutton_buttons[i] = Button(map.transform, "Level " + n, "ButtonLevel", n, 112 + 160 * (i % 5), 120 + 100 * (i / 5), 140, 60);
                map.xbutton_buttons[i].style.normal.background = Tex("Level " + n);
                map.t2d_highlightImage[i] = Tex("Level " + n + " Highlight");
            }
            Button(map.transform, "ButtonMainMenu", "ButtonMainMenu", null, 112, 600);
            Button(map.transform, "EnterMission", "EnterMission", null, 712, 600);
        }

        private static void BuildEndBriefing()
        {
            var briefing = new GameObject("Briefing").AddComponent<cscr_BriefingGUI>();
            // This must match the name under which the map scene is registered.
            briefing.str_levelSelect = "Map";
            briefing.xbox_guiContainer = Gui<XBox>(briefing.transform, "Briefing Panel", 212, 80, 600, 600);
            Button(briefing.xbox_guiContainer.transform, "EnterButton", "EnterButton", null, 80, 520);
            Button(briefing.xbox_guiContainer.transform, "ContinueButton", "ContinueButton", null, 320, 520);
        }

        private static void BuildEndScene()
        {
            var end = new GameObject("End Scene").AddComponent<cscr_EndSceneController>();
            end.Logo = Tex("Logo");
            end.whitebg = Tex("White");
        }
    }
}
