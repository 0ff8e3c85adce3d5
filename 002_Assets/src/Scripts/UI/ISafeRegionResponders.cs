namespace pelvotro.unityui
{
    /// <summary>
    /// Marks UI that places itself by the screen's safe region (SAUIScreenConfig).
    /// </summary>
    public interface ISafeRegionResponders
    {
    }
}
