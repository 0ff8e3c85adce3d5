/*
 * A MonoBehaviour whose public Setup method takes no arguments and has an empty body.
 */
using UnityEngine;

namespace UI.Vault
{
    public class VaultPurchaser : MonoBehaviour
    {
        public void Setup()
        {
        }
    }
}
