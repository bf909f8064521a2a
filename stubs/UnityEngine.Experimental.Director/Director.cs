// Stand-in for the UnityEngine.Experimental.Director namespace (Unity 5 engine): the game imports it
// but uses none of its types, so it only has to exist.
namespace UnityEngine.Experimental.Director
{
    /// <summary>Keeps the namespace in the assembly; the game names nothing in it.</summary>
    internal static class NamespaceMarker { }
}
