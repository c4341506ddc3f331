// The boot objects the first scene holds (GameStateManager, ConfigManager with its kill-switch screen) and the
// SoundManager every scene holds: one child per SoundEvent with its source and two random variants.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Boot
    {
        /// <summary>Adds the boot objects; a copy made when the scene loads again removes itself in Awake.</summary>
        public static void Objects()
        {
            var gsm = Kit.Go("GameStateManager").AddComponent<GameStateManager>();
            gsm.debugPath = new LocationScene[0];

            var config = Kit.Canvas("ConfigManager", 900);
            var manager = config.gameObject.AddComponent<ConfigManager>();
            var screen = Kit.Panel("KillSwitchScreen", config.transform);
            screen.AddComponent<Image>().color = new Color(0, 0, 0, 0.8f);
            manager.killswitchScreen = screen;
            manager.killswitchTitle = Kit.Text("KillSwitchTitle", screen.transform, "", 0, 120, 900, 80);
            manager.killswitchText = Kit.Text("KillSwitchText", screen.transform, "", 0, 0, 900, 200);
            Kit.Go("LegoIDLogin").AddComponent<LegoIDLogin>();
        }

        /// <summary>The scene's SoundManager; ambient events (playing on awake) fade in when it starts.</summary>
        public static SoundManager Sounds(params SoundEvent[] ambients)
        {
            var root = Kit.Go("SoundManager");
            foreach (SoundEvent e in Enum.GetValues(typeof(SoundEvent)))
            {
                var child = Kit.Go(e.ToString(), root.transform);
                bool ambient = Array.IndexOf(ambients, e) >= 0;
                var source = Kit.Audio(child, e.ToString(), ambient);
                source.loop = ambient || e.ToString().EndsWith("_LOOP") || e.ToString().EndsWith("_AMBIENT");
                for (int i = 1; i <= 2; i++) Kit.Audio(Kit.Go(e + "_" + i, child.transform), e + "_" + i);
                var s = child.AddComponent<SoundEventSource>();
                s.soundEvent = e;
                s.isAmbient = ambient;
            }
            return root.AddComponent<SoundManager>();
        }
    }
}
