/*
 * Stores event strings one per line in a text file under
 * Application.persistentDataPath/EventPersistence, named after the save name with a .json
 * extension. Save appends, so repeated saves accumulate until Clear deletes the file. Load returns
 * every line, or an empty list if the file does not exist. Clear is static and takes a save name,
 * falling back to the default one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

public class FileSystemEventPersistance : IEventPersistance
{
    const string DefaultSaveName = "persistance";

    string saveName;

    public FileSystemEventPersistance()
    {
        this.saveName = DefaultSaveName;
    }

    public FileSystemEventPersistance(string saveFileName)
    {
        if (saveFileName == null)
        {
            throw new ArgumentNullException("saveFileName");
        }
        this.saveName = saveFileName;
    }

    static string SaveFolderName
    {
        get
        {
            return Application.persistentDataPath + "/EventPersistence";
        }
    }

    /// <summary>
    /// Providers are written in argument order, and null providers are skipped. The folder is
    /// created if it is missing.
    /// </summary>
    public void Save(params IEnumerable<string>[] eventProviders)
    {
        if (eventProviders != null)
        {
            if (!Directory.Exists(SaveFolderName))
            {
                Directory.CreateDirectory(SaveFolderName);
            }

            // AppendText creates the file if it does not exist and otherwise adds to its end.
            using (StreamWriter writer = File.AppendText(GetSaveFilePath()))
            {
                for (int i = 0; i < eventProviders.Length; i++)
                {
                    IEnumerable<string> events = eventProviders[i];
                    if (events != null)
                    {
                        foreach (var item in events)
                        {
                            // An event containing a line break would come back from Load as
                            // several separate events.
                            writer.WriteLine(item);
                        }
                    }
                }
            }
        }
    }

    public ICollection<string> Load()
    {
        List<string> loadedEvents = new List<string>();
        var filePath = GetSaveFilePath();

        if (File.Exists(filePath) == true)
        {
            // Each line becomes one event, so events from every earlier Save are returned
            // together.
            string[] eventPayload = File.ReadAllLines(filePath);
            loadedEvents.AddRange(eventPayload);
        }

        return loadedEvents;
    }

    public static void Clear()
    {
        Clear(DefaultSaveName);
    }

    public static void Clear(string saveName)
    {
        var filePath = GetSaveFilePath(saveName);

        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    string GetSaveFilePath()
    {
        return FileSystemEventPersistance.GetSaveFilePath(this.saveName);
    }

    static string GetSaveFilePath(string name)
    {
        // For example, the name "persistance" gives
        // "<persistentDataPath>/EventPersistence/persistance.json".
        return string.Format("{0}/{1}.json", SaveFolderName, name);
    }
}
