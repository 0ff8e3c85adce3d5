/*
 * Declares a MaskableGraphic subclass that adds no members of its own.
 */
namespace pelvotro.pangolin.ui
{
	using UnityEngine.UI;

	public class FillProgressMask : MaskableGraphic
	{

	}
}
