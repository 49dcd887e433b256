// The start: a text-mode player doing the Unity host's part (boot, scenes, frames on a 20 ms clock, input from commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player keeps no state of its own. Every command works on the shared Host, Global, AppData and
/// Scenes state, and Main calls Boot once before any Execute.
/// </summary>
public static class Player
{
    /// <summary>
    /// Init.Awake (it reads config.txt in the working folder), the voices, the lexicon, the user from the config file,
    /// the prefabs, then the current book's record as the book screen loads it. Returns what it printed.
    /// </summary>
    public static string Boot(string configPath = "config.txt", string micWav = null)
    {
        // Boot runs under Capture, so everything the steps print comes back as the returned string
        // instead of going to the console.
        return Capture(() =>
        {
            Host.Clear();
            Host.PersistentDataPath = Path.GetFullPath("data");
            Directory.CreateDirectory(Host.PersistentDataPath);
            Host.MicrophoneWav = micWav;
            new GameObject("Init").AddComponent<Init>();
            // The voice list is built only while it is still empty, so a list that already exists
            // is not built a second time.
            if (Global.VoiceList.Count == 0)
                Global.CreateVoiceList();
            AppData.Load();
            // LoadBookRecord must come after ReadUser, because the request it posts carries the
            // user id and password that ReadUser sets.
            ReadUser(configPath);
            Scenes.RegisterPrefabs();
            LoadBookRecord();
        });
    }

