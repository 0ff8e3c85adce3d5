using pelvotro.pangolin.config;

namespace pelvotro.pangolin.UI.Garage
{
	public interface ISettableRenderSides
	{
		void SetRenderSides(VehicleMeshFragments.RenderSidesFlags renderSidesFlags);
	}
}
