/*
 * Contract with one method that gives a component an Alliance model to set itself up from.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.ui.alliance
{
    public interface IAllianceComponent
    {
        void SetupAlliance(Alliance alliance);
    }
}
