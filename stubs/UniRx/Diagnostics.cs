// Stand-in for the UniRx.Diagnostics namespace: src/ only imports it (nothing from it is called).
namespace UniRx.Diagnostics
{
    internal static class Namespace { }
}
