// The Videos and Gallery scenes, and the mission bay's billboard.
using UnityEngine;

namespace Player
{
    public static class MediaScenes
    {
        public static void Videos() { OtherScenes.Minimal(); }
        public static void Gallery() { OtherScenes.Minimal(); }
        /// <summary>Adds the billboard to a missions overview scene that MissionsScenes.Overview made.</summary>
        public static void BillboardPart() { }
    }
}
