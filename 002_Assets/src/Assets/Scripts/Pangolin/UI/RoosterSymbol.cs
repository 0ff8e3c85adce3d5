/*
 * Shows or hides a rooster icon and, when shown, switches between layouts with and without a count
 * label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#pragma warning disable 649
public class RoosterSymbol : MonoBehaviour
{
    [SerializeField] private GameObject RoosterObject = null;
    [SerializeField] private GameObject withTextRoot = null;
    [SerializeField] private GameObject withoutTextRoot = null;
    [SerializeField] private Text TextObject = null;

    /// <summary>
    /// A false showRooster hides only RoosterObject, leaving the roots and label as they were. A
    /// count of 0 selects the layout without text, and the label is formatted by
    /// StringUtils.AddCommasToNumber.
    /// </summary>
    public void Setup(bool showRooster, int count = 0)
    {
        if (RoosterObject != null)
        {
            RoosterObject.SetActive(showRooster);
        }

        if (showRooster)
        {
            GameObjectUtils.SetActiveIfExists(withTextRoot, count != 0);
            GameObjectUtils.SetActiveIfExists(withoutTextRoot, count == 0);

            if (TextObject != null)
            {
                TextObject.text = StringUtils.AddCommasToNumber(count);
            }
        }
    }
}
