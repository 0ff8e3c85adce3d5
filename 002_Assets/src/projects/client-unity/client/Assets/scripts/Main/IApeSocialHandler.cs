namespace pelvotro.social
{
    /// <summary>Told by ApeSocial when the player is signed in (user null: the sign-in failed) or signed out.</summary>
    public interface IApeSocialHandler
    {
        void HandleLoggedIn(ApeSocialUser user, bool interactive);
        void HandleLoggedOut();
    }
}
