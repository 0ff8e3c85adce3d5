using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's name (UIPrefabs/NameChange): App forces it while the profile has no name, the profile widget opens
/// it. Confirm takes the typed name when its length is within the name config's limits, gives it to the profile
/// (App saves and sends the profile it marks) and closes.
/// </summary>
public class NameChangeDialog : BaseDialog
{
    public InputField NameField;

    public void Confirm()
    {
        string name = NameField.text.Trim();
        var config = GameConfigHandler.Instance.Data.NameConfig;
        if (name.Length < config.MinimumCharacters || name.Length > config.MaximumCharacters)
        {
            Logger.InfoCh("UI", "Name change refused, length", name.Length);
            return;
        }

        App.Instance.Profile.SetName(name);
        Close();
    }
}
