/*
 * Serves the language config as the translator behind SALang. Constructing the handler registers
 * it with SALang. Tran and HasTran forward to Lang, while GetKeys reads ids from the loaded
 * translations. Incoming config bytes are saved or applied only when AppConfig accepts their
 * version.
 */
using System.Collections.Generic;
using System.Linq;
using pelvotro.sharedlang;
using valvivex;

//-------------------------------------------------------------------------------------------------
public class LangConfigHandler : ConfigHandle<LangConfig>, ITranslator
{
    ///////////////////////////////////////////////////////////////////////
    // methods

    public LangConfigHandler(ValvivexRoot root, ValvivexRoot bakedRoot) : base(root, bakedRoot)
    {
        // Register the SALang to use this for our translation fetching.
        SALang.Translator = this;
    }

    private static LangConfigHandler _instance;

    public static LangConfigHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                // The first access to Instance also makes this object the SALang translator,
                // through the constructor. Building any other instance takes that registration
                // over.
                _instance = new LangConfigHandler(
                    ValvivexItem.DefaultRoot,
                    FastlaneBakedConfigRoot.BakedRoot);
            }
            return _instance;
        }
        set { _instance = value; }
    }

    public override string PreferredVariant
    {
        // Asks the base for the "all" variant of the language config.
        get { return "all"; }
    }


    public string Tran(string id, Dictionary<string, string> replacements, string fallback)
    {
        return Lang.Tran(id, replacements, fallback);
    }

    public IEnumerable<string> GetKeys()
    {
        // The query is lazy, so each enumeration reads the translations loaded at that moment.
        return Data.translations.Select(t => t.id);
    }

    public bool HasTran(string id)
    {
        return Lang.HasTran(id);
    }

    public override string GetBakedResourcePath()
    {
        return "config/" + Name;
    }

    public override void Save(byte[] bytes)
    {
        // The bytes are parsed only to check the version; an incompatible language config is
        // logged and not saved.
        var config = ProtoItem.FromBytes<LangConfig>(bytes);
        if (AppConfig.IsConfigCompatibleWithApp(config))
        {
            base.Save(bytes);
        }
        else
        {
            Logger.WarnCh("config", "Not saving langconfig ", config.version,
                VersionCompare.ParseVersion(config.version),
                " as it's not compatible with ", "1.39.1.5667", VersionCompare.ParseVersion("1.39.1.5667"));
        }
    }

    public override void Set(byte[] bytes)
    {
        // An incompatible language config is dropped before base.Set, so the current translations
        // stay in use.
        var config = ProtoItem.FromBytes<LangConfig>(bytes);
        if (AppConfig.IsConfigCompatibleWithApp(config))
        {
            base.Set(bytes);
        }
        else
        {
            Logger.WarnCh("config", "Dropping langconfig ", config.version,
                VersionCompare.ParseVersion(config.version),
                " as it's not compatible with ", "1.39.1.5667", VersionCompare.ParseVersion("1.39.1.5667"));
        }
    }
}
