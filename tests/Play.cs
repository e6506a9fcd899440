// Builds the scene of player/ on a save of its own and drives it with the player's commands, with
// game time running as fast as the frames go.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    // The static state of the game and the plugins as a new process has it.
    static readonly List<(FieldInfo field, object value)> statics = new[] { typeof(Cat).Assembly, typeof(AndroidDialog).Assembly }
        .SelectMany(a => a.GetTypes())
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral)
        .Select(f => (f, f.GetValue(null)))
        .ToList();

    // Starts the game on a new save, or on the given one as a restart does; `beforeFirstFrame` runs
    // once the scene is built, before any of its Starts.
    public static void Start(string dir = null, Action beforeFirstFrame = null)
    {
        Application.persistentDataPath = dir ?? Directory.CreateTempSubdirectory("game").FullName;
        Engine.Reset();
        foreach (var (field, value) in statics)
        {
            if (!field.IsInitOnly) field.SetValue(null, value);
            value?.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
        }
        Scene.Build();
        beforeFirstFrame?.Invoke();
        Engine.Frame();
    }

    // A save past the tutorial, the cat at home with skin 0, then the game started on it.
    public static void Home(int coins = 0, int gems = 0, int trips = 0)
    {
        Start();
        PlayerPrefs.SetString("LastTutorialPath", Application.persistentDataPath);
        PlayerPrefs.SetInt("UNLOCKEDS_0", 1);
        PlayerPrefs.SetInt("deepintothewheel.txt?tag=littlecatz", coins);
        PlayerPrefs.SetInt("deepintothewheel.txt?tag=Treasure", gems);
        PlayerPrefs.SetInt("moneyforcollege.txt?tag=TheftTimes", trips);
        Restart();
    }

    public static void Restart(Action beforeFirstFrame = null)
    {
        string dir = Application.persistentDataPath;
        Engine.Quit();
        Start(dir, beforeFirstFrame);
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command);
    }

    public static GameObject Get(string name) => Scene.Find(name);
    public static T Get<T>(string name) where T : Component => Scene.Find(name).GetComponent<T>();
    public static bool Shown(string name) => Scene.Find(name).activeInHierarchy;
    public static string Text(string name) => Get<UnityEngine.UI.Text>(name).text;
    public static int Coins => ItemManager.instance.GetCoins();
    public static int Gems => ItemManager.instance.GetGems();
    public static bool Logged(string analytics) => UnityEngine.Analytics.Analytics.Events.Contains(analytics);
}
