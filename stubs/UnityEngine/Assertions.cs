// Stand-in for the Unity engine (UnityEngine.Assertions): the engine stand-in's assertion namespace. The game
// imports it (four Controls files) and uses none of its members. A namespace reaches another assembly only
// through the types in it, so it holds one internal, empty marker class that the game cannot see.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}
