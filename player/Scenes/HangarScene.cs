// The Wheel "Hangar" scene: cameras, the hangar 3D set (door, hatch, ship, droid and its waypoints), the main
// and ship UI with their buttons, the tutorial arrows, new-parts badge, force meter, droid menu, pilot selection
// and the galaxy map shell, wired the way Hangar.cs and the scripts it references read them.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class HangarScene
    {
        /// <summary>
        /// Builds every object before wiring it. The Hangar component is created early so its
        /// methods can be passed to buttons as click listeners. The forceMeter, swipe controller,
        /// tutorial and map are created before the components that point at them, and the final
        /// block fills Hangar's fields only once all their targets exist.
        /// </summary>
        public static void Build()
        {
            var camera = Kit.Camera("Main Camera", new Vector3(0, 2, -14.4f), Quaternion.identity);
            camera.fieldOfView = 26.4f;
            // A marker object with no component; its transform goes to DroidManager as
            // mainCameraStartPosition.
            var cameraStart = Kit.Go("MainCameraStartPosition", null, new Vector3(0, 4, -20));
            Kit.EventSystem();
            var sounds = Boot.Sounds(SoundEvent.GENERAL_AMBIENT);

            // 3D set
            var set = Kit.Go("Hangar3D");
            var doorGo = Kit.Go("HangarDoor", set.transform, new Vector3(8, 0, 0));
            var door = doorGo.AddComponent<HangarDoor>();
            door._upperDoor = Kit.Model("UpperDoor", doorGo.transform, new Vector3(0, 2, 0)).transform;
            door._lowerDoor = Kit.Model("LowerDoor", doorGo.transform, new Vector3(0, -2, 0)).transform;

            // The hatch gets this container as _ship, while Hangar gets both the container and the
            // ship object inside it, so the two scripts hold different transforms.
            var shipContainer = Kit.Go("ShipContainer", set.transform);
            var shipGo = Kit.Go("Ship", shipContainer.transform);
            shipGo.transform.localRotation = Quaternion.Euler(274f, 198f, 256f);
            var hangarShip = shipGo.AddComponent<HangarShip>();
            hangarShip.segment = Kit.Go("ShipModel", shipGo.transform).AddComponent<ModelSegment>();

            var hatchGo = Kit.Model("Hatch3D", set.transform, Vector3.zero);
            var hatch = hatchGo.AddComponent<HangarHatch>();
            hatch._ship = shipContainer;
            // The mask is a sibling of the hatch under the set, not its child, so moving the hatch
            // does not carry the mask.
            hatch._hatchMask = Kit.Model("HatchMask", set.transform, new Vector3(0, -1.2f, 0));
            var noise = Kit.Go("NoiseContainer", set.transform);

            // Waypoints are placed around (-4, -1, 2) under the set, so the droid's ring spans x
            // -7..-1 and z -1..5 at height -1.
            var droid = DroidSet(set.transform, new Vector3(-4, -1, 2));

            // UI
            var canvas = Kit.Canvas("HangarCanvas");
            var mainUI = Kit.Panel("MainUI", canvas.transform);
            var shipUI = Kit.Panel("ShipUI", canvas.transform);
            // Only the main UI shows at start; Hangar holds both panels to switch between them.
            shipUI.SetActive(false);
            // Created before the buttons below so that hangar.GarageClicked and the other handlers
            // exist as listeners when each button is made.
            var hangar = Kit.Go("Hangar").AddComponent<Hangar>();

            // The hatch is clicked on the 3D set; its hit area passes pointer events to HangarHatchClick.
            var hatchArea = Kit.Ui("Hatch", canvas.transform, 0, -300, 600, 200);
            // A fully transparent Image still counts as a raycast target, which gives the
            // PointerTrigger an area that receives pointer events without drawing anything.
            hatchArea.AddComponent<Image>().color = new Color(1, 1, 1, 0);
            var hatchClick = hatchArea.AddComponent<HangarHatchClick>();
            hatchClick.hangar = hangar;
            var trigger = hatchArea.AddComponent<PointerTrigger>();
            // Only pointer up, drag and end-drag are forwarded; the trigger's onDown and onClick
            // events stay unconnected here.
            trigger.onUp.AddListener(hatchClick.MouseUp);
            trigger.onDrag.AddListener(hatchClick.MouseDrag);
            trigger.onEndDrag.AddListener(hatchClick.MouseEndDrag);

            var garageButton = Kit.Button("GarageButton", mainUI.transform, hangar.GarageClicked, -700, -420);
            var missionBayButton = Kit.Button("MissionBayButton", mainUI.transform, hangar.MissionBayClicked, 700, -420);
            // No listener yet: the map's showMapMenu is added further down, once MapPart.Build has
            // returned the map.
            var mapButton = Kit.Button("MapButton", mainUI.transform, null, 700, 420);
            // The arrows are plain images with no button; the tutorial receives them as objects to
            // show or hide.
            var garageArrow = Kit.Image("GarageArrow", mainUI.transform, -700, -320, 60, 60).gameObject;
            var missionBayArrow = Kit.Image("MissionBayArrow", mainUI.transform, 700, -320, 60, 60).gameObject;
            var mapArrow = Kit.Image("MapArrow", mainUI.transform, 700, 320, 60, 60).gameObject;
            var tunnelShipArrow = Kit.Image("TunnelTestShipArrow", mainUI.transform, 0, 100, 60, 60).gameObject;

            var tunnelButton = Kit.Button("TunnelButton", shipUI.transform, hangar.TunnelClicked, -300, -420);
            var builderButton = Kit.Button("BuilderButton", shipUI.transform, hangar.BuilderClicked, 0, -420);
            var photoButton = Kit.Button("PhotoBoothButton", shipUI.transform, hangar.PhotoboothClicked, 300, -420);
            Kit.Button("ShipBackButton", shipUI.transform, hangar.ShipBackClicked, -860, 460);
            // The ship view's garage button calls the same handler as the main view's garage
            // button.
            Kit.Button("ShipGarageButton", shipUI.transform, hangar.GarageClicked, 600, -420);
            var tunnelArrow = Kit.Image("TunnelTestArrow", shipUI.transform, -300, -320, 60, 60).gameObject;

            var shipIcon = Kit.Image("ShipIcon", canvas.transform, 0, 0, 80, 80).gameObject;
            hangarShip.shipIcon = shipIcon;
            hangarShip.shipIconNumber = Kit.Text("ShipIconNumber", shipIcon.transform).gameObject;
            shipIcon.SetActive(false);

            // The new-parts dot by the hatch: shown with the main view, it counts PartsManager's new parts.
            var newPartsImage = Kit.Image("NewPartsBadge", canvas.transform, 250, -250, 40, 40);
            // The badge spans x 230..270, y -270..-230, inside the hatch hit area (x -300..300, y
            // -400..-200). It is created later, so it draws above that area, and turning its
            // raycast off lets presses on it still reach the hatch.
            newPartsImage.raycastTarget = false;
            var newParts = newPartsImage.gameObject;
            newParts.AddComponent<HangarNewPartsContainer>().text = Kit.Text("NewPartsCount", newParts.transform, "", 0, 0, 40, 40);

            // Its swipe controller and droid menu are filled in further down, once both exist.
            var forceMeter = ForceMeterUI(canvas.transform);

            // Swipe camera
            var swipe = camera.gameObject.AddComponent<CameraSwipeController>();

            // Tutorial
            var tutorial = Kit.Go("HangarTutorial").AddComponent<HangarTutorial>();
            tutorial.garageArrow = garageArrow;
            tutorial.missionBayArrow = missionBayArrow;
            tutorial.missionBayButton = missionBayButton.gameObject;
            tutorial.mapArrow = mapArrow;
            tutorial.mapButton = mapButton.gameObject;
            tutorial.tunneltestShipArrow = tunnelShipArrow;
            tutorial.tunneltestArrow = tunnelArrow;
            tutorial.garageButton = garageButton.gameObject;
            tutorial.hangarShip = hangarShip;
            tutorial.droid = droid;
            // Hatch clicks and camera swipes are the scripts the tutorial can turn off.
            tutorial.disabledDuringTutorial = new MonoBehaviour[] { hatchClick, swipe };

            // Droid menu and manager
            var droidCanvas = Kit.Canvas("DroidCanvas", 10);
            var menuGo = Kit.Go("DroidMenu");
            var menu = menuGo.AddComponent<DroidMenu>();
            menu.droid = droid;
            // The droid body is built with a box collider in DroidSet, which gives the menu a 3D
            // object to hit.
            menu.droidHitArea = droid.droidBody;
            menu.droidCanvas = droidCanvas;
            // The menu's clips show its panel on the intro and hide it once the reverse intro has played.
            var menuPanel = Kit.Panel("DroidMenuPanel", droidCanvas.transform);
            // The animator lives on the canvas object, not on the panel. The panel is switched off
            // by the states, and a switched-off object's Animator stops running, so putting it on
            // the panel would leave no way to bring the panel back.
            menu.droidMenuAnimator = Kit.Animator(droidCanvas.gameObject);
            menu.droidMenuAnimator.AddState("droidMenuIntroReverse", 0.5f);
            menu.droidMenuAnimator.AddState("droidMenuHidden", 1f, new ShowOnState { target = menuPanel, active = false });
            menu.droidMenuAnimator.AddState("droidMenuIntro", 0.5f, new ShowOnState { target = menuPanel, active = true });
            menu.droidMenuAnimator.AddTransition("droidMenuIntroReverse", "droidMenuHidden");
            menu.flicker = Flicker("DroidMenuBackground", menuPanel.transform);
            // Unlike the three buttons below it, which ask GameStateManager to load another scene,
            // settings is handled by the menu itself.
            Kit.Button("SettingsButton", menuPanel.transform, menu.showSettings, 0, 0, 300, 100);
            Kit.Button("MissionsLogButton", menuPanel.transform, () => GameStateManager.instance.loadSceneDelayed(Scene.MISSIONSLOG), 0, -150, 300, 100);
            Kit.Button("VideosButton", menuPanel.transform, () => GameStateManager.instance.loadSceneDelayed(Scene.VIDEOS), 0, -300, 300, 100);
            Kit.Button("GalleryButton", menuPanel.transform, () => GameStateManager.instance.loadSceneDelayed(Scene.GALLERY), 0, -450, 300, 100);
            var close = Kit.Button("DroidMenuCloseButton", menuPanel.transform, menu.closeDroidMenu, 800, 420);
            menu.closeButton = close.transform;
            // The panel starts hidden; entering droidMenuIntro turns it on again through
            // ShowOnState.
            menuPanel.SetActive(false);
            // DroidManager shares the menu's object and gets the same droid.
            var manager = menuGo.AddComponent<DroidManager>();
            manager.droid = droid;
            manager.hangarTutorial = tutorial;
            manager.cameraSwipeController = swipe;
            manager.mainCameraStartPosition = cameraStart.transform;
            manager.forceMeter = forceMeter;
            forceMeter.cameraSwipeController = swipe;
            forceMeter.droidMenu = menu;
            manager.disableScriptsDuringMenu = new MonoBehaviour[] { hatchClick, swipe };
            manager.disableGameObjectsDuringMenu = new[] { mainUI };
            // During assembly the force meter is hidden along with the main UI, whereas opening
            // the menu hides only the main UI.
            manager.disableGameObjectsDuringAssembly = new[] { mainUI, forceMeter.gameObject };

            // Pilot selection
            var selectGo = Kit.Panel("SelectPilot", canvas.transform);
            selectGo.AddComponent<CanvasGroup>();
            var select = selectGo.AddComponent<SelectPilot>();
            select.hangar = hangar;
            select.droidBackground = Flicker("SelectPilotBackground", selectGo.transform);
            // Connects a pilot pick to hangar.CharacterSelected through an event object assigned
            // here.
            select.OnCharacterSelected = new SelectPilot.CharacterSelectedEvent();
            select.OnCharacterSelected.AddListener(hangar.CharacterSelected);
            Kit.Button("SelectPilotBackButton", selectGo.transform, select.Hide, -860, 460);
            // The picker lays its items out from its top-left corner, as a horizontal scroll's content.
            var pickerArea = Kit.Ui("PilotScroll", selectGo.transform, 0, 0, 1800, 800);
            var pickerGo = Kit.Ui("CharacterPicker", pickerArea.transform, 0, 0, 1800, 800);
            var pickerRT = (RectTransform)pickerGo.transform;
            pickerRT.anchorMin = pickerRT.anchorMax = pickerRT.pivot = new Vector2(0, 1);
            pickerRT.anchoredPosition = Vector2.zero;
            var pilotScroll = pickerArea.AddComponent<ScrollRect>();
            pilotScroll.vertical = false;
            pilotScroll.content = pickerRT;
            pilotScroll.viewport = (RectTransform)pickerArea.transform;
            var picker = pickerGo.AddComponent<CharacterPicker>();
            // The template item comes from PilotItem, which builds it through Engine.Asset.
            picker._characterContainer = PilotItem(picker);
            selectGo.SetActive(false);

            // Galaxy map
            var map = MapPart.Build(canvas.transform, swipe, tutorial, droid);
            mapButton.onClick.AddListener(map.showMapMenu);
            map.onSelectedLocationEvent.AddListener(hangar.LocationClicked);
            map.onPreSelectedLocationEvent.AddListener(hangar.zoomInOnShip);
            // The map turns off only hatch clicks, while the droid menu turns off both hatch
            // clicks and the swipe controller.
            map.disableScriptsDuringMenu = new MonoBehaviour[] { hatchClick };
            map.disableGameObjectsDuringMenu = new[] { mainUI };

            hangar._door = door;
            hangar._hatch = hatch;
            hangar._ship = shipGo;
            hangar._shipContainer = shipContainer;
            hangar._noiseContainer = noise;
            hangar._mainUI = mainUI;
            hangar._shipUI = shipUI;
            hangar._map = map;
            hangar._shipUIButtons = new[] { tunnelButton.gameObject, builderButton.gameObject, photoButton.gameObject };
            hangar._hangarShip = hangarShip;
            hangar._selectPilot = select;
            hangar._droid = droid;
            hangar._swipeController = swipe;
            // Hangar's camera list holds just the main camera.
            hangar._cameras = new[] { camera };
            hangar.hangarTutorial = tutorial;
            hangar.newPartsObject = newParts;
        }

        /// <summary>
        /// The droid, its floor and a ring of four waypoints around `at` joined by straight splines. The root stays at
        /// the origin: Droid reads the splines' points both as world and as its container's local positions.
        /// </summary>
        public static Droid DroidSet(Transform parent, Vector3 at)
        {
            // With no position argument Kit.Go leaves the root at its parent's origin; `at` only
            // offsets the waypoints.
            var root = Kit.Go("Droid", parent);
            var droid = root.AddComponent<Droid>();
            var floor = Kit.Go("Floor", root.transform);
            // Turning the floor 90 degrees about X lays its local plane flat.
            floor.transform.rotation = Quaternion.Euler(90, 0, 0);
            droid.floor = floor.transform;
            var container = Kit.Go("DroidContainer", root.transform);
            droid.droidContainer = container.transform;
            // Only the body gets a box collider; the head, added next as its child, has none.
            var body = Kit.Model("DroidBody", container.transform, Vector3.zero, true);
            droid.droidBody = body.transform;
            droid.droidHead = Kit.Model("DroidHead", body.transform, new Vector3(0, 0.6f, 0)).transform;
            // Kit.Animator makes idle the first state. Happy lasts 2 seconds and then passes back
            // to idle.
            droid.droidAnimator = Kit.Animator(body, "idle");
            droid.droidAnimator.AddState("happy", 2f, new DroidHappyState());
            droid.droidAnimator.AddTransition("happy", "idle");
            // Built with no parent, so Kit.Canvas neither stretches it nor overrides its sorting.
            // It is then attached to the body without keeping its world position, and hidden.
            var holoCanvas = Kit.Canvas("Hologram", 5, null);
            holoCanvas.transform.SetParent(body.transform, false);
            droid.hologram = (RectTransform)holoCanvas.transform;
            holoCanvas.gameObject.SetActive(false);

            var ways = Kit.Go("Waypoints", root.transform);
            droid.waypointsContainer = ways.transform;
            // A 6 by 6 square in the x-z plane. With at = (0, -2, 0), as the garage passes,
            // Waypoint0 sits at (-3, -2, -3) and Waypoint2 at (3, -2, 3).
            var corners = new[] { new Vector3(-3, 0, -3), new Vector3(3, 0, -3), new Vector3(3, 0, 3), new Vector3(-3, 0, 3) };
            var points = new Waypoint[4];
            for (int i = 0; i < 4; i++)
            {
                var w = Kit.Model("Waypoint" + i, ways.transform, at + corners[i]);
                points[i] = w.AddComponent<Waypoint>();
            }
            // Each waypoint gets two targets, the next corner first and the previous one second.
            // For i = 0 these are points[1] and points[3]. The garage droid reads
            // connectedWaypoints[0] of Waypoint0 and Waypoint1, so that order is relied on.
            for (int i = 0; i < 4; i++)
            {
                var next = points[(i + 1) % 4];
                var prev = points[(i + 3) % 4];
                points[i].connectedWaypoints = new[] { Target(ways.transform, points[i], next), Target(ways.transform, points[i], prev) };
            }
            // Waypoint0 is the start.
            droid.startWaypoint = points[0];
            return droid;
        }

        public static WaypointTarget Target(Transform parent, Waypoint from, Waypoint to)
        {
            // Named after both waypoints, for example "Path Waypoint0-Waypoint1", under the same
            // container as the waypoints.
            var spline = Kit.Go("Path " + from.name + "-" + to.name, parent).AddComponent<BezierSpline>();
            // Local positions work here because the spline and both waypoints share the Waypoints
            // container as parent.
            Vector3 a = from.transform.localPosition, b = to.transform.localPosition;
            // Control points at one third and two thirds along the segment give a straight cubic
            // curve. From (-3, -2, -3) to (3, -2, -3) the points are x = -3, -1, 1 and 3.
            spline.points = new[] { a, Vector3.Lerp(a, b, 1f / 3), Vector3.Lerp(a, b, 2f / 3), b };
            // Each target follows one spline and ends at the destination waypoint.
            return new WaypointTarget { path = new[] { spline }, waypoint = to };
        }

        public static DroidBackground Flicker(string name, Transform parent)
        {
            // The full-size panel's CanvasGroup is what DroidBackground receives.
            var go = Kit.Panel(name, parent);
            var bg = go.AddComponent<DroidBackground>();
            bg.canvasGroup = go.AddComponent<CanvasGroup>();
            // The full-panel image takes no pointer events, so it never catches clicks meant for
            // the buttons or items in the same panel.
            go.AddComponent<Image>().raycastTarget = false;
            return bg;
        }

        /// <summary>A pilot cell's frame and portrait, shared by the hangar's picker and the missions log.</summary>
        internal static CharacterPickerItem PilotPicture(GameObject go, CharacterPicker picker)
        {
            var item = go.AddComponent<CharacterPickerItem>();
            // The frame is the cell's full 378 x 322 size. The portrait is smaller and does not
            // take raycasts, so presses on the cell land on the frame.
            item.itemFrame = Kit.Image("Frame", go.transform, 0, 0, 378, 322);
            item.itemPortrait = Kit.Image("Portrait", go.transform, 0, 0, 300, 260);
            item.itemPortrait.raycastTarget = false;
            item.emptyFrameSprite = Kit.Sprite("frame_empty");
            item.normalFrameSprite = Kit.Sprite("frame_normal");
            item.selectedFrameSprite = Kit.Sprite("frame_selected");
            item.characterPicker = picker;
            return item;
        }

        static CharacterPickerItem PilotItem(CharacterPicker picker)
        {
            return Engine.Asset(() =>
            {
                // The item is built under a canvas made for it here and detached from that canvas
                // below, so the template ends up as a root object.
                var go = Kit.Ui("PilotItem", Kit.Canvas("PilotItemTemplate").transform, 0, 0, 378, 322);
                var rt = (RectTransform)go.transform;
                // The item is anchored top-left, matching the picker, which lays out from its
                // top-left corner.
                rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
                var item = PilotPicture(go, picker);
                go.AddComponent<ButtonSound>();
                go.AddComponent<CharacterPickerItemDown>().characterPickerItem = item;
                // The item's button is its own object, which also carries the press handler and
                // button sound.
                item.pickerButton = go;
                go.transform.SetParent(null, false);
                return item;
            });
        }

        public static ForceMeter ForceMeterUI(Transform parent)
        {
            var go = Kit.Ui("ForceMeter", parent, -600, 460, 900, 80);
            var meter = go.AddComponent<ForceMeter>();
            meter.forceNumber = Kit.Text("ForceNumber", go.transform, "", 300, 0, 200, 60);
            meter.forceTitle = Kit.Text("ForceTitle", go.transform, "", -300, 0, 300, 60);
            // The four badge images share one centre at x -450 and grow from 60 to 80 pixels.
            // Later siblings draw on top, so the animation icon ends up uppermost.
            meter.badgeIcon = Kit.Image("BadgeIcon", go.transform, -450, 0, 60, 60);
            meter.badgeFrame = Kit.Image("BadgeFrame", go.transform, -450, 0, 70, 70);
            meter.badgeCircle = Kit.Image("BadgeCircle", go.transform, -450, 0, 80, 80);
            meter.animationIcon = Kit.Image("AnimationIcon", go.transform, -450, 0, 80, 80);
            meter.infoIcon = Kit.Image("InfoIcon", go.transform, 460, 0, 40, 40);
            // The button sits over the info icon at the same centre and is larger, so it takes the
            // clicks.
            Kit.Button("ForceInfoButton", go.transform, meter.showInfoScreen, 460, 0, 60, 60);
            // The bar runs the meter's full 900-pixel width, 10 pixels tall, just below its
            // centre.
            meter.forceBarTransform = (RectTransform)Kit.Image("ForceBar", go.transform, 0, -30, 900, 10).transform;
            // The clip is a one-second silent placeholder created by Kit.Audio.
            meter.levelupSound = Kit.Audio(go, "force_levelup");
            return meter;
        }
    }

    /// <summary>What a state's clip does to an object's active flag: sets it on entering the state.</summary>
    public class ShowOnState : StateMachineBehaviour
    {
        public GameObject target;
        public bool active;

        /// <summary>
        /// Acts only on entering the state; leaving it does not undo the change, so another state
        /// has to set the flag back.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { target.SetActive(active); }
    }
}
