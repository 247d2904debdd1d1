// The scenes the start program loads: the loading screen, the game scene (every component of src/ with its
// inspector fields set and every child the code finds by name) and the timer test scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Component sets for the helper calls: buttons also get an Image, and animated objects also
    /// get a SpriteRenderer.
    /// </summary>
    static readonly Type[] Img = { typeof(Image) }, Btn = { typeof(Button), typeof(Image) }, Txt = { typeof(Text) },
        Spr = { typeof(SpriteRenderer) }, Ani = { typeof(Animator), typeof(SpriteRenderer) };
    // What a builder made: the objects by name (plus field aliases) and the components, to set the fields from.
    static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    /// <summary>
    /// Both collections are static and shared across builds, so each builder clears them before
    /// making any objects.
    /// </summary>
    static readonly List<Component> added = new List<Component>();

    /// <summary>Registers the scenes; mode "test" builds the game scene with GameLogic.test set.</summary>
    public static void Register(string mode)
    {
        // The game scene is registered under CMD.GAME_NAME, and its test flag is fixed here at
        // registration.
        SceneManager.Register("Loading", BuildLoading);
        SceneManager.Register(CMD.GAME_NAME, () => BuildGame(mode == "test"));
        // The timer scene holds only one object, which carries the Test component.
        SceneManager.Register("Timers", () => new GameObject("Test").AddComponent<Test>());
    }

    static GameObject Make(bool ui, string name, GameObject parent, float x, float y, Type[] types)
    {
        // UI objects get a RectTransform and layer 5, the same value BuildGame gives
        // RopeControl.filterLayerId. World objects get neither.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) { layer = 5 } : new GameObject(name);
        go.transform.SetParent(parent ? parent.transform : null, false);
        go.transform.localPosition = new Vector3(x, y);
        foreach (Type t in types) added.Add(go.AddComponent(t));
        // A later object with the same name replaces the earlier one in named, but its components
        // still go into added. For example, the second Rope, under ropeSuc1, is the one a field
        // named Rope receives.
        return named[name] = go;
    }

    static GameObject Ui(string name, GameObject parent, params Type[] types) { return Make(true, name, parent, 0, 0, types); }
    static GameObject Ui(string name, GameObject parent, float x, float y, params Type[] types) { return Make(true, name, parent, x, y, types); }
    static GameObject Go(string name, GameObject parent, float x, float y, params Type[] types) { return Make(false, name, parent, x, y, types); }

    // A UI panel whose children are named after the fields they fill: "btn…" buttons, "…Text" texts, the rest images.
    static GameObject Panel(string name, GameObject parent, params string[] kids)
    {
        GameObject panel = Ui(name, parent);
        // The prefix test comes first, so a child named btn…Text would still become a button.
        foreach (string k in kids) Ui(k, panel, k.StartsWith("btn") ? Btn : k.EndsWith("Text") ? Txt : Img);
        return panel;
    }

    static void Digits(GameObject parent, int count)
    {
        // Children are named num0 up to count minus one. The same names repeat under each digit
        // panel, so named keeps whichever was built last.
        for (int i = 0; i < count; i++) Ui("num" + i, parent, Img);
    }

    static void Options(GameObject parent, string name, params string[] texts)
    {
        // Options are added in the order given, so option index 0 is the first text.
        Ui(name, parent, typeof(Dropdown)).GetComponent<Dropdown>().options.AddRange(texts.Select(t => new Dropdown.OptionData(t)));
    }

    // Sets every public field of the scripts that holds an engine object and is still empty (array elements are
    // named field + index): sprites and clips get placeholders named after the field, objects and components come
    // from the object of that name.
    static void Wire()
    {
        // Only components from the game's own assembly are wired. Engine components added by the
        // builders are left alone.
        foreach (Component c in added.Where(c => c.GetType().Assembly == typeof(CMD).Assembly))
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Array fields must already be allocated by the script, and only their null
                // elements are filled. Each element comes from the object named after the field
                // plus its index, for example runCows2 for element 2 of runCows.
                if (f.GetValue(c) is UnityEngine.Object[] array)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array[i] == null) array[i] = Find(f.FieldType.GetElementType(), f.Name + i);
                    }
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && (UnityEngine.Object)f.GetValue(c) == null)
                {
                    // Fields that are not null are kept, which is how values set in BuildGame
                    // before Wire survive.
                    f.SetValue(c, Find(f.FieldType, f.Name));
                }
            }
        }
    }

    static UnityEngine.Object Find(Type type, string name)
    {
        // Sprites and clips need no object: each lookup makes a fresh 64 by 64 placeholder or an
        // empty clip carrying the field name.
        if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        if (type == typeof(AudioClip)) return new AudioClip(name);
        // A field whose name matches no object stops the build with an exception that names the
        // field.
        if (!named.TryGetValue(name, out GameObject go)) throw new InvalidOperationException("the scene has no object for the field " + name);
        if (type == typeof(GameObject)) return go;
        // Components are looked up in added by object and type, and the first match wins.
        return type == typeof(Transform) ? go.transform
            : added.FirstOrDefault(a => a.gameObject == go && type.IsInstanceOfType(a)) ?? throw new InvalidOperationException(name + " has no " + type.Name);
    }

    static void BuildLoading()
    {
        named.Clear();
        added.Clear();
        // The inner call runs first, so Canvas exists before loadingpic is parented to it.
        Ui("loadingpic", Ui("Canvas", null, 512, 364), 0, -300, Img);
        Go("reference1", null, -4, -3);
        Go("reference2", null, 4, -3);
        Go("loadingcow", null, -4, -3, Spr);
        Go("Loading", null, 0, 0, typeof(Loading));
        // Wire runs last, after every object that a field might name has been created.
        Wire();
    }

    /// <summary>The game scene: the world in units like Unity's 2D scene, the UI in pixels under a canvas on layer 5.</summary>
    public static void BuildGame(bool test)
    {
        named.Clear();
        added.Clear();
        Go("camera", null, 0, 0, typeof(Camera), typeof(Animator));
        Go("EventSystem", null, 0, 0, typeof(EventSystem));
        // The inner call makes background first, then ground under it. Ground holds the two
        // backgrounds bg1 and bg2.
        GameObject ground = Go("ground", Go("background", null, 0, 0, typeof(Animator)), 0, 0, typeof(Animator));
        Go("bg1", ground, 0, 0, Spr);
        Go("bg2", ground, 20.48f, 0, Spr);
        Go("people1", null, -6, 1.5f, Ani);
        Go("people2", null, 6, 1.5f, Ani);
        Go("horse", null, -2.8f, -3, Ani);

        Go("ropeReadyShowPosition", null, 0, -6);
        // Nested calls make the parent first: RopeTip goes under ropeReady, and Rope goes under
        // ropeOut.
        Go("RopeTip", Go("ropeReady", null, 0, -3, Spr), 0, 1, Ani);
        Go("Rope", Go("ropeOut", null, 0, -3, Ani), 0, 0, Spr);
        GameObject suc1 = Go("ropeSuc1", null, 0, 0);
        Go("Hand", suc1, 0, -1, Spr);
        Go("Rope", suc1, 0, 0, Spr);
        Go("ropeSuc2rope", Go("ropeSuc2", null, 0, 0), 0, 0, Spr);
        Go("Hand_success", Go("ropeSuc4", null, 0, 0, typeof(Animator)), 0, -0.5f, Spr);
        // These flat sprites include flyShadow, which CowControl's flyShadow field picks up by
        // name.
        foreach (string n in new[] { "ropeSuc2_2", "ropeSuc3", "ropeBrokenTip", "ropeBrokenCow", "ropeBrokenHand", "flyShadow" }) Go(n, null, 0, 0, Spr);

        Go("cowShowPos", null, 8, -1.5f);
        Go("cow6pos1", null, 1, -1.5f);
        GameObject cow = null; // the last one, cow 6 (its name is also a herd list head's)
        foreach (string n in new[] { "runCows0", "runCows1", "runCows2", "runCows3", "cow6" })
        {
            // Herd cows start at x 8, like cowShowPos, and cow 6 starts at x 1, like cow6pos1.
            // Each cow gets the children CowControl finds by name, including runHeadPos and
            // shadow.
            cow = Go(n, null, n == "cow6" ? 1 : 8, -1.5f, typeof(Animator), typeof(SpriteRenderer), typeof(CowImpact));
            Go("runHeadPos", cow, -1, 0.5f);
            Go("struggleNeckPos", cow, -0.9f, 0.4f);
            Go("flyNeckPos", cow, -0.5f, 0.8f);
            Go("holdNeckPos", cow, -0.3f, 0.6f);
            Go("shadow", cow, 0, -0.8f, Spr);
        }

        GameObject canvas = Ui("Canvas", null, 512, 364, typeof(UIControl), typeof(UIEvent));
        GameObject list = Ui("CowListPanel", canvas, -440, 0);
        for (int i = 1; i <= 6; i++)
        {
            // Rows step down by 60 pixels, so row 1 is at y 150 and row 6 is at y -150.
            Ui("boardb" + i, list, 0, 210 - 60 * i, Img);
            Ui("cow" + i, Ui("boarda" + i, list, 0, 210 - 60 * i, Img), Img);
        }
        Ui("cowListArrow4", canvas, -380, 30, Btn);
        Ui("cowListArrow6", canvas, -380, -90, Btn);
        Ui("tipMsgGold4Text", Ui("tipMsgGold4", canvas, -310, 30, Img), Txt);
        Ui("tipMsgGold6Text", Ui("tipMsgGold6", canvas, -310, -90, Img), Txt);
        GameObject info = Panel("personInfo", canvas, "headImg", "usernameText", "goldText");
        info.AddComponent<Animator>();
        Ui("personInfoUp", info, Btn);
        Ui("personInfoDown", canvas, -300, 340, Btn);
        Ui("ropeNumImg", canvas, 440, -320, Img);
        Panel("clock", canvas, "clockNum1Img", "clockNum2Img");
        Ui("startTipPanel", canvas, Img);
        Panel("instructions", canvas, "instrImg1", "instrImg2", "instrImg3", "instrImg3pa", "instrImg4", "instrImg4pa");
        Panel("menuBtnsPanel", canvas, "btnMenuStart", "btnMenuHelp", "menuNum1Img", "menuNum2Img");
        Panel("choiceBtnsPanel", canvas, "btnChoiceGoOn", "btnChoiceGiveUp", "choiceNum1Img", "choiceNum2Img");
        Panel("retryBtnsPanel", canvas, "btnRetryGoOn", "btnRetryGiveUp", "payLeftCount", "retryNum1Img", "retryNum2Img");
        // The inner Panel call builds payBtnsPanel first, and then payGoldNum under it gets seven
        // digits.
        Digits(Ui("payGoldNum", Panel("payBtnsPanel", canvas, "btnPayGoOn", "btnPayGiveUp", "payNum1Img", "payNum2Img")), 7);
        GameObject end = Ui("endPanel", canvas);
        Panel("endPanel1", end, "endPanel11Img", "endPanel12Img", "btnEndSure1");
        GameObject end2 = Panel("endPanel2", end, "endPanel21Img", "endPanel22Img", "btnEndSure2", "btnEndRetry");
        end2.AddComponent<Animator>();
        Digits(Ui("endGoldNum", end2), 8);

        GameObject set = Panel("setPanel", canvas, "btnSetView", "btnSetVoice", "btnSetConfirm", "btnSetClose");
        GameObject view = Ui("panelSetView", set), voice = Ui("panelSetVoice", set);
        Options(view, "Resolution", "1024x728", "1105x850", "1300x1000");
        Ui("resolutionText", named["Resolution"], Txt);
        Options(view, "Quality", "普通", "极佳");
        Ui("SliderBgm", voice, typeof(Slider)).GetComponent<Slider>().value = 1;
        Ui("SliderSoundEffect", voice, typeof(Slider)).GetComponent<Slider>().value = 1;
        GameObject corner = Panel("SetBtnsPanel", canvas, "btnCloseVol", "btnClose", "btnMin", "btnOpenVol", "btnSet", "btnScreenShot");
        corner.transform.localPosition = new Vector3(412, 344);
        ((RectTransform)corner.transform).sizeDelta = new Vector2(200, 40);
        foreach (string n in new[] { "tipsPrefab", "tipMsg" })
        {
            Ui("Text", Ui(n, canvas, Img), Txt);
            // Both start hidden. Their children share the name Text, so named keeps the one under
            // tipMsg.
            named[n].SetActive(false);
        }

        // Every game script sits on the single Game object, with the two audio sources as its
        // children.
        GameObject game = Go("Game", null, 0, 0, typeof(OpenInterface), typeof(ResLoadControl), typeof(GameLogic), typeof(SimulativeServer),
            typeof(CMD), typeof(RopeControl), typeof(CowControl), typeof(BgControl), typeof(AudioControl), typeof(CameraControl));
        Go("audioBgm", game, 0, 0, typeof(AudioSource));
        Go("audioEffect", game, 0, 0, typeof(AudioSource));
        // These values are set before Wire, which never overwrites a field that is already set.
        game.GetComponent<GameLogic>().test = test;
        game.GetComponent<RopeControl>().filterLayerId = 5;
        // Without this, Wire would look up cow6 in named, where the cow list image built later
        // under that name has replaced the cow.
        game.GetComponent<CowControl>().cow6 = cow;
        // Aliases add object names for fields whose names differ from their objects, for example
        // mainCamera resolves to the camera object.
        foreach (var (field, obj) in new[] { ("mainCamera", "camera"), ("panelView", "panelSetView"), ("panelVoice", "panelSetVoice"),
            ("arrow4Button", "cowListArrow4"), ("arrow6Button", "cowListArrow6"), ("setBtnsPanel", "SetBtnsPanel") }) named[field] = named[obj];
        Wire();
    }
}
