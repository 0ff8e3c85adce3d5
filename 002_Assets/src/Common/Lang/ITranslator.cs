using System.Collections.Generic;

/// <summary>
/// Source of translated strings that SALang hands its lookups to.
/// </summary>
public interface ITranslator
{
    bool HasTran(string id);

    string Tran(string id, Dictionary<string, string> replacements, string fallback);
}
