// Stand-in for the UnityEngine.UI namespace (uGUI): the game imports it without using any of its
// types, so it only has to exist.
namespace UnityEngine.UI
{
    internal static class Namespace
    {
    }
}
