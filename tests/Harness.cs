using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game through the start (GameHost), in a fresh save folder, with the log kept.
/// The game keeps its state in statics, so they are set back to their first values first, as in a
/// new process.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string Folder;
    public readonly List<string> Log = new List<string>();

    public Play(string folder = null, string culture = "en-US", Action<string> beforeStart = null, string remoteRoot = null)
    {
        Folder = folder ?? Path.Combine(Path.GetTempPath(), "gunidle-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        beforeStart?.Invoke(Folder);
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
        ResetStatics();
        Engine.log = Log.Add;
        GameHost.Start(Folder, remoteRoot);
    }

    /// <summary>
    /// Seeds the A/B file of a player who had the game before it: the remote A/B settings, no
    /// test group, the three-button rows. For a Play's beforeStart.
    /// </summary>
    public static void Returning(string folder)
    {
        File.WriteAllText(Path.Combine(folder, "ABTest_3.dat"), "{\"firstCheck\":true,\"playedBefore\":true}");
    }

    private static readonly List<KeyValuePair<FieldInfo, object>> firstValues = new List<KeyValuePair<FieldInfo, object>>();

    static Play()
    {
        foreach (Assembly assembly in new[] { typeof(GameMaster).Assembly, typeof(Engine).Assembly })
            foreach (Type t in assembly.GetTypes())
                if (!t.IsGenericTypeDefinition)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsLiteral && !f.IsInitOnly) firstValues.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
    }

    /// <summary>Empty collections come back as new ones, since the first ones have been filled.</summary>
    private static void ResetStatics()
    {
        foreach (KeyValuePair<FieldInfo, object> first in firstValues)
            first.Key.SetValue(null, first.Value is System.Collections.ICollection c && c.Count == 0 ? Activator.CreateInstance(c.GetType()) : first.Value);
    }

    /// <summary>Carries out a console command and returns what it printed.</summary>
    public string Do(string command)
    {
        StringWriter output = new StringWriter();
        GameHost.Execute(command, output);
        return output.ToString();
    }

    public void Run(float seconds) { Do("run " + seconds.ToString(CultureInfo.InvariantCulture)); }

    public T Get<T>(string path) where T : Component
    {
        foreach (GameObject go in Engine.Objects)
            if (go.name == path || ("/" + GameHost.PathOf(go)).EndsWith("/" + path)) return go.GetComponent<T>();
        return null;
    }

    public LineManager Row(string gun) { return Get<LineManager>(gun); }

    public bool Active(string path) { return Get<Transform>(path).gameObject.activeInHierarchy; }

    /// <summary>Quits and starts again on the same save folder.</summary>
    public Play Restart(Action<string> beforeStart = null)
    {
        Do("quit");
        return new Play(Folder, CultureInfo.CurrentCulture.Name, beforeStart);
    }

    public void Dispose() { }
}
