/*
 * The player, standing in for the Unity host on a phone (see README): it loads the app's one scene,
 * runs the frame loop and turns typed lines into the taps, typing, drags and scrolls a user makes.
 * One command a line; after each the player runs one frame.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
    internal readonly Scene scene;

    /// <summary>Options: --pub, --assets DIR, --device APK DIR, --tojpg.</summary>
    public Player(params string[] args)
    {
        Host.Reset();
        string assets = "src/StreamingAssets", apk = null, dataDir = null;
        bool pub = false, toJpg = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--pub": pub = true; break;
                case "--tojpg": toJpg = true; break;
                case "--assets": assets = args[++i]; break;
                case "--device": apk = Path.GetFullPath(args[++i]); dataDir = Path.GetFullPath(args[++i]); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        assets = Path.GetFullPath(assets);
        Application.isEditor = apk == null;
        Application.dataPath = apk ?? Path.GetDirectoryName(assets);
        Application.streamingAssetsPath = apk == null ? assets : "jar:file://" + apk + "!/assets";
        Application.persistentDataPath = dataDir ?? "";
        scene = new Scene(pub, toJpg);
        Host.Load(scene.manager);
        Host.Load(scene.canvas);
        Host.Frame();
    }

    public static int Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        var player = new Player(args);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            player.Run(line);
        }
        return 0;
    }

    /// <summary>Carries out one command, then runs one frame.</summary>
    public void Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (words.Length > 0) Command(words);
        }
        catch (Exception e)
        {
            Host.LogException(e);
        }
        Host.Frame();
    }

    void Command(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "tap":
                // Calls the listeners directly, so a button that Unity would keep from a finger
                // still fires here, such as one that is not interactable or is covered by another
                // object.
                Shown(arg).GetComponent<Button>().onClick.Invoke();
                break;
            case "type":
                // Sets the whole text in one step. In Unity, a user's typing raises onEndEdit on
                // leaving the field, and setting text from code does not.
                Shown(arg).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "drag":
                // One drag event carries the whole horizontal distance, with no OnBeginDrag first
                // and no position set. Unity sends OnBeginDrag and then one drag event per moved
                // frame.
                var drag = new PointerEventData { delta = new Vector2(Number(words[2]), 0) };
                GameObject target = Shown(arg);
                foreach (IDragHandler h in target.components.OfType<IDragHandler>().ToArray()) h.OnDrag(drag);
                foreach (IEndDragHandler h in target.components.OfType<IEndDragHandler>().ToArray()) h.OnEndDrag(drag);
                break;
            case "scroll":
                float y = Number(arg);
                if (scene.listScroll.verticalNormalizedPosition == y) scene.listScroll.onValueChanged.Invoke(new Vector2(0, y));
                scene.listScroll.verticalNormalizedPosition = y;
                break;
            case "pick":
                NativeGallery.pickedPath = arg.Length == 0 ? null : Path.GetFullPath(arg);
                break;
            case "wait":
                for (float t = Number(arg) - Time.deltaTime; t > 0; t -= Time.deltaTime) Host.Frame();
                break;
            case "show":
                Console.Write(Show(arg));
                break;
            default:
                Console.WriteLine("unknown command: " + words[0] + " (tap, type, drag, scroll, pick, wait, show)");
                break;
        }
    }

    /// <summary>An object by names or child indexes joined by '/', from the canvas.</summary>
    public GameObject Find(string path)
    {
        Transform t = scene.canvas.transform;
        foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int index;
            Transform next = int.TryParse(part, out index) ? (index >= 0 && index < t.childCount ? t.GetChild(index) : null)
                : t.children.FirstOrDefault(c => c.gameObject.name == part);
            if (next == null) throw new ArgumentException("no object at " + path);
            t = next;
        }
        return t.gameObject;
    }

    GameObject Shown(string path)
    {
        GameObject go = Find(path);
        if (!go.activeInHierarchy) throw new ArgumentException(path + " is not shown");
        return go;
    }

    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    /// <summary>The active objects under the path, one a line with its depth, then the notice and clipboard.</summary>
    public string Show(string path)
    {
        var text = new StringBuilder();
        GameObject root = Find(path);
        if (root.activeInHierarchy) Describe(root, 0, text);
        GameObject notice = GameObject.FindGameObjectsWithTag("Warning").FirstOrDefault();
        text.AppendLine("notice: " + (notice == null ? "" : notice.transform.GetChild(0).GetComponent<Text>().text));
        text.AppendLine("clipboard: " + Host.clipboard);
        text.AppendLine(string.Format("bars: navigation {0} #{1:X6}, status {2} #{3:X6}; frame rate {4}", ApplicationChrome.navigationBarState,
            ApplicationChrome.navigationBarColor, ApplicationChrome.statusBarState, ApplicationChrome.statusBarColor, Application.targetFrameRate));
        return text.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder text)
    {
        text.Append(' ', depth * 2).Append(depth).Append(' ').Append(go.name);
        foreach (Component c in go.components)
        {
            if (c is Text) text.AppendFormat(" text \"{0}\" {1}", ((Text)c).text, Hex(((Text)c).color));
            if (c is InputField) text.AppendFormat(" input \"{0}\"", ((InputField)c).text);
            var image = c as Image;
            if (image != null)
                text.AppendFormat(CultureInfo.InvariantCulture, " image {0} alpha {1:0.##}", image.sprite == null ? "none" : image.sprite.rect.width + "x" + image.sprite.rect.height, image.color.a);
            if (c is Animator) text.Append(" state ").Append(((Animator)c).state ?? "none");
        }
        text.AppendLine();
        foreach (Transform child in go.transform.children)
            if (child.gameObject.activeSelf) Describe(child.gameObject, depth + 1, text);
    }

    static string Hex(Color c)
    {
        Func<float, int> b = f => (int)Math.Round(Mathf.Clamp01(f) * 255);
        return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", b(c.r), b(c.g), b(c.b), b(c.a));
    }
}
