/*
 * Holds one config database type and loads it lazily. It tries a cache file in the persistent data
 * folder first, then a baked copy from Resources, then an empty instance. Loaded data is
 * registered to Root and the baked copy to BakedRoot, and every Set with non-null data raises
 * ConfigChanged. Save only writes bytes to the cache file and records their checksum. The
 * in-memory data changes through Set, or after Reload clears it and the next Data access loads
 * again.
 */
using System;
using System.IO;
using UnityEngine;
using Object = System.Object;
using valvivex;

public class ConfigHandle<TO> : ConfigHandleBase where TO : ValvivexDatabase
{
    string _cachedChecksum;
    string _bakedChecksum;

    protected TO _data;
    protected TO _bakedConfig;

    public ConfigHandle(ValvivexRoot root, ValvivexRoot bakedRoot) : base(root, bakedRoot) { }

    public override string Checksum
    {
        get {
            // Gives the checksum of the cache file or of bytes passed to Set if one was taken,
            // otherwise the baked resource's. It is null until one of them has been loaded.
            return _cachedChecksum == null ? _bakedChecksum : _cachedChecksum;
        }
    }

    public override string Name
    {
        get { return typeof(TO).Name; }
    }

    public virtual TO Data
    {
        get
        {
            // The first access runs Load and then Set, so it reads files and raises ConfigChanged.
            // Version triggers the same path through Data.
            if (_data == null)
                Set(Load());

            return _data;
        }
    }

    public override bool HasData
    {
        get
        {
            return _data != null;
        }
    }

    public virtual TO BakedConfig
    {
        get
        {
            if (_bakedConfig == null)
                _bakedConfig = LoadBaked();

            return _bakedConfig;
        }    
    }
    
    public override string Version
    {
        get {
            return Data.GetVersion();
        }
    }

    public override string PreferredVariant
    {
        get
        {
            return null;
        }
    }

    public virtual void SetVersion(TO configTo, string str)
    {
        configTo.SetVersion(str);
    }
    
    public override void Save(byte[] bytes)
    {
        SaveToFile(bytes, GetCachePath(), out _cachedChecksum);
    }

    public void DeleteCached()
    {
        try
        {
            string path = GetCachePath();

            if (File.Exists(path))
                File.Delete(path);
        }
        catch (Exception e)
        {
            Logger.WarnCh("config", "DeleteCache error: " + e);
        }
    }

    public void Reload()
    {
        _data = null;
    }


    public virtual void Set(TO config)
    {
        _data = config;

        if (config != null)
        {
            config.RegisterToRoot(Root, true);
            AnnounceConfigChanged();
        }
    }
    

    protected TO LoadCache()
    {
        return LoadFromFile(GetCachePath(), Root, out _cachedChecksum);
    }


    protected TO LoadBaked()
    {
        TO res = null;

        try
        {
            byte[] bytes = LoadBakedBytes();

            if (bytes != null)
            {
                res = ProtoInput.FromBytes<TO>(bytes, BakedRoot);
                _bakedChecksum = ChecksumCalculator.Calc(bytes);
                BakedRoot.Register(res, true);
            }
        }
        catch (Exception e)
        {
            Logger.Warn("config", e);
        }


        // A missing or unparsable baked resource still yields an empty instance, so BakedConfig
        // returns an object after its first call.
        if (res == null)
            res = Activator.CreateInstance<TO>();

        res.RegisterToRoot(BakedRoot, true);
        return res;
    }


    public virtual String GetBakedResourcePath()
    {
        return Name;
    }


    public bool SaveToFile(byte[] bytes, String path, out string checksum)
    {
        bool res = false;
        checksum = null;

        if (!string.IsNullOrEmpty(path) && bytes != null)
        {
            try
            {
                // Creates the parent folder when it doesn't exist yet, so the write has somewhere
                // to go.
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));

                File.WriteAllBytes(path, bytes);
                // The checksum is taken only after a successful write. On any failure it stays
                // null and false is returned.
                checksum = ChecksumCalculator.Calc(bytes);
                res = true;
            }
            catch (Exception e)
            {
                Logger.WarnCh("config", "Error saving to " + path + "\n" + e);
            }
        }

        return res;
    }


    private byte[] LoadBakedBytes()
    {
        TextAsset bakedText = Resources.Load(GetBakedResourcePath()) as TextAsset;

        return bakedText == null ? null : bakedText.bytes;
    }


    private byte[] LoadFromFile(String filename)
    {
        if (String.IsNullOrEmpty(filename))
            return null;

        if (!File.Exists(filename))
            return null;

        return File.ReadAllBytes(filename);
    }


    public TO LoadFromFile(String filename, ValvivexRoot root, out string checksum)
    {
        checksum = null;
        TO res = null;

        try
        {
            byte[] bytes = LoadFromFile(filename);

            // An empty file is treated like a missing one and yields null. A parse error also
            // yields null and is only logged.
            if (bytes != null && bytes.Length > 0)
            {
                checksum = ChecksumCalculator.Calc(bytes);
                return ProtoInput.FromBytes<TO>(bytes, root);
            }
        }
        catch (Exception e)
        {
            Logger.WarnCh("config", e);
        }

        return res;   
    }


    public override byte[] DataBytes()
    {
        // Prefers the cache file's raw bytes and falls back to the baked resource's. Returns null
        // if neither exists.
        byte[] bytes = LoadFromFile(GetCachePath());

        if (bytes == null || bytes.Length == 0)
            bytes = LoadBakedBytes();

        return bytes;
    }


    public override void Set(byte[] bytes)
    {
        // Parses into Root and records the checksum of these bytes, then replaces the data and
        // raises ConfigChanged. The cache file is not written here.
        TO config = ProtoInput.FromBytes<TO>(bytes, Root);
        _cachedChecksum = ChecksumCalculator.Calc(bytes);

        Set(config);
    }


    protected virtual bool IsCacheExpired()
    {
        return false;
    }


    public virtual TO Load()
    {
        TO res = null;

        string loadedTypeString = Name;

        // An expired cache deletes the file and skips it, so loading goes straight to the baked
        // copy.
        if (IsCacheExpired())
        {
            Logger.DebugCh("config", Name + ": CacheExpired, gonna try delete...");
            DeleteCached();
            loadedTypeString += " -expired";
        }
        else
        {
            res = LoadCache();
        }

        if (res == null)
        {
            TO bakedTo = BakedConfig;

            if (bakedTo != null)
            {
                res = bakedTo;
                loadedTypeString += " -baked";
            }
        }
        else
        {
            loadedTypeString += " -cached";
        }


        if (res == null)
        {
            res = Activator.CreateInstance<TO>();
            Logger.WarnCh("config", "Failed to load " + loadedTypeString + " using empty data. load type: ");
        }
        else
        {
            loadedTypeString += " v" + res.GetVersion();
            Logger.DebugCh("config", "Loaded " + loadedTypeString + "\n" + Environment.StackTrace);
        }

        return res;
    }


    public virtual String GetCachePath()
    {
        // For a type named ShopConfig this gives <persistentDataPath>/ShopConfig.bytes.
        return Application.persistentDataPath + "/" + Name+ ".bytes";
    }


    public String VersionForServer
    {
        get { return Version; }
    }
}
