/*
 * The host's part, which Unity plays in the game: starts the first scene (or the one named on the
 * command line), runs frames and reads commands from stdin, one a line, until end of input or
 * until the game quits:
 *   wait S       run S seconds of frames
 *   click NAME   click the visible button on the object called NAME, then run a frame
 *   drag A B     drag the bag item in slot A onto slot B, then run a frame
 *   key Escape   press a key for one frame
 *   show         print every visible text
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "LoadGame");
        EngineHost.Frame();
        string line;
        while (!EngineHost.quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    public static void Command(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) { return; }
        Console.WriteLine("> " + line.Trim());
        switch (words[0])
        {
            case "wait":
                EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "click":
                Click(words[1]);
                EngineHost.Frame();
                return;
            case "drag":
                Drag(int.Parse(words[1]), int.Parse(words[2]));
                EngineHost.Frame();
                return;
            case "key":
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                EngineHost.Frame();
                return;
            case "show":
                foreach (var go in EngineHost.objects)
                {
                    var text = go.GetComponent<Text>();
                    if (text != null && text.text != "" && Visible(go)) { Console.WriteLine(go.name + ": " + text.text); }
                }
                return;
        }
        Console.WriteLine("commands: wait S | click NAME | drag A B | key Escape | show");
    }

    /// <summary>Active, and no scale on the way up is zero.</summary>
    public static bool Visible(GameObject go)
    {
        if (!go.activeInHierarchy) { return false; }
        for (var t = go.transform; t != null; t = t.parent)
        {
            if (t.localScale.x == 0f || t.localScale.y == 0f) { return false; }
        }
        return true;
    }

    static void Click(string name)
    {
        foreach (var go in EngineHost.objects)
        {
            var button = go.GetComponent<Button>();
            if (go.name == name && button != null && Visible(go))
            {
                button.onClick.Invoke();
                return;
            }
        }
        Console.WriteLine("no visible button " + name);
    }

    static void Drag(int from, int to)
    {
        GameObject a = Slot(from);
        GameObject b = Slot(to);
        if (a == null || b == null)
        {
            Console.WriteLine("no bag slot " + (a == null ? from : to));
            return;
        }
        var data = new PointerEventData { delta = b.transform.localPosition - a.transform.localPosition };
        foreach (var h in a.GetComponents<IPointerDownHandler>()) { h.OnPointerDown(data); }
        foreach (var h in a.GetComponents<IDragHandler>()) { h.OnDrag(data); }
        foreach (var h in a.GetComponents<IPointerExitHandler>()) { h.OnPointerExit(data); }
        foreach (var h in b.GetComponents<IPointerEnterHandler>()) { h.OnPointerEnter(data); }
        foreach (var h in a.GetComponents<IPointerUpHandler>()) { h.OnPointerUp(data); }
    }

    static GameObject Slot(int index)
    {
        foreach (var go in EngineHost.objects)
        {
            var item = go.GetComponent<AjaxItem>();
            if (item != null && item.bagIndex == index && Visible(go)) { return go; }
        }
        return null;
    }
}
