using System;
using System.Collections.Generic;
using DebugConsole;
using UnityEngine;

/// <summary>
/// The developer console: keeps the lines the Logger hands it (JBConsoleLogger) and a tree of menus whose
/// items ("folder/sub/item") the developer runs. It is made the first time it is used and opened or closed
/// through Visible.
/// </summary>
public class JBConsole : MonoBehaviour
{
    // Show each log line's channel in front of it.
    public static bool ShowChannel;

    // How many log lines the console keeps.
    public static int MaxLogs = 1000;

    public static readonly List<IConsoleLog> Logs = new List<IConsoleLog>();

    private class MenuItem
    {
        public string Path;
        public Action Callback;
        public Func<bool> IsOn;
    }

    private static JBConsole _instance;

    private readonly List<MenuItem> menuItems = new List<MenuItem>();

    public bool Visible;

    // The menu folder shown, "" for the top.
    public string CurrentMenu = "";

    public static JBConsole instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("JBConsole");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<JBConsole>();
            }
            return _instance;
        }
    }

    public static void AddMenu(string name, Action callback)
    {
        instance.Add(name, callback, null);
    }

    public static void AddToggle(string name, Action callback, Func<bool> isOn)
    {
        instance.Add(name, callback, isOn);
    }

    public static void Log(ConsoleLevel level, string channel, string message, string stackTrace = null)
    {
        lock (Logs)
        {
            Logs.Add(new ConsoleLog { Level = level, Channel = channel, Message = message, StackTrace = stackTrace, Time = DateTime.Now });
            if (Logs.Count > MaxLogs)
                Logs.RemoveRange(0, Logs.Count - MaxLogs);
        }
    }

    // The log as the console shows it.
    public List<string> GetLines()
    {
        var lines = new List<string>();
        lock (Logs)
        {
            foreach (var log in Logs)
                lines.Add(ShowChannel && !string.IsNullOrEmpty(log.GetChannel()) ? "[" + log.GetChannel() + "] " + log.GetMessage() : log.GetMessage());
        }
        return lines;
    }

    // The entries of the menu shown: "name/" for a folder, "name" for an item, "name [on]"/"name [off]" for a toggle.
    public List<string> GetMenuEntries()
    {
        var prefix = CurrentMenu.Length > 0 ? CurrentMenu + "/" : "";
        var entries = new List<string>();
        foreach (var item in menuItems)
        {
            if (!item.Path.StartsWith(prefix, StringComparison.Ordinal))
                continue;
            var rest = item.Path.Substring(prefix.Length);
            var slash = rest.IndexOf('/');
            var entry = slash >= 0 ? rest.Substring(0, slash + 1) : rest + (item.IsOn == null ? "" : item.IsOn() ? " [on]" : " [off]");
            if (!entries.Contains(entry))
                entries.Add(entry);
        }
        return entries;
    }

    // What a tap on an entry does: a folder ("" for the top) is shown, an item is run.
    public void Select(string path)
    {
        path = path.Trim('/');
        var item = menuItems.Find(i => i.Path == path);
        if (item != null)
        {
            item.Callback();
            return;
        }
        if (path.Length == 0 || menuItems.Exists(i => i.Path.StartsWith(path + "/", StringComparison.Ordinal)))
            CurrentMenu = path;
        else
            Logger.WarnCh(DebugConsoleMenu.LogCh, "No console menu", path);
    }

    private void Add(string name, Action callback, Func<bool> isOn)
    {
        var path = name.Trim('/');
        menuItems.RemoveAll(i => i.Path == path);
        menuItems.Add(new MenuItem { Path = path, Callback = callback, IsOn = isOn });
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
}
