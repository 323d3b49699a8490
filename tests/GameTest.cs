using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a new world, its own PlayerPrefs file, and the printed output to read.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    readonly TextWriter mOut = Console.Out;
    readonly string mPrefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", mPrefs);
        EngineHost.Reset();
        UnityEngine.Random.InitState(7);
        Screen.SetResolution(1080, 1920, true);
        Scenes.Register();
        Console.SetOut(Log);
    }

    public void Dispose()
    {
        Console.SetOut(mOut);
        File.Delete(mPrefs);
    }

    protected static void Start(string scene)
    {
        SceneManager.LoadScene(scene);
        EngineHost.Frame();
    }

    /// <summary>Typed commands, one a line, as the example host takes them.</summary>
    protected static void Type(string commands)
    {
        foreach (var line in commands.Split('\n')) { Program.Command(line); }
    }

    /// <summary>Boots, skips the menu's one-time intro and the tutorial, and enters the battle.</summary>
    protected static void ToBattle()
    {
        PlayerPrefs.SetInt("_type_desc", 1);
        PlayerPrefs.SetInt("_frame_tu", 1);
        Start("LoadGame");
        Type("wait 0.5\nclick BtnStart\nwait 1");
    }

    protected static GameObject Find(string name)
    {
        return EngineHost.objects.FirstOrDefault(go => go.name == name && Program.Visible(go));
    }

    /// <summary>The visible text on the object called name, or null.</summary>
    protected static string Text(string name)
    {
        return Find(name)?.GetComponent<Text>()?.text;
    }

    /// <summary>The text on the object called name, shown or not.</summary>
    protected static string RawText(string name)
    {
        return EngineHost.objects.First(go => go.name == name).GetComponent<Text>().text;
    }

    protected static T Get<T>() where T : Component
    {
        return EngineHost.objects.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    protected static AjaxItem Slot(int index)
    {
        return EngineHost.objects.Select(go => go.GetComponent<AjaxItem>()).First(item => item != null && item.bagIndex == index);
    }

    protected static int Money() { return (int)DataManager.instance.GetMoney(); }
}