    static void ReadUser(string configPath)
    {
        // Each line is split at its first '=' and both sides are trimmed, so "NICKNAME = a=b"
        // gives key NICKNAME and value "a=b". A line with no '=' or with '=' first is skipped, a
        // repeated key keeps its last value, keys must match in case, and a missing file gives no
        // keys at all.
        Dictionary<string, string> keys = new Dictionary<string, string>();
        if (File.Exists(configPath))
            foreach (string line in File.ReadAllLines(configPath))
                if (line.IndexOf('=') > 0)
                    keys[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
        string v;
        // int.Parse throws on a non-numeric value, and nothing in Boot catches it, so the
        // exception leaves Boot.
        if (keys.TryGetValue("USERID", out v)) Global.User.UserId = int.Parse(v);
        if (keys.TryGetValue("PASSWORD", out v)) Global.User.PassWord = Global.Md5(v);
        if (keys.TryGetValue("USERNAME", out v)) Global.User.UserName = v;
        if (keys.TryGetValue("NICKNAME", out v)) Global.User.NickName = v;
        // Unlike the other keys, VOICE is always resolved, using an empty string when the file has
        // none.
        Global.User.VoiceEngine = Sound.LoadCorrectVoice(keys.TryGetValue("VOICE", out v) ? v : string.Empty);
        if (keys.TryGetValue("ASSISTANT", out v)) Global.User.Assistant = v;
        if (keys.TryGetValue("ENABLEASSISTANT", out v)) Global.User.EnableAssistant = int.Parse(v);
        if (keys.TryGetValue("ENABLEANIMA", out v)) Global.User.EnableAnima = int.Parse(v);
        if (keys.TryGetValue("USERGROUP", out v)) Global.User.UserGroup = int.Parse(v);
        // HasLogin is set whether or not a config file was found.
        Global.User.HasLogin = true;
    }

    static void LoadBookRecord()
    {
        // JSONStr keeps the keys in the order added and writes every value as a JSON string,
        // numbers included.
        SimpleJSON.JSONStr postJson = new SimpleJSON.JSONStr();
        postJson.Add("act", "load");
        postJson.Add("id", Global.User.UserId.ToString());
        postJson.Add("pwd", Global.User.PassWord);
        postJson.Add("book", Global.User.CurrentBookId.ToString());
        postJson.Add("major_ver", Global.MajorVer.ToString());
        postJson.Add("minor_ver", Global.MinorVer.ToString());
        postJson.Add("revision_ver", Global.RevisionVer.ToString());
        postJson.Add("client_type", Global.ClientType.ToString());
        WWW www = AppData.POST(Global.Server + "userstudy.php", postJson);
        // If the request fails, the three Global and AppData steps below are skipped, the error
        // text becomes part of Boot's output, and boot still ends normally.
        if (!string.IsNullOrEmpty(www.error))
        {
            Console.WriteLine("book record not loaded: " + www.error);
            return;
        }
        Global.LoadBookRecord(www.text);
        AppData.SortLessonInBox();
        AppData.SetLessonAbleStudy();
    }

    /// <summary>Runs one command; returns what it printed. See Main for the commands.</summary>
    public static string Execute(string line)
    {
        return Capture(() =>
        {
            // Any exception from a command prints "command failed: ..." and the reading loop goes
            // on. Examples are an index error when a needed word is missing ("scene" alone) or a
            // parse that fails.
            try
            {
                Run(line.Trim());
            }
            catch (Exception ex)
            {
                Console.WriteLine("command failed: " + ex.Message);
            }
        });
    }

    static void Run(string line)
    {
        // Empty words are dropped, so "toggle  Item 2" still gives the words toggle, Item and 2.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return;
        // rest is everything after the first space of the trimmed line, so "click Ok Button" gives
        // the name "Ok Button" with its inner space kept.
        string rest = w.Length > 1 ? line.Substring(line.IndexOf(' ') + 1) : string.Empty;
        switch (w[0])
        {
            case "scene":
                Load(w[1]);
                break;
            case "study":
                // With no number the lesson id is 0, which Study reads as no lesson given.
                Study(w.Length > 1 ? int.Parse(w[1]) : 0);
                break;
            case "click":
                Click(rest);
                break;
            case "toggle":
                ToggleOn(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
                break;
            case "set":
                // The text is what follows the name, so "set Name hello world" puts "hello world"
                // in the field named Name. With no text the field is cleared, and Find throws when
                // no such field exists.
                Find<InputField>(w[1]).text = w.Length > 2 ? rest.Substring(rest.IndexOf(' ') + 1) : string.Empty;
                break;
            case "key":
                // The key name is matched ignoring case ("return" gives KeyCode.Return). The key
                // is held down for exactly one frame and released after it.
                KeyCode key = Enum.Parse<KeyCode>(w[1], true);
                Host.PressKey(key);
                Step();
                Host.ReleaseKey(key);
                break;
            case "type":
                // Each character takes a frame of its own, so "type ab c" runs four frames, the
                // space included.
                foreach (char c in rest)
                    Type(c);
                break;
            case "wait":
                // Seconds are rounded to whole frames. With the 20 ms step, "wait 1" runs 50
                // frames, and a wait under half a step runs none.
                int frames = (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) / Host.FixedStep);
                for (int i = 0; i < frames; i++)
                    Step();
                break;
            case "mouse":
                Mouse(w);
                break;
            case "show":
                Console.Write(Scenes.Show());
                break;
            case "quit":
                break;
            default:
                Console.WriteLine("unknown command " + w[0]);
                break;
        }
    }

    /// <summary>Builds the scene and runs its first frame (Start).</summary>
    static void Load(string scene)
    {
        Console.WriteLine("[scene " + scene + "]");
        Scenes.Build(scene);
        // This first Step may itself load another scene, so one command can pass through several
        // scenes.
        Step();
    }

    /// <summary>One 20 ms frame, then the scene a script asked for, if any.</summary>
    static void Step()
    {
        Host.Frame(Host.FixedStep);
        // Load goes through Scenes.Build, which resets PendingScene to null. The recursion
        // therefore stops unless the new scene's first frame asks for yet another scene.
        if (Host.PendingScene != null)
            Load(Host.PendingScene);
    }

    /// <summary>The given lesson, else the record's, else the current book's first; words not yet complete; then the study scene.</summary>
    static void Study(int lessonId)
    {
        // A lessonId of 0 takes the record's lesson. If that is null too, the loop picks the
        // current book's lesson with the smallest positive LessonId, so ids 3, 1 and 7 give 1.
        AppData.LessonInfo lesson = lessonId != 0 ? AppData.GetLessonById(lessonId, 0) : Global.User.RecordLesson;
        if (lesson == null)
            foreach (AppData.LessonInfo l in AppData.LessonList)
                if (l.BookId == Global.User.CurrentBookId && l.LessonId > 0 && (lesson == null || l.LessonId < lesson.LessonId))
                    lesson = l;
        if (lesson == null)
        {
            Console.WriteLine("no lesson " + lessonId);
            return;
        }
        if (lesson.BoxId == 0)
            lesson.BoxId = Global.WHITEBOX;
        Global.User.CurrentLesson = lesson;
        AppData.StudyWordList.Clear();
        // The list is cleared first so words of an earlier lesson do not stay. A word is added
        // only when neither IsWordComplete nor CompleteWordList counts it as done.
        foreach (AppData.LessonInfo.TinyWordInfo twi in lesson.WordList)
            if (!lesson.IsWordComplete(twi.WordId) && !lesson.CompleteWordList.Contains(twi.WordId))
                AppData.StudyWordList.Add(twi.WordId);
        // The words are set up before the scene is loaded, because that load already runs the
        // study scene's first frame.
        WordSort.InitWord(lesson, Global.User.MemoryEngine);
        Load("study");
    }

    /// <summary>Only a button active in the scene, enabled and interactable responds.</summary>
    static void Click(string name)
    {
        Button button = null;
        // Among objects with this name and a Button, the first found is kept until a later one is
        // enabled and interactable, and each such later one replaces it. With a disabled button
        // followed by two usable ones, the last wins; with only disabled ones, the first is kept
        // and reported as not responding.
        foreach (GameObject go in Host.AllObjects(false))
        {
            Button b = go.name == name ? go.GetComponent<Button>() : null;
            if (b != null && (button == null || (b.enabled && b.interactable)))
                button = b;
        }
        if (button == null)
            Console.WriteLine("no button " + name);
        else if (!button.enabled || !button.interactable)
            Console.WriteLine("button " + name + " does not respond");
        else
        {
            try
            {
                // An exception from a click handler goes to Host.Report instead of ending the
                // command. The frame after the click runs even when no button was found or it did
                // not respond.
                button.onClick.Invoke();
            }
            catch (Exception ex)
            {
                Host.Report(ex);
            }
        }
        Step();
    }

    static void ToggleOn(string name, int n)
    {
        // n counts from 1 over the objects with this name and a Toggle, in Host.AllObjects order,
        // so "toggle Item 2" turns on the second. A toggle is only ever switched on here.
        List<Toggle> toggles = new List<Toggle>();
        foreach (GameObject go in Host.AllObjects(false))
            if (go.name == name && go.GetComponent<Toggle>() != null)
                toggles.Add(go.GetComponent<Toggle>());
        if (n < 1 || n > toggles.Count)
        {
            Console.WriteLine("no toggle " + name + " " + n);
            return;
        }
        try
        {
            // An exception raised while setting isOn goes to Host.Report, and the frame still
            // follows.
            toggles[n - 1].isOn = true;
        }
        catch (Exception ex)
        {
            Host.Report(ex);
        }
        Step();
    }

    /// <summary>One frame with the character as Input.inputString (and its key down).</summary>
    static void Type(char c)
    {
        KeyCode key = KeyCode.None;
        // Letters map by their offset from 'a' onto KeyCode.A, and digits onto Alpha0. So 'C'
        // gives KeyCode.A + 2, which is KeyCode.C, and '7' gives Alpha7. Any other character
        // presses no key but is still handed over as InputString.
        if (char.IsAsciiLetter(c))
            key = KeyCode.A + (char.ToLowerInvariant(c) - 'a');
        else if (char.IsAsciiDigit(c))
            key = KeyCode.Alpha0 + (c - '0');
        else if (c == ' ')
            key = KeyCode.Space;
        if (key != KeyCode.None)
            Host.PressKey(key);
        Host.InputString = c.ToString();
        Step();
        Host.ReleaseKey(key);
    }

    static void Mouse(string[] w)
    {
        // "move" takes X and Y and needs no object. Every other verb needs an object name, looked
        // up with GameObject.Find.
        if (w[1] == "move")
        {
            Host.MousePosition = new Vector3(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture), 0);
            Step();
            return;
        }
        GameObject target = GameObject.Find(w[2]);
        if (target == null)
        {
            Console.WriteLine("no object " + w[2]);
            return;
        }
        // The message name is the verb with its first letter raised: "down" sends OnMouseDown and
        // "exit" sends OnMouseExit. Only down and up also change the left button's state, and they
        // do so before the message.
        if (w[1] == "down")
            Host.PressMouse(0);
        if (w[1] == "up")
            Host.ReleaseMouse(0);
        Host.SendMouse(target, "OnMouse" + char.ToUpperInvariant(w[1][0]) + w[1].Substring(1));
        Step();
    }

