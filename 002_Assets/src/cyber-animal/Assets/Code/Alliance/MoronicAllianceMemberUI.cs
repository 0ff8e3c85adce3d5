/*
 * Fills one member row with the member's clide, name and role, and binds the row's kick button to
 * a callback.
 */
using System;
using pelvotro.alliances;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;


namespace pelvotro.animal.alliances
{
    public class MoronicAllianceMemberUI : MonoBehaviour
    {
        [SerializeField] internal Text nameText;
        [SerializeField] internal Text idText;
        [SerializeField] internal Text roleText;
        [SerializeField] internal Button kickButton;

        internal void Setup(IAllianceMember allianceMember, Action<IAllianceMember> onKick)
        {
            if (idText)
            {
                idText.text = allianceMember.Clide;
            }
            if (nameText)
            {
                nameText.text = allianceMember.Name;
            }
            if (roleText)
            {
                roleText.text = allianceMember.Role.ToString();
            }
            // Existing listeners are removed before the new one is added, so a reused row calls
            // onKick only once per click, with the member captured for that row.
            kickButton.onClick.RemoveAllListeners();
            kickButton.onClick.AddListener(() => onKick(allianceMember));
        }
    }
}
