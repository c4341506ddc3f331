// Stand-in for UnityEngine.SocialPlatforms: src only imports the namespace (nothing of it is used),
// so it holds one empty type to exist.
namespace UnityEngine.SocialPlatforms
{
    internal static class Namespace { }
}
