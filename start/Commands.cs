// The typed commands of the start program: pointer events on UI objects, mouse and keys, dropdown and slider values,
// the kernel callbacks (scene, message, user, score, close), show, wait and quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
    /// <summary>
    /// Printed when a command is unknown or its arguments fail to parse.
    /// </summary>
    const string Usage = "commands: click|enter|exit NAME, mouse X Y, key NAME, set NAME VALUE, scene free|play FIELDS..., "
        + "msg SUB FIELDS..., user GENDER FACE NICK GOLD, score GOLD, close, show, wait SECONDS, quit";

    // The payload OpenInterface.CBGameMessageDo reads for each server sub-command; the others have none.
    static readonly Dictionary<ushort, Type> payloads = new Dictionary<ushort, Type>
    {
        [CMD.SUB_S_GAME_START] = typeof(CMD.CMD_S_GameStart), [CMD.SUB_S_RUN_COW] = typeof(CMD.CMD_S_COW),
        [CMD.SUB_S_ROPECOW_RESULT] = typeof(CMD.CMD_S_RopeCowResult), [CMD.SUB_S_GAME_END] = typeof(CMD.CMD_S_GameEnd),
        [CMD.SUB_S_SHOW_PAYTOGOON] = typeof(CMD.CMD_S_PayToGoOn), [CMD.SUB_S_PAYGOON_GAME] = typeof(CMD.CMD_S_PayGoOn),
    };

    /// <summary>Runs one typed line; returns the seconds of game time to wait before the next one.</summary>
    public float Execute(string line)
    {
        // Null separators split on any whitespace and empty entries are dropped, so a blank line
        // does nothing.
        string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return 0;
        try
        {
            switch (a[0])
            {
                case "click": case "enter": case "exit":
                    Pointer(a[0], a[1]);
                    break;
                case "mouse":
                    // Any UI selection left by an earlier click is cleared before the press is
                    // passed to Input.
                    if (EventSystem.current) EventSystem.current.SetSelectedGameObject(null);
                    Input.Press(new Vector3(Num<float>(a[1]), Num<float>(a[2]), 0));
                    break;
                case "key":
                    // Key names are matched ignoring case. An unknown name throws
                    // ArgumentException, which is reported together with the usage text.
                    Input.PressKey(Enum.Parse<KeyCode>(a[1], true));
                    break;
                case "set":
                    Set(a[1], a[2]);
                    break;
                case "scene":
                    bool play = a[1] == "play";
                    // Any word other than play or free falls through to the usage text.
                    if (!play && a[1] != "free") goto default;
                    // play sends a CMD_S_StatusPlay with GS_MJ_PLAY, and free sends a
                    // CMD_S_StatusFree with GS_MJ_FREE, each built from the remaining words.
                    Send(OpenInterface.deg_GameSceneNew, nameof(OpenInterface.deg_GameSceneNew),
                        Struct(play ? typeof(CMD.CMD_S_StatusPlay) : typeof(CMD.CMD_S_StatusFree), a.Skip(2)),
                        (p, n) => OpenInterface.deg_GameSceneNew(play ? CMD.GS_MJ_PLAY : CMD.GS_MJ_FREE, p, n));
                    break;
                case "msg":
                    ushort sub = Num<ushort>(a[1]);
                    // A sub-command missing from payloads is sent with a zero pointer and size 0.
                    Send(OpenInterface.deg_GameMsg, nameof(OpenInterface.deg_GameMsg), payloads.TryGetValue(sub, out Type t) ? Struct(t, a.Skip(2)) : null,
                        (p, n) => OpenInterface.deg_GameMsg(new CMD.CMD_Command { wSubCmdID = sub }, p, n));
                    break;
                case "user":
                    // The struct starts zeroed with only the gold set, so the nickname buffer is
                    // all zero before the copy.
                    CMD.TagUserData u = User(a[4]);
                    u.cbGender = Num<byte>(a[1]);
                    u.wFaceID = Num<ushort>(a[2]);
                    byte[] nick = Encoding.UTF8.GetBytes(a[3]);
                    // Copying at most the length minus one leaves the last byte zero. For example,
                    // a 32-byte buffer takes at most 31 bytes of a longer UTF-8 nickname.
                    Array.Copy(nick, u.szNickName, Math.Min(nick.Length, u.szNickName.Length - 1));
                    Send(OpenInterface.deg_UserEnter, nameof(OpenInterface.deg_UserEnter), u, (p, n) => OpenInterface.deg_UserEnter(p, 0, false));
                    break;
                case "score":
                    Send(OpenInterface.deg_UserScore, nameof(OpenInterface.deg_UserScore), User(a[1]), (p, n) => OpenInterface.deg_UserScore(p, 0, false));
                    break;
                case "close":
                    Send(OpenInterface.deg_CloseClient, nameof(OpenInterface.deg_CloseClient), null, (p, n) => OpenInterface.deg_CloseClient());
                    break;
                case "show":
                    Show();
                    break;
                case "wait":
                    // Only wait returns a delay. Program holds back further lines until game time
                    // passes it.
                    return Num<float>(a[1]);
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is OverflowException || e is ArgumentException)
        {
            // Missing arguments show up as IndexOutOfRangeException, and bad numbers or names as
            // the other exceptions listed. All of these print the message and the usage text.
            Console.WriteLine(e.Message + "\n" + Usage);
        }
        catch (Exception e)
        {
            // Any other exception is logged rather than printed with the usage text.
            Debug.LogException(e);
        }
        return 0;
    }

    static void Pointer(string kind, string name)
    {
        GameObject go = GameObject.Find(name);
        EventTrigger trigger = go ? go.GetComponent<EventTrigger>() : null;
        if (!trigger)
        {
            Console.WriteLine("no active object " + name + " with an EventTrigger");
            return;
        }
        PointerEventData data = new PointerEventData(EventSystem.current);
        if (kind == "enter") trigger.OnPointerEnter(data);
        else if (kind == "exit") trigger.OnPointerExit(data);
        else
        {
            EventSystem.current.SetSelectedGameObject(go);
            trigger.OnPointerClick(data);
        }
    }

    static void Set(string name, string value)
    {
        GameObject go = GameObject.Find(name);
        Dropdown dropdown = go ? go.GetComponent<Dropdown>() : null;
        Slider slider = go ? go.GetComponent<Slider>() : null;
        // A dropdown takes an option index, and it wins over a slider on the same object.
        if (dropdown) dropdown.value = Num<int>(value);
        else if (slider) slider.value = Num<float>(value);
        else Console.WriteLine("no active dropdown or slider " + name);
    }

    static void Show()
    {
        foreach (GameObject go in Engine.Objects.Where(g => g.activeInHierarchy))
        {
            StringBuilder s = new StringBuilder(go.name);
            // Parent names are prepended one at a time. For example, clockNum1Img under clock
            // under Canvas prints as Canvas/clock/clockNum1Img.
            for (Transform t = go.transform.parent; t != null; t = t.parent) s.Insert(0, t.name + "/");
            Image image = go.GetComponent<Image>();
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            Text text = go.GetComponent<Text>();
            Animator animator = go.GetComponent<Animator>();
            AudioSource audio = go.GetComponent<AudioSource>();
            // Fill is printed only when it is below 1, so a full image shows no fill.
            if (image) s.Append(" image=" + Name(image.sprite) + (image.fillAmount < 1 ? " fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "") + (image.enabled ? "" : " disabled"));
            if (sprite) s.Append(" sprite=" + Name(sprite.sprite));
            if (text) s.Append(" text=\"" + text.text + "\"");
            // Only the last trigger set and the last clip played are shown, not the history.
            if (animator && animator.lastTrigger != null) s.Append(" trigger=" + animator.lastTrigger);
            if (audio && audio.played.Count > 0) s.Append(" played=" + audio.played[audio.played.Count - 1]);
            Console.WriteLine(s + " at " + go.transform.position);
        }
    }

    static string Name(Sprite sprite) { return sprite ? sprite.name : "none"; }

    static CMD.TagUserData User(string gold)
    {
        CMD.TagUserData u = (CMD.TagUserData)Struct(typeof(CMD.TagUserData), Enumerable.Empty<string>());
        u.lGameGold = Num<long>(gold);
        return u;
    }

    // A struct from values in field declaration order, an array field taking as many as its MarshalAs SizeConst;
    // missing values are zero.
    static object Struct(Type type, IEnumerable<string> values)
    {
        object s = Activator.CreateInstance(type);
        using IEnumerator<string> v = values.GetEnumerator();
        // All values come from one shared enumerator, so plain fields and array elements consume
        // the words in turn.
        foreach (FieldInfo f in type.GetFields().OrderBy(f => f.MetadataToken))
        {
            if (!f.FieldType.IsArray)
            {
                f.SetValue(s, Value(f.FieldType, v.MoveNext() ? v.Current : null));
                continue;
            }
            // The array is always built at its full SizeConst length, even when fewer words
            // remain.
            Array array = Array.CreateInstance(f.FieldType.GetElementType(), f.GetCustomAttribute<MarshalAsAttribute>().SizeConst);
            for (int i = 0; i < array.Length; i++) array.SetValue(Value(f.FieldType.GetElementType(), v.MoveNext() ? v.Current : null), i);
            f.SetValue(s, array);
        }
        return s;
    }

    static object Value(Type type, string s)
    {
        // A missing word gives the default value of the type.
        if (s == null) return Activator.CreateInstance(type);
        // Booleans accept 1 and 0 as well as true and false. Any other word makes bool.Parse throw
        // FormatException.
        if (type == typeof(bool)) return s == "1" || s != "0" && bool.Parse(s);
        // Numbers are parsed with the invariant culture, so the decimal point is always a dot. A
        // value too large for the type throws OverflowException.
        return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    static T Num<T>(string s) { return (T)Value(typeof(T), s); }

    // Marshals the payload as the kernel hands it over and calls the callback OpenInterface registered.
    static void Send(Delegate callback, string name, object data, Action<IntPtr, ushort> call)
    {
        if (callback == null)
        {
            Console.WriteLine(name + " is not set: the kernel callbacks were never registered");
            return;
        }
        // The size is cast to ushort to match the callback's length parameter. A null payload
        // passes a zero pointer.
        int size = data == null ? 0 : Marshal.SizeOf(data);
        IntPtr p = size == 0 ? IntPtr.Zero : Marshal.AllocHGlobal(size);
        try
        {
            if (data != null) Marshal.StructureToPtr(data, p, false);
            call(p, (ushort)size);
        }
        finally
        {
            // The buffer is freed as soon as the callback returns, so the callback has to copy out
            // anything it keeps. Freeing a zero pointer does nothing.
            Marshal.FreeHGlobal(p);
        }
    }
}
