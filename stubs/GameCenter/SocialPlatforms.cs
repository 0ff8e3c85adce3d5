// Stand-in for Unity's Game Center / social platform API (UnityEngine.SocialPlatforms): the game's files import
// the namespace and use nothing from it; no player is ever signed in here.
namespace UnityEngine.SocialPlatforms
{
    internal static class Marker { }
}
