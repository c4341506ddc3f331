// The builder scene (Builder and the Hoth_/Jakku_/Lothal_ forms).
using UnityEngine;

namespace Player
{
    public static class BuilderScene
    {
        public static void Build()
        {
            OtherScenes.Minimal();
        }
    }
}
