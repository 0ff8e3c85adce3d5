namespace pelvotro.utils
{
    /// <summary>
    /// An object that InstancePools tells when it is handed out again and when it is given back.
    /// </summary>
    public interface IInstancePoolable
    {
        void OnPoolAwake();
        void OnPoolSleep();
    }
}
