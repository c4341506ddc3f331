// The mission scenes: (Loc_)MissionsOverview, (Loc_)MissionsBriefing, (Loc_)MissionsCompleted, MissionsLog, and the
// mission-mode part of the builder scene.
using UnityEngine;

namespace Player
{
    public static class MissionsScenes
    {
        public static void Overview() { OtherScenes.Minimal(); }
        public static void Briefing() { OtherScenes.Minimal(); }
        public static void Completed() { OtherScenes.Minimal(); }
        public static void Log() { OtherScenes.Minimal(); }
        /// <summary>Adds the mission-mode objects to the builder scene that BuilderScene.Build made.</summary>
        public static void BuilderPart() { }
    }
}
