// Stand-in for two assets the game imports but of which it uses no member or type: DOTween
// (DG.Tweening) and TouchScript (TouchScript.Gestures). Only their namespaces must exist for the
// game's `using` directives to compile. A namespace reaches another assembly only through the types
// in it, so each holds one internal, empty marker class that the game cannot see or use.
namespace DG.Tweening
{
    internal static class NamespaceMarker
    {
    }
}

namespace TouchScript.Gestures
{
    internal static class NamespaceMarker
    {
    }
}
