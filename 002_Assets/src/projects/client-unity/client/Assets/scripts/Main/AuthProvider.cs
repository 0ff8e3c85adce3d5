namespace pangolin
{
    /// <summary>A social account (Facebook, Game Center, Google Play) a login may be attached with; the client wires none in.</summary>
    public abstract class AuthProvider
    {
    }
}
