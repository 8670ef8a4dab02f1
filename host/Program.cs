// The program's start: does Unity's part and no more. It builds the first scene through the
// engine stand-in's prefab builder, runs the player loop until Application.Quit, and reads
// commands (tap, hold, type, slide, pause, resume, wait, screen, quit) from its arguments and
// standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Host
{
    // The scene's root objects, as Unity's first scene holds them.
    static readonly Type[] SceneObjects = {
        typeof(JSONRequester), typeof(AssetResources), typeof(CatchException), typeof(PurchaseManager), typeof(Tracking), typeof(UnityPush), typeof(AppCamera),
    };

    public static Common BuildScene()
    {
        using (PrefabBuilder.DeferAwake())
        {
            var common = PrefabBuilder.Build("Common", typeof(Common)).GetComponent<Common>();
            for (int i = 0; i <= 6; i++)
            {
                common.transform.Find("HUD" + i);
            }
            common.transform.Find("HUD0/LeftFrameSprite").gameObject.GetComponent<UISprite>();
            common.transform.Find("HUD0/RightFrameSprite").gameObject.GetComponent<UISprite>();
            foreach (var type in SceneObjects) PrefabBuilder.Build(type.Name, type);
            // The UI camera keeps its view one unit to a screen pixel, as the UI is laid out.
            AppCamera.instance.gameObject.AddComponent<UIOrthoCamera>();
            common.top.type = "Top";
            // The scene marks the shared page parts so that pages don't take them along when they go.
            foreach (PagePartsBase shared in new PagePartsBase[] { common.header, common.footer, common.message, common.background, common.storyTrigger }) shared.sharedParts = true;
            // The header's back button sends its click to Common.
            PrefabBuilder.Sends(common.header.backButtonGo.transform, common, "HeaderBackButton");
            // The overlay's close button sits in the overlay and sends its click to Common.
            common.overlayModalCloseButtonGo_.transform.parent = common.overlayModalGo.transform;
            PrefabBuilder.Sends(common.overlayModalCloseButtonGo_.GetComponent<UIImageButton>(), common, "OverlayModalCloseButton");
            // The footer's ticker texts sit in the ticker, which hides with them.
            foreach (Component c in new Component[] { common.footer.descriptionLabel1, common.footer.tweenPos1, common.footer.descriptionLabel2, common.footer.tweenPos2 })
                c.transform.parent = common.footer.descriptionGo.transform;
            // The terms panel waits hidden too, until its button (or the tutorial) opens it.
            common.top.termGo.GetComponent<TermParts>();
            common.top.termGo.SetActive(false);
            common.top.mailButton.GetComponent<MailButton>();
            // The medal exchange button prefab carries its exchange button.
            common.exchangeButton.GetComponent<ExchangeImageButton>();
            // The cloud save modal waits hidden in the title screen until its button opens it.
            common.top.googlePlusModalGo.GetComponent<GooglePlusModal>();
            common.top.googlePlusModalGo.SetActive(false);
            // The tips' navigator is made when the tips first show (Loading.CreateNavi): the scene holds
            // none; the tips' text sits in the tips panel, which hides with them.
            UnityEngine.Object.Destroy(common.loading.navi.gameObject);
            common.loading.navi = null;
            common.loading.text.transform.parent = common.loading.tipsGo.transform;
            // The tap and drag effects are prefabs that ObjectPool hands out: each a pooled effect
            // (its movie clip inside) that gives itself back once shown.
            foreach (var effect in new[] { common.tapEffectPrefab, common.dragEffectPrefab })
            {
                effect.AddComponent<EffectBase>();
                effect.SetActive(false);
            }
            // The modal and the select modal wait hidden until the code shows them.
            common.modal.gameObject.SetActive(false);
            common.selectModal.gameObject.SetActive(false);
            return common;
        }
    }

    // Runs one command; false when the program is to end.
    public static bool Execute(string line)
    {
        // Words part at spaces; a word in double quotes may hold spaces (a name such as "New Game Object").
        var words = System.Text.RegularExpressions.Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "tap":
                Tap(words[1], words.Length > 2 ? words[2] : "OnClick");
                PlayerLoop.Frame();
                return true;
            case "hold":
                Hold(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
                return !PlayerLoop.QuitRequested;
            case "type":
                var input = Find(words[1])?.GetComponents<UIInput>().FirstOrDefault();
                if (input == null) Console.WriteLine("type: no input at " + words[1]);
                else Type(input, string.Join(" ", words.Skip(2)));
                PlayerLoop.Frame();
                return true;
            case "pause":
            case "resume":
                // The app goes to the background or comes back, as Unity tells every behaviour.
                PlayerLoop.SendApplicationPause(words[0] == "pause");
                PlayerLoop.Frame();
                return true;
            case "slide":
                var slider = Find(words[1])?.GetComponents<UISlider>().FirstOrDefault();
                if (slider == null) Console.WriteLine("slide: no slider at " + words[1]);
                else slider.sliderValue = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
                PlayerLoop.Frame();
                return true;
            case "wait":
                PlayerLoop.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                return !PlayerLoop.QuitRequested;
            case "screen":
                Console.Write(Screen());
                return true;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                return true;
        }
    }

    // Sends the click (or the handler the scene's button would send) to the object at that path.
    public static bool Tap(string path, string message = "OnClick")
    {
        var go = Find(path);
        if (go == null || !go.activeInHierarchy)
        {
            Console.WriteLine("tap: no active object at " + path);
            return false;
        }
        var button = go.GetComponents<UIImageButton>().FirstOrDefault();
        if (button != null && !button.isEnabled)
        {
            Console.WriteLine("tap: " + path + " is disabled");
            return false;
        }
        // A handler named on the command goes to the first object up from there that has it,
        // with the tapped object along, as UIButtonMessage sends its own object.
        var tapped = go;
        if (message != "OnClick") go = Receiver(go, message) ?? go;
        // A plain tap is a press and a release before the click, as NGUI's camera sends them (list rows act on the release).
        Press(tapped, true, message == "OnClick");
        Press(tapped, false, message == "OnClick");
        go.SendMessage(message, message == "OnClick" ? null : tapped, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // Typing into a field: its text changes and the form hears of it, as the scene's fields send
    // OnTextChange to the first object up from them that has it.
    public static void Type(UIInput input, string text)
    {
        input.text = text;
        Receiver(input.gameObject, "OnTextChange")?.SendMessage("OnTextChange", input.text, SendMessageOptions.DontRequireReceiver);
    }

    // The first object up from there that has the handler.
    static GameObject Receiver(GameObject go, string message)
    {
        for (var tr = go.transform; tr != null; tr = tr.parent)
            if (tr.GetComponents<MonoBehaviour>().Any(c => HasMethod(c.GetType(), message))) return tr.gameObject;
        return null;
    }

    const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Instance
        | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

    // Private handlers of base classes count too, as Unity's messages reach them.
    static bool HasMethod(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
            if (type.GetMethods(Flags | System.Reflection.BindingFlags.DeclaredOnly).Any(m => m.Name == name)) return true;
        return false;
    }

    // A long press: the finger stays down on the object for that long, then lifts.
    public static bool Hold(string path, float seconds)
    {
        var go = Find(path);
        if (go == null || !go.activeInHierarchy)
        {
            Console.WriteLine("hold: no active object at " + path);
            return false;
        }
        Press(go, true);
        PlayerLoop.Run(seconds);
        if (go != null) Press(go, false);
        return true;
    }

    // The finger goes down (or up) at the touched object's place on the screen: NGUI's camera sends
    // OnPress to the object (not for a handler named on a tap) and a copy to its generic handler
    // (AppCamera), which reads the touch position.
    public static void Press(GameObject go, bool pressed, bool toObject = true)
    {
        var place = AppCamera.instance.camera.WorldToScreenPoint(go.transform.position);
        UICamera.currentTouch.pos = UICamera.lastTouchPosition = new Vector2(place.x, place.y);
        if (toObject) go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        if (UICamera.genericEventHandler != null && UICamera.genericEventHandler != go) UICamera.genericEventHandler.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
    }

    public static GameObject Find(string path)
    {
        var parts = path.Split(new[] { '/' }, 2);
        foreach (var root in Roots())
        {
            if (root.name != parts[0]) continue;
            if (parts.Length == 1) return root;
            var tr = FindActive(root.transform, parts[1]);
            if (tr != null) return tr.gameObject;
        }
        return null;
    }

    // Like Transform.Find, but prefers an active child where names repeat, and never makes one;
    // "name#2" is the second active child of that name.
    static Transform FindActive(Transform tr, string path)
    {
        var parts = path.Split(new[] { '/' }, 2);
        var name = parts[0].Split('#');
        int nth = name.Length > 1 ? int.Parse(name[1]) : 0;
        Transform found = null;
        foreach (Transform child in tr)
        {
            if (child.name != name[0] || nth > 0 && (!child.gameObject.activeInHierarchy || --nth > 0)) continue;
            var t = parts.Length == 1 ? child : FindActive(child, parts[1]);
            if (name.Length > 1) return t;
            if (t != null && (found == null || (!found.gameObject.activeInHierarchy && t.gameObject.activeInHierarchy))) found = t;
        }
        return found;
    }

    static IEnumerable<GameObject> Roots()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
    }

    // The active objects with their visible label texts, and the open modal.
    public static string Screen()
    {
        var sb = new StringBuilder();
        var common = Common.instance;
        if (common != null && common.currentPage != null) sb.AppendLine("page: " + common.currentPage.name);
        foreach (var root in Roots()) Print(root.transform, root.name, sb);
        if (common != null && common.modal != null && common.modal.panelGo.activeInHierarchy)
            sb.AppendLine("modal: " + common.modal.title + " / " + common.modal.body);
        return sb.ToString();
    }

    static void Print(Transform tr, string path, StringBuilder sb)
    {
        if (!tr.gameObject.activeInHierarchy) return;
        var label = tr.GetComponents<UILabel>().FirstOrDefault();
        if (label != null && !string.IsNullOrEmpty(label.text) && label.alpha > 0f) sb.AppendLine(path + ": " + label.text);
        foreach (Transform child in tr) Print(child, path + "/" + child.name, sb);
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        var commands = new BlockingCollection<string>();
        var dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-client");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) dataPath = args[++i];
            else if (args[i] == "--installed" && i + 1 < args.Length) NativeUtils.installedPackages = args[++i].Split(',');
            else commands.Add(args[i]);
        }
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Host.BuildScene();
        while (!PlayerLoop.QuitRequested)
        {
            if (commands.TryTake(out var line))
            {
                if (!Host.Execute(line)) break;
            }
            else if (commands.IsCompleted)
            {
                break;
            }
            else
            {
                PlayerLoop.Frame();
            }
        }
        return 0;
    }
}
