using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>Runs the main scene's frames and reads typed commands until quit or the end of input.</summary>
public static class Program
{
    const string Help = "commands: wait S | hold KEY[+KEY] S | press KEY | look DX DY | click NAME | screen | host | join CODE | leave | progress | reset-progress | quit";

    public static void Main()
    {
        MainScene scene = MainScene.Build();
        EngineLoop.Run(0.5f);
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            try
            {
                Run(scene, words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Help);
            }
        }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static KeyCode Key(string word)
    {
        KeyCode key = Input.KeyFromName(word);
        if (key == KeyCode.None) throw new FormatException();
        return key;
    }

    public static void Run(MainScene scene, string[] words)
    {
        switch (words[0])
        {
            case "wait":
                EngineLoop.Run(Number(words[1]));
                break;
            case "hold":
                KeyCode[] keys = words[1].Split('+').Select(Key).ToArray();
                foreach (KeyCode key in keys) EngineLoop.PressKey(key);
                EngineLoop.Run(Number(words[2]));
                foreach (KeyCode key in keys) EngineLoop.ReleaseKey(key);
                EngineLoop.Frame();
                break;
            case "press":
                EngineLoop.PressKey(Key(words[1]));
                EngineLoop.Frame();
                EngineLoop.ReleaseKey(Key(words[1]));
                EngineLoop.Frame();
                break;
            case "look":
                EngineLoop.MoveMouse(Number(words[1]), Number(words[2]));
                EngineLoop.Frame();
                break;
            case "click":
                GameObject target = GameObject.Find(string.Join(" ", words.Skip(1)));
                if (target == null) Console.WriteLine("nothing called " + string.Join(" ", words.Skip(1)));
                else EngineLoop.Click(target);
                EngineLoop.Frame();
                break;
            case "screen":
                Vector3 p = Gamecontroller.Singleton.player.transform.position;
                Console.WriteLine($"player: {p}");
                foreach (TMP_Text text in UnityEngine.Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.InstanceID))
                    if (text.text != "") Console.WriteLine($"{text.name}: {text.text}");
                break;
            case "host":
                scene.Get<RelayManager>().CreateRelay();
                EngineLoop.Run(0.1f);
                break;
            case "join":
                scene.Get<RelayManager>().JoinRelay(words[1]);
                EngineLoop.Run(0.1f);
                break;
            case "leave":
                scene.Get<RelayManager>().quitMultiplayerGame();
                EngineLoop.Run(0.1f);
                break;
            case "progress":
            case "reset-progress":
                var menu = scene.hud.GetComponentInChildren<SavedProgressionMenu>();
                if (words[0] == "progress") menu.ShowMenu();
                else menu.ResetProgression();
                EngineLoop.Frame();
                foreach (StoryNodeUI node in menu.GetComponentsInChildren<StoryNodeUI>())
                    Console.WriteLine($"{node.storyANameText.text} -> {node.storyBNameText.text}  {node.timeText.text}  {node.medalText.text}");
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }
}