    static T Find<T>(string name) where T : Component
    {
        // The first matching object in Host.AllObjects order wins. With none, the
        // ArgumentException ends the command through Execute's catch.
        foreach (GameObject go in Host.AllObjects(false))
            if (go.name == name && go.GetComponent<T>() != null)
                return go.GetComponent<T>();
        throw new ArgumentException("no " + typeof(T).Name + " " + name);
    }

    static string Capture(Action action)
    {
        // The previous writer is put back in finally, so a failing action still restores the
        // console. The exception then passes out before the return, and the text captured so far
        // is dropped.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Player [--config FILE] [--mic WAV]: boots, opens "main", then runs commands from standard input, one a line:
    /// scene NAME | study [LESSONID] | click NAME | toggle NAME [N] | set NAME TEXT | key KEYCODE | type TEXT |
    /// wait SECONDS | mouse enter|exit|down|up NAME | mouse move X Y | show | quit
    /// </summary>
    public static int Main(string[] args)
    {
        string config = "config.txt";
        string mic = null;
        // Options are read in pairs, so "--config a.txt --mic b.wav" sets both. An unknown flag
        // skips the word after it, and a lone last argument is ignored.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--config")
                config = args[i + 1];
            else if (args[i] == "--mic")
                mic = args[i + 1];
        }
        Console.Write(Boot(config, mic));
        Console.Write(Execute("scene main"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped without an echo. Every other line is echoed with "> " ahead
            // of its output.
            if (line.Trim() == string.Empty)
                continue;
            Console.WriteLine("> " + line);
            Console.Write(Execute(line));
            // Both "quit" and the end of input end the loop, and the exit code is always 0.
            if (line.Trim() == "quit")
                break;
        }
        return 0;
    }
}
