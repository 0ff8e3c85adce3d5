/*
 * Lets a component receive render-side flags from VehicleMeshFragments.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.ui.Garage
{
	public interface ISettableRenderSides
	{
		void SetRenderSides(VehicleMeshFragments.RenderSidesFlags renderSidesFlags);
	}
}
