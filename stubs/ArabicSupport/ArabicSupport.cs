// Stand-in for the ArabicSupport text shaper: src/ only imports the namespace. No game language is
// Arabic, so there is no text to reshape and the namespace holds nothing else.
namespace ArabicSupport
{
    internal static class Namespace { }
}
