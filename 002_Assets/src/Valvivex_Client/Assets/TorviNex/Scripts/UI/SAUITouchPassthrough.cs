/*
 * Marker component: HasInputActivity with ignorePassthrough ignores selections under it.
 */
using UnityEngine;

namespace pelvotro.unityui
{
    public class SAUITouchPassthrough : MonoBehaviour
    {
    }
}
