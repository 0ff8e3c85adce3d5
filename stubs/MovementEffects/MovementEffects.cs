// Stand-in for More Effective Coroutines (MovementEffects): the game's files import the namespace and use
// nothing from it.
namespace MovementEffects
{
    internal static class Marker { }
}
