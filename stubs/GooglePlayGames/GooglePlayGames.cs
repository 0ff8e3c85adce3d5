// Stand-in for the Google Play Games plugin (GooglePlayGames): the game's files import the namespace and use
// nothing from it; no player is ever signed in here.
namespace GooglePlayGames
{
    internal static class Marker { }
}
