// Builders for the Resources paths the code instantiates: dialogs (InfoText, ConfirmationScreen, ForceMeterInfo),
// the loading screen, the droid assembly scene piece, the mission sign and the minifig / location models.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Register maps Resources paths to builder methods, some defined here and the rest in the
    /// other builder classes it calls.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
            Engine.RegisterResource("Prefabs/loadingscreen", LoadingScreen);
            // The transition object is built on the spot: a named object carrying only
            // ScreenTransition, and its GameObject is returned.
            Engine.RegisterResource(ScreenTransition.DEFAULT_PREFAB, () => Kit.Go("ScreenTransition").AddComponent<ScreenTransition>().gameObject);
            Engine.RegisterResource(InfoText.PREFAB, InfoBubble);
            Engine.RegisterResource(ConfirmationScreen.PREFAB, Confirmation);
            Engine.RegisterResource(ForceMeterInfo.PREFAB, ForceInfo);
            Engine.RegisterResource("Prefabs/droid_assembly", DroidAssemblyPrefab.Build);
            Engine.RegisterResource("Prefabs/MissionSign", () => Kit.Model("MissionSign", null));
            // MissionPrefabs.Register, called below, registers these same four Locations/Models
            // paths again with its own Planet builder.
            foreach (var location in new[] { "Wheel", "Hoth", "Jakku", "Lothal" })
                Engine.RegisterResource("Locations/Models/" + location, () => Kit.Model(location, null));
            SettingsPrefab.Register();
            ButtonSounds.Register();
            Models.Register();
            MissionPrefabs.Register();
            Minifigs.Register();
        }

        static Object LoadingScreen()
        {
            var canvas = Kit.Canvas("loadingscreen", 800);
            // A black image behind a fixed 400 by 80 LOADING text at the centre.
            Kit.Image("LoadingBackground", canvas.transform).color = Color.black;
            Kit.Text("LoadingText", canvas.transform, "LOADING", 0, 0, 400, 80);
            return canvas.gameObject;
        }

        static Object InfoBubble()
        {
            var canvas = Kit.Canvas("InfoText", 500);
            var info = canvas.gameObject.AddComponent<InfoText>();
            info.background = Kit.Panel("InfoBackground", canvas.transform);
            // The half-transparent black panel is added before the bubble, so the bubble draws
            // over it.
            info.background.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            // The message takes 860 of the bubble's 900 width, and the close button sits near the
            // bubble's top right at (400, 120).
            var bubble = Kit.Image("InfoBubble", canvas.transform, 0, 0, 900, 300).gameObject;
            info.messageText = Kit.Text("InfoMessage", bubble.transform, "", 0, 20, 860, 220);
            info.closeButton = Kit.Button("InfoCloseButton", bubble.transform, null, 400, 120, 80, 80);
            return canvas.gameObject;
        }

        static Object Confirmation()
        {
            var canvas = Kit.Canvas("ConfirmationScreen", 600);
            var screen = canvas.gameObject.AddComponent<ConfirmationScreen>();
            Kit.Panel("ConfirmationBackground", canvas.transform).AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            screen.messageText = Kit.Text("ConfirmationMessage", canvas.transform, "", 0, 60, 900, 200);
            // Confirm sits 200 to the left and cancel 200 to the right, both 150 below centre and
            // under the message at y 60.
            screen.confirmButton = Kit.Button("ConfirmButton", canvas.transform, null, -200, -150);
            screen.cancelButton = Kit.Button("CancelButton", canvas.transform, null, 200, -150);
            return canvas.gameObject;
        }

        static Object ForceInfo()
        {
            var canvas = Kit.Canvas("ForceMeterInfo", 550);
            var info = canvas.gameObject.AddComponent<ForceMeterInfo>();
            Kit.Panel("ForceInfoBackground", canvas.transform).AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            info.levelText = Kit.Text("ForceInfoLevel", canvas.transform, "", 0, 100, 600, 80);
            info.pointsText = Kit.Text("ForceInfoPoints", canvas.transform, "", 0, 0, 600, 80);
            // The 120 frame and the 100 icon share the centre (-400, 100); the icon is added
            // later, so it draws on top with a 10 pixel frame edge showing on each side.
            info.badgeFrame = Kit.Image("ForceInfoBadgeFrame", canvas.transform, -400, 100, 120, 120);
            info.badgeIcon = Kit.Image("ForceInfoBadgeIcon", canvas.transform, -400, 100, 100, 100);
            info.closeButton = Kit.Button("ForceInfoCloseButton", canvas.transform, null, 0, -200);
            return canvas.gameObject;
        }
    }
}
