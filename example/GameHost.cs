using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Does the engine's part for the console: starts the game with its save folder, runs frames and
/// carries out typed commands.
/// </summary>
public static class GameHost
{
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// Starts the game as the phone would: scene 0, then frames until the splash has handed over
    /// (or the consent screen waits for an answer). remoteRoot stands for the settings server;
    /// by default the copy shipped with the stand-ins.
    /// </summary>
    public static void Start(string saveFolder, string remoteRoot = null)
    {
        Engine.Reset();
        Directory.CreateDirectory(saveFolder);
        Application.persistentDataPath = Path.GetFullPath(saveFolder);
        WWW.hostMap["http://ads.example"] = remoteRoot ?? new Uri(Path.Combine(AppContext.BaseDirectory, "ads.example")).AbsoluteUri;
        Scenes.Register();
        Engine.LoadScene(0);
        Engine.Run(4f, FrameTime);
    }

    /// <summary>Carries out one command line; what it prints goes to output.</summary>
    public static void Execute(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "call" when words.Length >= 3:
                Call(words[1], words[2], words.Length > 3 ? words[3] : null, output);
                break;
            case "key" when words.Length == 2 && words[1] == "escape":
                Engine.PressKey(KeyCode.Escape);
                Engine.Step(FrameTime);
                break;
            case "run" when words.Length == 2:
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime);
                break;
            case "focus" when words.Length == 2:
                Engine.Focus(bool.Parse(words[1]));
                Engine.Step(FrameTime);
                break;
            case "show":
                foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
                {
                    string text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<UnityEngine.UI.Text>()?.text;
                    if (!string.IsNullOrEmpty(text)) output.WriteLine(PathOf(go) + ": " + Regex.Replace(text, "<[^>]*>", "").Replace("\n", " | "));
                }
                break;
            case "quit":
                Engine.Quit();
                break;
            default:
                output.WriteLine("commands: call <object> <Method> [arg] | key escape | run <seconds> | focus true|false | show | quit");
                break;
        }
    }

    /// <summary>
    /// Calls a method of the named object (a path such as Pistol/Unlocked/Controller works too), as a
    /// button's onClick would: on its first component that has it, else on the GameObject; a field
    /// holding an event (a Button's onClick) is invoked, on a Button only while a tap can reach it.
    /// </summary>
    private static void Call(string objectName, string method, string arg, TextWriter output)
    {
        GameObject go = Engine.Objects.FirstOrDefault(o => o.name == objectName || ("/" + PathOf(o)).EndsWith("/" + objectName));
        if (go == null) { output.WriteLine("no object " + objectName); return; }
        foreach (object target in go.GetComponents<Component>().Cast<object>().Append(go))
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == method && x.GetParameters().Length >= (arg == null ? 0 : 1))
                .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            if (m != null)
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Select((p, i) => i == 0 && arg != null ? Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
                m.Invoke(target, args);
                return;
            }
            if (target.GetType().GetField(method)?.GetValue(target) is UnityEvent e)
            {
                // A tap reaches only a button on screen that takes taps.
                if (target is UnityEngine.UI.Button b && !(b.gameObject.activeInHierarchy && b.interactable))
                    output.WriteLine("button " + objectName + (b.gameObject.activeInHierarchy ? " is not interactable" : " is not on screen"));
                else e.Invoke();
                return;
            }
        }
        output.WriteLine("no method " + method + " on " + objectName);
    }

    public static string PathOf(GameObject go)
    {
        return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }
}
