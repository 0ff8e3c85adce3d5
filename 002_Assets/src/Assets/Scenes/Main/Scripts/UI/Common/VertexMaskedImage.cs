using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    /// <summary>
    /// The image of a vehicle in the UI that its prefab masks by its mesh; the display sets its sprite and material.
    /// </summary>
    public class VertexMaskedImage : Image
    {
    }
}
