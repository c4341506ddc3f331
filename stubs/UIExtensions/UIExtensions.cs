// Stand-ins for the UI extension packages src/ imports without using any of their members
// (UnityEngine.UI.Extensions and its colour picker): namespaces only.
namespace UnityEngine.UI.Extensions
{
    internal static class Namespace { }
}

namespace UnityEngine.Extensions.ColorPicker
{
    internal static class Namespace { }
}
