using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// One game session per test: fresh statics, fresh save folder, printed lines captured, and the
// player's commands to drive it. Dispose at the end of the test.
public class Game : IDisposable
{
    public readonly List<string> Lines = new List<string>();
    public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly Player player = new Player();

    // Starts the game at scene (LaunchPage, as the player does; null loads nothing).
    public Game(string scene = "LaunchPage")
    {
        Directory.CreateDirectory(SaveFolder);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
        Restart(scene);
    }

    // A new run over the same saved data: every object, static and cache is reset.
    public void Restart(string scene = "LaunchPage")
    {
        Engine.Reset();
        Statics.Restore();
        Engine.Print = Lines.Add;
        Layouts.RegisterAll();
        if (scene == null) return;
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    // Runs player commands; returns the lines printed meanwhile.
    public List<string> Run(params string[] commands)
    {
        int n = Lines.Count;
        foreach (string c in commands) player.Run(c);
        return Lines.Skip(n).ToList();
    }

    public bool Printed(string text) { return Lines.Any(l => l.Contains(text)); }

    public static string Scene { get { return SceneManager.GetActiveScene().name; } }

    public static GameObject Find(string name) { return Player.Find(name); }

    public void Dispose()
    {
        Engine.Reset();
        Engine.Print = Console.WriteLine;
        try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
    }

    // The game's and stand-ins' static fields, put back to their first values between tests
    // (collections emptied and refilled with their first contents).
    static class Statics
    {
        static List<KeyValuePair<FieldInfo, object>> first;

        public static void Restore()
        {
            if (first == null)
            {
                first = new List<KeyValuePair<FieldInfo, object>>();
                foreach (Type t in new[] { typeof(UnlockManager), typeof(PluginManager), typeof(DG.Tweening.DOTween) }.SelectMany(x => x.Assembly.GetTypes()))
                {
                    if (t.ContainsGenericParameters || t.Name.StartsWith("<")) continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral) first.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
                }
            }
            foreach (KeyValuePair<FieldInfo, object> kv in first)
            {
                ArrayList items = kv.Value as ArrayList;
                object v = kv.Key.GetValue(null);
                if (items == null && !kv.Key.IsInitOnly) kv.Key.SetValue(null, kv.Value);
                if (items != null && v is IDictionary d)
                {
                    d.Clear();
                    foreach (DictionaryEntry e in items) d.Add(e.Key, e.Value);
                }
                else if (items != null && v is IList l)
                {
                    l.Clear();
                    foreach (object o in items) l.Add(o);
                }
            }
        }

        // Collections are kept as a list of their first contents.
        static object Copy(object v)
        {
            if (v is IDictionary d) return new ArrayList(d.Cast<DictionaryEntry>().ToList());
            if (v is IList l && !(v is Array)) return new ArrayList(l);
            return v;
        }
    }
}
