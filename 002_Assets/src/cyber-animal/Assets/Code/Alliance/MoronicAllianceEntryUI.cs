/*
 * Shows one alliance as a list row and wires the row's join button to a callback.
 */
using System;
using pelvotro.alliances;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.animal.alliances
{
    public class MoronicAllianceEntryUI : MonoBehaviour
    {
        [SerializeField] internal Text idText;
        [SerializeField] internal Text nameText;
        [SerializeField] internal Button joinButton;
        
        public void Setup(IAlliance alliance, Action<IAlliance> onJoin)
        {
            if (idText)
            {
                idText.text = alliance.Id;
            }
            if (nameText)
            {
                nameText.text = alliance.Info.name;
            }
            if (joinButton)
            {
                // Clearing the listeners first keeps one per button even when Setup runs again on
                // the same row, so a click calls onJoin once with the alliance captured here.
                joinButton.onClick.RemoveAllListeners();
                joinButton.onClick.AddListener(() => onJoin(alliance));
            }
        }
    }
}
