/*
 * Marker component: SARootUI.RemoveChildren keeps children carrying it when asked to.
 */
using UnityEngine;

namespace pelvotro.unityui
{
    public class SAUISceneLoadPersisted : MonoBehaviour
    {
    }
}
