using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The one shared helper: a fresh engine with its own data folder, and small level parts.</summary>
public static class Engine
{
    public static string DataPath => Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");

    public static void Fresh()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
    }

    /// <summary>The start's main scene after its first frames.</summary>
    public static MainScene Start(float seconds = 0.5f)
    {
        Fresh();
        MainScene scene = MainScene.Build();
        EngineLoop.Run(seconds);
        return scene;
    }

    /// <summary>A level part, built inactive as a prefab instance is loaded; SetActive(true) wakes it.</summary>
    public static GameObject Part(string name, GameObject parent = null, bool active = false)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        else go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, GameObject parent = null) where T : Component => Part(name, parent, true).AddComponent<T>();

    public static BoxCollider Box(GameObject go, Vector3 position, Vector3 size, bool trigger = false)
    {
        go.transform.position = position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    public static void Click(Component target)
    {
        EngineLoop.Click(target.gameObject);
        EngineLoop.Frame();
    }
}
