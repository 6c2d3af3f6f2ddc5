// The host's part, which the engine does for a real kiosk: builds the scene that a scene file
// describes, then runs frames at 50 a second and passes on the touches and keys read from standard
// input, printing what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Program
{
    public static void Main(string[] args)
    {
        // args[0] names the scene file. Build has to run before any command, because it resets the
        // engine and returns the Remote that the commands report on.
        Remote remote = Build(File.ReadAllLines(args[0]));
        string line;
        // hasQuit is checked before ReadLine, so once a frame has called Application.Quit, no
        // further input line is read or run.
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            Command(remote, line);
        }
    }

    /// <summary>Builds the scene as the engine loads it: objects, components, inspector values, references and buttons.</summary>
    public static Remote Build(string[] lines)
    {
        // Blank lines and lines starting with # are dropped. The rest are split on '|' into fields
        // whose first names the entry kind, e.g. "tile|Lion|Par A|H|A|D|O|4|lion.png" gives nine
        // fields of kind tile.
        string[][] entries = lines.Where(l => l != "" && !l.StartsWith("#")).Select(l => l.Split('|')).ToArray();
        // Reset runs first so that each Build, as every test does, starts from an empty scene. The
        // display count comes from the first displays entry, e.g. "displays|2" gives 2, and is 1
        // when the file has none.
        Engine.Reset(entries.Where(e => e[0] == "displays").Select(e => int.Parse(e[1])).DefaultIfEmpty(1).First());
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Wall Camera").AddComponent<Camera>();

        GameObject fond = new GameObject("FONDVIDEO");
        VideoPlayer fondPlayer = fond.AddComponent<VideoPlayer>();
        fondPlayer.clip = new VideoClip { name = "fond", length = 30 };
        fondPlayer.isLooping = true;
        // The texture the looping 30-second background clip renders into starts opaque white; the
        // first test expects it to read Color.clear once frames have run.
        fondPlayer.targetTexture = new RenderTexture { name = "fond", color = new Color(1, 1, 1, 1) };
        fond.AddComponent<RTTPatch>();

        GameObject canvas = new GameObject("Canvas");
        Remote remote = canvas.AddComponent<Remote>();
        // Hall's children are created in sibling order: Fond, then the tiles, then fondClick and
        // Shade. The tests locate a picked tile by this order.
        GameObject hall = Child(canvas, "Hall");
        Child(hall, "Fond").AddComponent<Image>();
        // Select's index k numbers the tiles in file order, which fixes both their positions and
        // their order in Animaux.
        remote.Animaux = entries.Where(e => e[0] == "tile").Select((e, k) => Tile(hall, remote, e, k)).ToArray();
        remote.fondClick = Child(hall, "fondClick").AddComponent<Image>();
        GameObject shade = Child(hall, "Shade");
        Image shadeImage = shade.AddComponent<Image>();
        // The shade's scaler gets factor 0.8 here and, just below, the Ecran RawImage as its
        // reference, so the shade's alpha follows the video screen's.
        screenScaler scaler = shade.AddComponent<screenScaler>();
        scaler.opacicityfactor = 0.8f;

        remote.Ecran = Child(canvas, "Ecran");
        remote.Ecran.AddComponent<VideoPlayer>();
        scaler.refRawImage = remote.Ecran.AddComponent<RawImage>();
        // The Ambiance audio source is created inline as a canvas child and handed to the screen's
        // video script.
        remote.Ecran.AddComponent<video>().ambiantSource = Child(canvas, "Ambiance").AddComponent<AudioSource>();
        GameObject picture = Child(canvas, "ANIMALIMAGE");
        picture.AddComponent<Image>();
        // The animal picture takes the shade's Image as its alpha reference; the tests expect its
        // alpha to equal the shade's.
        picture.AddComponent<animalImage>().referenceAlpha = shadeImage;

        remote.Cartouche = Animated(canvas, "Cartouche", "show", "hide");
        foreach (string name in new[] { "TITRE", "PAR", "INFOS" })
        {
            Child(remote.Cartouche, name).AddComponent<Text>();
        }
        remote.Btns = Animated(canvas, "Btns", "up", "down");
        Touch(Child(remote.Btns, "RETOUR"), remote.clickReturn);
        GameObject replay = Child(remote.Btns, "REJOUER");
        Touch(replay, remote.clickReplay);
        replay.AddComponent<btnPlayer>().remoteScript = remote;
        Child(replay, "BG").AddComponent<Image>();
        // LOADER is 160 wide; the replay test expects its x to be 80 halfway through a clip and
        // 160 at its end.
        Child(replay, "LOADER").GetComponent<RectTransform>().sizeDelta = new Vector2(160, 20);

        GameObject info = Child(canvas, "INFO");
        info.AddComponent<Image>();
        info.AddComponent<hideBtn>().Remote = remote;
        Touch(info, remote.appInfo);
        remote.Screen = Animated(canvas, "Screen", "showInfo", "hideInfo");
        Touch(Child(remote.Screen, "FERMER"), remote.hideInfo);
        GameObject gallery = Child(remote.Screen, "Galerie");
        galerie slideshow = gallery.AddComponent<galerie>();
        slideshow.imgDest = Child(gallery, "PHOTO").AddComponent<Image>();
        slideshow.textDest = Child(gallery, "LEGENDE").AddComponent<Text>();
        // Each photo entry is caption then picture, kept in file order.
        slideshow.item = entries.Where(e => e[0] == "photo").Select(e => new GalItem(e[1], Picture(e[2]))).ToList();
        Touch(Child(gallery, "NEXT"), slideshow.nextImg);
        Touch(Child(gallery, "PREV"), slideshow.prevImg);
        return remote;
    }

    /// <summary>
    /// Fields 1 to 8 are name, the Par text, four card texts, clip length in seconds and picture
    /// file, so a line with fewer fields throws. The name is also the object name that click
    /// commands find. Tile k sits at x = 200k - 200, so the first three sit at -200, 0 and 200.
    /// </summary>
    static GameObject Tile(GameObject hall, Remote remote, string[] e, int k)
    {
        GameObject tile = Child(hall, e[1]);
        tile.transform.localPosition = new Vector3(200 * k - 200, 0, 0);
        tile.AddComponent<Image>();
        tile.AddComponent<Button>();
        Controller controller = tile.AddComponent<Controller>();
        controller.remoteScript = remote;
        (controller.Nom, controller.Par, controller.Habitat, controller.Alimentation, controller.Deplacement, controller.Observations) = (e[1], e[2], e[3], e[4], e[5], e[6]);
        // Parsed with the invariant culture, so "4.5" reads the same whatever the machine's
        // locale.
        controller.film = new VideoClip { name = e[1], length = double.Parse(e[7], CultureInfo.InvariantCulture) };
        controller.image = Picture(e[8]);
        Child(tile, "bg").AddComponent<Image>();
        return tile;
    }

    /// <summary>
    /// An empty picture field gives no sprite at all, as the Grand+Duc line in the tests has.
    /// </summary>
    static Sprite Picture(string name) => name == "" ? null : new Sprite { name = name };

    /// <summary>
    /// A new object starts as a scene root. Setting its parent moves it to the end of the parent's
    /// children, so creation order is sibling order.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Adds an Animation holding one empty clip per name; the Animation here records a Play only
    /// for names added this way.
    /// </summary>
    static GameObject Animated(GameObject parent, string name, params string[] clips)
    {
        GameObject o = Child(parent, name);
        Animation animation = o.AddComponent<Animation>();
        foreach (string clip in clips)
        {
            animation.AddClip(new AnimationClip { name = clip }, clip);
        }
        return o;
    }

    /// <summary>
    /// Each call adds a fresh Button with one listener, and click presses the first Button on the
    /// object it finds.
    /// </summary>
    static void Touch(GameObject o, Action call) => o.AddComponent<Button>().onClick.AddListener(call);

    /// <summary>Carries out one command: wait S, click NAME, key NAME or show.</summary>
    public static void Command(Remote remote, string line)
    {
        // Splitting into at most two parts keeps any spaces in the name, so "click Main Camera"
        // finds that object. An unrecognised first word does nothing.
        string[] words = line.Split(' ', 2);
        switch (words[0])
        {
            case "wait":
                // A wait of S seconds runs round(S × 50) frames of 0.02 s, e.g. "wait 0.06" runs 3
                // and "wait 0.5" runs 25. It stops early once a frame has quit.
                for (int i = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 50); i > 0 && !Application.hasQuit; i--)
                {
                    Engine.Frame(0.02f);
                }
                break;
            case "click":
                // Finds the first object of that name in tree order; an unknown name, or an object
                // without a Button, throws NullReferenceException.
                GameObject.Find(words[1]).GetComponent<Button>().Press();
                break;
            case "key":
                // A key is one frame in which only that key is down; Enum.Parse throws on a name
                // KeyCode does not define.
                Engine.Frame(0.02f, Enum.Parse<KeyCode>(words[1]));
                break;
            case "show":
                Console.WriteLine("state " + remote.state);
                foreach (GameObject o in Engine.Objects())
                {
                    Console.WriteLine(Describe(o));
                }
                break;
        }
    }

    static string Describe(GameObject o)
    {
        string text = o.name;
        // Two spaces of indent per ancestor, e.g. TITRE under Cartouche under Canvas gets four.
        for (Transform p = o.transform.parent; p != null; p = p.parent)
        {
            text = "  " + text;
        }
        RectTransform rect = o.GetComponent<RectTransform>();
        text += $" pos {F(rect.localPosition.x)},{F(rect.localPosition.y)} scale {F(rect.localScale.x)}";
        // Anchors and offsets are printed only when the anchors differ horizontally, as for a
        // stretched element.
        if (rect.anchorMin.x != rect.anchorMax.x)
        {
            text += $" anchors {F(rect.anchorMin.x)},{F(rect.anchorMin.y)}-{F(rect.anchorMax.x)},{F(rect.anchorMax.y)} offsets {F(rect.offsetMin.x)},{F(rect.offsetMin.y)}-{F(rect.offsetMax.x)},{F(rect.offsetMax.y)}";
        }
        // Graphic matches an Image, RawImage or Text, so each of these prints its colour.
        if (o.GetComponent<Graphic>() is Graphic graphic) text += " colour " + C(graphic.color);
        if (o.GetComponent<Image>() is Image image) text += " picture " + (image.sprite?.name ?? "none");
        if (o.GetComponent<Text>() is Text label) text += $" text \"{label.text.Replace("\r\n", "\\n")}\"";
        if (o.GetComponent<Button>() is Button button) text += button.interactable ? " interactable" : " locked";
        if (o.GetComponent<VideoPlayer>() is VideoPlayer player)
        {
            text += $" clip {player.clip?.name ?? "none"} {(player.isPlaying ? "playing" : "stopped")} at {F((float)player.time)} volume {F(player.GetDirectAudioVolume(0))}";
            if (player.targetTexture != null) text += " texture " + C(player.targetTexture.color);
        }
        if (o.GetComponent<Animation>() is Animation animation) text += " played " + (animation.played ?? "none");
        if (o.GetComponent<AudioSource>() is AudioSource source) text += " volume " + F(source.volume);
        return text;
    }

    static string C(Color c) => $"{F(c.r)},{F(c.g)},{F(c.b)},{F(c.a)}";

    /// <summary>
    /// At most two decimals in the invariant culture, e.g. 1 prints "1" and 1/3 prints "0.33".
    /// </summary>
    static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
}
