// The Wheel "Garage" scene: the ship carousel (scroll list of ship slots and the 3D ships), stat bars, back / add /
// delete buttons and arrows, the delete panel, hold-to-delete with its force controller, and the garage droid that
// walks in when the garage is empty — wired as GarageHUD, GarageDeleteHUD, GarageForceDelete and GarageDroid read them.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class GarageScene
    {
        public static void Build()
        {
            var camera = Kit.Camera("Main Camera", new Vector3(0, 0, -10), Quaternion.identity);
            Kit.EventSystem();
            Boot.Sounds(SoundEvent.GENERAL_AMBIENT);

            // 3D ships: the first child of the container is the authored pose every ship spins from; the
            // container sits in the transform the hold-to-delete shakes.
            var shake = Kit.Go("Shake");
            var ships = Kit.Go("Ships", shake.transform);
            var pose = Kit.Go("ShipPose", ships.transform);
            pose.transform.rotation = Quaternion.Euler(300f, 180f, 20f);
            var ships3D = ships.AddComponent<Garage3DShipContainer>();
            ships3D.obj = Engine.Asset(() => Kit.Go("GarageShip"));
            ships3D.m_fadeMaterial = Kit.Material("fade");
            ships3D.m_glowMaterial = Kit.Material("glow");

            var canvas = Kit.Canvas("GarageCanvas");
            var hudGo = Kit.Panel("GarageHUD", canvas.transform);
            hudGo.AddComponent<CanvasGroup>();
            var hud = hudGo.AddComponent<GarageHUD>();

            var scroll = Kit.Panel("ShipScroll", hudGo.transform);
            var scrollRect = scroll.AddComponent<ScrollRect>();
            scrollRect.vertical = false;
            var content = Kit.Ui("ShipSlots", scroll.transform, 0, 0, 2561, 1440);
            var contentRT = (RectTransform)content.transform;
            contentRT.anchorMin = contentRT.anchorMax = new Vector2(0, 0.5f);
            contentRT.pivot = new Vector2(0, 0.5f);
            scrollRect.content = contentRT;
            scrollRect.viewport = (RectTransform)scroll.transform;
            var snap = scroll.AddComponent<SnapScrollList>();
            snap.m_scrollRect = scrollRect;
            snap.m_itemContainer = contentRT;
            snap.Vertical.Value = false;
            var slots = content.AddComponent<GarageShipContainer>();
            slots.mainHud = hud;
            slots.shipContainerPrefab = Engine.Asset(() =>
            {
                var slot = new GameObject("ShipSlot", typeof(RectTransform));
                var image = slot.AddComponent<Image>();
                slot.AddComponent<Button>();
                return slot;
            });

            hud._scrollRect = scrollRect;
            hud._snapScrollList = snap;
            hud._shipContainer = slots;
            hud._ship3DContainer = ships3D;
            hud._shipsContainer = ships;
            hud._speedBar = Bar("SpeedBar", hudGo.transform, 300);
            hud._maneuverBar = Bar("ManeuverBar", hudGo.transform, 220);
            hud._firePowerBar = Bar("FirePowerBar", hudGo.transform, 140);
            hud._sizeBar = Bar("SizeBar", hudGo.transform, 60);
            Kit.Button("BackButton", hudGo.transform, hud.BackClicked, -860, 460);
            Kit.Button("AddButton", hudGo.transform, hud.AddClicked, 860, -460);
            hud._leftArrow = Kit.Button("LeftArrow", hudGo.transform, hud.LeftClicked, -800, 0, 80, 120);
            hud._rightArrow = Kit.Button("RightArrow", hudGo.transform, hud.RightClicked, 800, 0, 80, 120);

            // Delete panel: GarageDeleteHUD.Delete takes two arguments, so no button confirms from it; the
            // hold-to-delete button calls it.
            var deleteGo = Kit.Panel("DeletePanel", canvas.transform);
            deleteGo.AddComponent<CanvasGroup>();
            var deleteHud = deleteGo.AddComponent<GarageDeleteHUD>();
            deleteHud.main = hud;
            deleteGo.SetActive(false);
            hud._deleteHud = deleteHud;

            // Hold-to-delete: the HUD's delete button, which ReloadShips hides when one ship is left.
            var force = ForceUI(canvas.transform, camera);
            var holdButton = Kit.Button("DeleteButton", hudGo.transform, null, 860, 460, 120, 120);
            hud._deleteButton = holdButton;
            var forceDelete = holdButton.gameObject.AddComponent<GarageForceDelete>();
            forceDelete.m_garageHUD = hud;
            forceDelete.m_shakeTransform = shake.transform;
            forceDelete.m_forceController = force;
            forceDelete.m_forceDeleteButton = holdButton;
            forceDelete.m_shipContainer = ships.transform;
            forceDelete.m_shipList = snap;

            // The droid that walks in when the garage is empty
            var droid = HangarScene.DroidSet(null, new Vector3(0, -2, 0));
            droid.moveDuration = 3;
            var way = droid.waypointsContainer.GetComponentsInChildren<Waypoint>();
            var garageDroid = Kit.Go("GarageDroid").AddComponent<GarageDroid>();
            garageDroid.droid = droid;
            garageDroid.startWaypoint = way[0].connectedWaypoints[0];
            garageDroid.endWaypoint = way[1].connectedWaypoints[0];
            garageDroid.emptyHud = Kit.Panel("EmptyGarageHUD", canvas.transform);
            Kit.Text("EmptyGarageText", garageDroid.emptyHud.transform, "", 0, -300, 800, 80);
            garageDroid.backgroundClickCatcher = Kit.Panel("BackgroundClickCatcher", canvas.transform);
        }

        /// <summary>A force controller with its vignette and progress bar (the force canvas of the scene).</summary>
        public static ForceController ForceUI(Transform canvas, Camera camera)
        {
            var force = Kit.Go("ForceController").AddComponent<ForceController>();
            force.m_camera = camera;
            force.vignette = Kit.Panel("ForceVignette", canvas).AddComponent<RawImage>();
            force.vignette.raycastTarget = false;
            var bar = Kit.Ui("ForceProgressBar", canvas, 0, 0, 200, 200);
            force.progressBarTransform = bar.transform;
            force.progressBarImage = Kit.Ui("ForceProgressBarImage", bar.transform, 0, 0, 200, 200).AddComponent<RawImage>();
            force.progressBarImage.raycastTarget = false;
            force.progressBarTextureDefault = Kit.Texture("force_progress_default");
            force.progressBarTextureDestroy = Kit.Texture("force_progress_destroy");
            force.progressBarBackgroundImage = Kit.Image("ForceProgressBarBackground", bar.transform, 0, 0, 210, 210);
            force.progressBarBackgroundImage.raycastTarget = false;
            force.progressBarBackgroundDefault = Kit.Sprite("force_background_default");
            force.progressBarBackgroundDestroy = Kit.Sprite("force_background_destroy");
            force.shakeDistance3dTarget = camera.transform;
            force.destructionColor = Color.red;
            return force;
        }

        static PowerBar Bar(string name, Transform parent, float y)
        {
            var go = Kit.Ui(name, parent, -600, y, 400, 40);
            var bar = go.AddComponent<PowerBar>();
            bar.title = Kit.Text(name + "Title", go.transform, "", -300, 0, 200, 40);
            bar.segments = new Image[10];
            for (int i = 0; i < 10; i++) bar.segments[i] = Kit.Image("Segment" + i, go.transform, -180 + i * 40, 0, 36, 30);
            var readout = go.AddComponent<LitSegments>();
            readout.bar = bar;
            readout.text = Kit.Text(name + "Lit", go.transform, "", 260, 0, 100, 40);
            return bar;
        }
    }

    /// <summary>What a player reads off a bar of segments: how many are lit, as a text the output prints.</summary>
    public class LitSegments : MonoBehaviour
    {
        public PowerBar bar;
        public Text text;

        void LateUpdate()
        {
            int lit = System.Array.FindAll(bar.segments, s => s.color != bar.offColor).Length;
            text.text = lit + "/" + bar.segments.Length;
        }
    }
}
