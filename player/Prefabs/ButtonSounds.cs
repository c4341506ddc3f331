// The click clips ButtonSound loads from Resources (Sounds/GENERAL_OTHER/...): blank placeholder clips of 0.2 s.
using UnityEngine;

namespace Player
{
    public static class ButtonSounds
    {
        public static void Register()
        {
            foreach (var name in new[] { "sw_general_click_ok", "sw_general_click_ok_alt", "sw_general_click_deny", "sw_general_lego_click_for_buttons" })
                Engine.RegisterResource("Sounds/GENERAL_OTHER/" + name, () => AudioClip.Create(name, 8820, 1, 44100, false));
        }
    }
}
