// Stand-in for UnityEngine.Gizmos (editor drawing: nothing to draw here), Handheld (vibration is counted and
// logged) and the UnityEngine.Networking namespace (imported only).
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Handheld
    {
        public static int vibrateCount { get; private set; }

        public static void Vibrate()
        {
            vibrateCount++;
            Debug.Log("Handheld.Vibrate (" + vibrateCount + ")");
        }
    }
}

namespace UnityEngine.Networking
{
    internal static class Namespace { }   // src only imports the namespace
}
