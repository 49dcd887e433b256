// The player's scene side: builds each scene from its script's public fields, registers the prefabs, lists what is shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using ChartAndGraph;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// In these scenes, every public Button field of the scene script gets a data_mouseenter
    /// component.
    /// </summary>
    static readonly string[] ReportScenes = { "data", "data_apple", "data_total" };

    /// <summary>The scene last built.</summary>
    public static string Current = string.Empty;

    /// <summary>
    /// Replaces the scene: the script's object (none for "main") with a part for each public GameObject or component
    /// field, plus ModalPanel, ModalWaitting and LogButton; Awake runs once all is wired, Start at the next frame.
    /// </summary>
    public static void Build(string name)
    {
        // Host is cleared first, and PendingScene is reset so that a scene request made in the old
        // scene is not acted on again.
        Host.Clear();
        Host.PendingScene = null;
        Current = name;
        List<GameObject> scripts = new List<GameObject>();
        if (name != "main")
        {
            // The scene name must be the exact name of a MonoBehaviour type in the assembly that
            // holds Global, such as "study". Any other name throws ArgumentException.
            Type type = typeof(Global).Assembly.GetType(name);
            if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
                throw new ArgumentException("no scene " + name);
            MonoBehaviour script = AddScript(type, scripts);
            // These extras come after AddScript, because they reach the parts through the fields
            // AddScript filled.
            if (name == "study")
                AddStudyParts(script);
            if (Array.IndexOf(ReportScenes, name) >= 0)
                foreach (Button b in Parts<Button>(script))
                    b.gameObject.AddComponent<data_mouseenter>();
        }
        // The two dialogs and LogButton are added to every scene, including "main", which gets
        // nothing else.
        AddDialog(AddScript(typeof(ModalPanel), scripts));
        AddDialog(AddScript(typeof(ModalWaitting), scripts));
        GameObject log = new GameObject("LogButton");
        log.SetActive(false);
        log.AddComponent<Button>();
        log.AddComponent<LogClick>();
        scripts.Add(log);
        // Every object was created inactive. They are switched on here in the order added: the
        // scene script first, then the dialogs, then LogButton.
        foreach (GameObject go in scripts)
            go.SetActive(true);
    }

    static MonoBehaviour AddScript(Type type, List<GameObject> scripts)
    {
        GameObject go = new GameObject(type.Name);
        // The object is made inactive before AddComponent so the script's Awake waits for the
        // field wiring below and for the last loop of Build.
        go.SetActive(false);
        scripts.Add(go);
        MonoBehaviour script = (MonoBehaviour)go.AddComponent(type);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Only fields declared in the script's own assembly are filled, so public fields
            // inherited from engine types are left alone.
            if (f.DeclaringType.Assembly != type.Assembly)
                continue;
            // Each filled field gets a new object named after the field. A GameObject field gets
            // the object itself, a Transform field gets its transform, and any other Component
            // field gets a fresh component of the field's type. Fields of other types, such as
            // numbers, strings or arrays, keep their defaults.
            if (f.FieldType == typeof(GameObject))
                f.SetValue(script, new GameObject(f.Name));
            else if (typeof(Transform).IsAssignableFrom(f.FieldType))
                f.SetValue(script, new GameObject(f.Name).transform);
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
                f.SetValue(script, new GameObject(f.Name).AddComponent(f.FieldType));
        }
        return script;
    }

    /// <summary>
    /// Only fields whose value is a T are returned; a null field is skipped, since null is not a T.
    /// </summary>
    static IEnumerable<T> Parts<T>(MonoBehaviour script) where T : class
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.GetValue(script) is T)
                yield return (T)f.GetValue(script);
    }

    /// <summary>The dialog's texts and buttons sit in its panel, which starts hidden.</summary>
    static void AddDialog(MonoBehaviour dialog)
    {
        // The dialog must have a public field named modalPanelObject holding a GameObject, or this
        // throws. The panel is a GameObject, not a Component, so it is not among the parts and is
        // never made its own child.
        GameObject panel = (GameObject)dialog.GetType().GetField("modalPanelObject").GetValue(dialog);
        foreach (Component part in Parts<Component>(dialog))
            part.transform.SetParent(panel.transform, false);
        panel.SetActive(false);
    }

    /// <summary>Parts the study script looks up on its fields' objects.</summary>
    static void AddStudyParts(MonoBehaviour script)
    {
        // Fields are looked up by name, so these names must match the study script's fields
        // exactly; a missing one throws.
        Type t = script.GetType();
        ((GameObject)t.GetField("pWord").GetValue(script)).AddComponent<Button>();
        ((Component)t.GetField("tWord").GetValue(script)).gameObject.AddComponent<Button>();
        GameObject sA = (GameObject)t.GetField("sA").GetValue(script);
        sA.AddComponent<Animator>();
        sA.AddComponent<MouseEnter>();
        sA.AddComponent<MouseClickMove>();
        foreach (string name in new[] { "spMic", "spAudio" })
        {
            SimpleSpectrum sp = (SimpleSpectrum)t.GetField(name).GetValue(script);
            // Each spectrum gets a new AudioSource on its own object, assigned to its audioSource.
            sp.audioSource = sp.gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>The prefabs the scripts load by name (their art is missing; only what the scripts read is there).</summary>
    public static void RegisterPrefabs()
    {
        GameObject item = new GameObject("ListItem");
        item.AddComponent<Toggle>();
        item.tag = "item";
        Host.RegisterPrefab("ListItem", item);

        GameObject mem = new GameObject("MemItem");
        mem.AddComponent<Toggle>();
        // MemItem gets two Text children, named Text0 and Text1.
        for (int i = 0; i < 2; i++)
        {
            GameObject text = new GameObject("Text" + i);
            text.AddComponent<Text>();
            text.transform.SetParent(mem.transform, false);
        }
        mem.tag = "MemItem";
        Host.RegisterPrefab("MemItem", mem);

        // Each pair is the prefab name and its tag, so CAnimaUp carries the same tag as CAnima.
        foreach (string[] p in new[] { new[] { "Char", "Char" }, new[] { "CAnima", "CAnima" }, new[] { "CAnimaUp", "CAnima" } })
        {
            GameObject go = new GameObject(p[0]);
            go.tag = p[1];
            Host.RegisterPrefab(p[0], go);
        }

        foreach (string name in new[] { "StudyChar", "StudyCharSingleLine", "StudyCharDoubleLine", "StudyIpaChar", "StudyIpaCharSingleLine", "StudyIpaCharDoubleLine", "StudyIpa" })
        {
            GameObject go = new GameObject(name);
            // StudyIpa gets a font size of 30; the six other prefabs get 60.
            go.AddComponent<Text>().fontSize = name == "StudyIpa" ? 30 : 60;
            Host.RegisterPrefab(name, go);
        }
    }

    /// <summary>The scene name, then each active object with what it shows (only what differs from the default).</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene " + Current);
        foreach (GameObject root in Host.Roots)
            Describe(root, 0, sb);
        return sb.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder sb)
    {
        // An inactive object also hides its whole subtree, because the children are reached only
        // through it.
        if (!go.activeSelf)
            return;
        sb.Append(' ', depth * 2).Append(go.name);
        Text text = go.GetComponent<Text>();
        if (text != null && text.text != string.Empty)
            sb.Append(" text=\"").Append(text.text.Replace("\r", "\\r").Replace("\n", "\\n")).Append('"');
        InputField input = go.GetComponent<InputField>();
        if (input != null)
            sb.Append(" input=\"").Append(input.text).Append('"');
        Image image = go.GetComponent<Image>();
        if (image != null && image.overrideSprite != null)
            sb.Append(" sprite=").Append(image.overrideSprite.name);
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null)
            sb.Append(" isOn=").Append(toggle.isOn ? "true" : "false");
        Selectable sel = go.GetComponent<Selectable>();
        if (sel != null && (!sel.enabled || !sel.interactable))
            sb.Append(" disabled");
        PieChart pie = go.GetComponent<PieChart>();
        if (pie != null)
            foreach (KeyValuePair<string, double> v in pie.DataSource.Values)
                sb.Append(" [").Append(v.Key).Append('=').Append(v.Value.ToString(CultureInfo.InvariantCulture)).Append(']');
        Animator animator = go.GetComponent<Animator>();
        if (animator != null && animator.playingState != string.Empty)
            sb.Append(" state=").Append(animator.playingState);
        // The cast assumes every transform here is a RectTransform; a plain Transform would throw
        // InvalidCastException.
        RectTransform rt = (RectTransform)go.transform;
        if (rt.anchoredPosition != Vector2.zero)
            sb.Append(" pos=").Append(rt.anchoredPosition);
        if (rt.localScale != Vector3.one)
            sb.Append(" scale=").Append(rt.localScale);
        sb.AppendLine();
        // Children follow their parent, indented two more spaces per level.
        for (int i = 0; i < go.transform.childCount; i++)
            Describe(go.transform.GetChild(i).gameObject, depth + 1, sb);
    }
}
