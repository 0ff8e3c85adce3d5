namespace pelvotro.social
{
    /// <summary>
    /// Social sign-in: Game Center on iOS, Google Play Games on Android. Init hands it the game's handler and
    /// settings; the social panels read Platform.LocalUser and ask Platform for a login or logout.
    /// </summary>
    public static class ApeSocial
    {
        public static readonly ApeSocialPlatform Platform = new ApeSocialPlatform();

        public static void Init(IApeSocialHandler handler, IApeSocialConfig config)
        {
            Platform.Init(handler, config);
        }
    }
}
