/*
 * Declares an empty MaskableGraphic subclass adding no own behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace pelvotro.pangolin.UI
{
    public class FillProgressMask : MaskableGraphic
    {
    }
}
