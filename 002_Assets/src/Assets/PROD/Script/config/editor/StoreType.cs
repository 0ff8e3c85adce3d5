/*
 * Store kinds; Unknown is first, so it is the default value.
 */
namespace pelvotro.pangolin.model
{
    public enum StoreType
    {
        Unknown,
        GooglePlay,
        AppStore
    }
}
