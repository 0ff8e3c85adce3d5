/*
 * Abstract base for config handles. It holds the live Root and a fixed BakedRoot, declares
 * byte-level save, set and read operations, and wraps a private ConfigChanged event that
 * subclasses raise through AnnounceConfigChanged.
 */
using System;
using valvivex;

public abstract class ConfigHandleBase
{
    public ValvivexRoot Root;
    public readonly ValvivexRoot BakedRoot;

    public abstract string Name { get; }

    public abstract string Version { get; }
    public abstract string Checksum { get; }

    public abstract string PreferredVariant { get; }

    public abstract bool HasData { get; }


    public ConfigHandleBase(ValvivexRoot root)
        : this(root, new ValvivexRoot())
    {       
    }


    public ConfigHandleBase(ValvivexRoot root, ValvivexRoot bakedRoot)
    {
        Root = root;
        BakedRoot = bakedRoot;
    }


    public abstract void Save(byte[] bytes);

    public abstract void Set(byte[] bytes);

    public abstract byte[] DataBytes();


    event Action _ConfigChanged;

    public event Action ConfigChanged { add { _ConfigChanged += value; } remove { _ConfigChanged -= value; } }


    protected void AnnounceConfigChanged()
    {
        // Copies the delegate first, so a handler removed between the null check and the call
        // can't leave it null.
        Action fn = _ConfigChanged;

        if (fn != null)
            fn();
    }   
}
