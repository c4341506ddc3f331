// The galaxy map of the hangar: Map, its menu (PlanetMenu with the snap scroll list, arrows, zoom buttons, progress
// and feature icons) and the 3D planets in front of the main camera, wired the way Map.cs, PlanetMenu.cs, Planets.cs,
// PlanetItem.cs and PlanetScrollContent.cs read them. The map menu's animator plays intro and outro; the outro's
// exit (MapMenuClosed) ends the close, and its idle state hides the menu again. Planets: the Wheel (home), Jakku,
// Hoth, and Lothal, locked.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the hangar's galaxy map under a given canvas and returns its Map with every reference
    /// filled in here. Build makes the Map panel, an animated MapUI panel holding the PlanetMenu
    /// and its widgets, and a Planets holder parented under the swipe controller's transform, so
    /// the 3D planets move with that camera. The Map, the menu and the scroll content all point at
    /// that one Planets instance. Each planet entry comes from Planet, which hands Engine.Asset a
    /// factory that assembles the item, its model and its world-space label. Build leaves MapUI and
    /// the overlay inactive, and MapMenuHidden switches MapUI off again whenever its animator
    /// enters the idle state.
    /// </summary>
    public static class MapPart
    {
        /// <summary>
        /// Takes the canvas to hang the map on, the swipe controller whose transform carries the
        /// planets, and the tutorial and droid that the Map and menu keep. It returns the Map so
        /// the caller can wire it further.
        /// </summary>
        public static Map Build(Transform canvas, CameraSwipeController swipe, HangarTutorial tutorial, Droid droid)
        {
            var go = Kit.Panel("Map", canvas);
            var map = go.AddComponent<Map>();
            map.cameraController = swipe;
            map.hangarTutorial = tutorial;
            // New event instances give the Map non-null events, so listeners can be added to them
            // before any location is chosen.
            map.onSelectedLocationEvent = new Map.selectedLocationEvent();
            map.onPreSelectedLocationEvent = new Map.preSelectedLocationEvent();
            var mapUI = Kit.Panel("MapUI", go.transform);
            var animator = Kit.Animator(mapUI);
            // Only the idle state carries MapMenuHidden, and the transition from outro to idle is
            // the only one added here. A finished outro therefore ends with MapUI switched off,
            // while the intro gets no outgoing transition.
            animator.AddState("mapMenuIdle", 1f, new MapMenuHidden());
            animator.AddState("mapMenuIntro");
            animator.AddState("mapMenuOutro", 0.5f, new MapMenuClosed());
            animator.AddTransition("mapMenuOutro", "mapMenuIdle");
            map.mapUI = mapUI;
            map.mapOverlayUI = Kit.Panel("MapOverlayUI", go.transform);
            // The flicker background is a child of MapUI, so it shows and hides with the menu.
            map.flicker = HangarScene.Flicker("MapBackground", mapUI.transform);

            var menuGo = Kit.Panel("PlanetMenu", mapUI.transform);
            var menu = menuGo.AddComponent<PlanetMenu>();
            menu._map = map;
            menu._droid = droid;
            // The menu drives the same animator whose idle state hides MapUI.
            menu._mapMenuAnimator = animator;

            // 3D planets, 10 units in front of the camera (the swipe controller sits on it).
            var planets = Kit.Go("Planets", Kit.Go("MapPlanets", swipe.transform, new Vector3(0, 0, 10)).transform).AddComponent<Planets>();
            // The Map keeps the Planets transform rather than the component.
            map.planets = planets.transform;
            // Tuning for the Planets component. Normal and zoomed views get separate spacing (1.5
            // vs 3) and scale bounds (0.4 to 1 vs 0.4 to 2), and the chained assignment gives both
            // views the same 0.4 minimum.
            planets.distanceToNotCountAsClick = 20;
            planets.secondsDownToNotCountAsClick = 0.5f;
            planets.zoomInSeconds = 0.5f;
            planets.distanceBetweenPlanets = 1.5f;
            planets.distanceBetweenPlanetsZoomed = 3;
            planets.scaleVelocity = 8;
            planets.minScale = planets.minScaleZoom = 0.4f;
            planets.maxScale = 1;
            planets.maxScaleZoom = 2;
            planets.planetOffsetMultiplier = 0.5f;
            // The array order is the Wheel, Jakku, Hoth, Lothal. Only Lothal is passed locked =
            // true, and it is the only one given no features.
            planets.planetPrefabs = new[] {
                Planet("Wheel", Location.Wheel, Scene.HANGAR, false, PlanetFeature.Pilots, PlanetFeature.Parts),
                Planet("Jakku", Location.Jakku, Scene.MISSIONSOVERVIEW, false, PlanetFeature.Missions, PlanetFeature.Replicas),
                Planet("Hoth", Location.Hoth, Scene.MISSIONSOVERVIEW, false, PlanetFeature.Missions, PlanetFeature.Parts),
                Planet("Lothal", Location.Lothal, Scene.MISSIONSOVERVIEW, true) };
            menu._planetContainer = planets;

            // The snap list: one invisible slot a planet, on a canvas of 200 units across the screen.
            var scrollGo = Kit.Ui("PlanetScroll", menuGo.transform, 0, 0, 35, 112);
            // Scales the 200-unit-wide layout to screen pixels. On a 1920-pixel-wide screen the
            // factor is 9.6, so a 35-unit width covers 336 pixels.
            scrollGo.transform.localScale = new Vector3(Screen.width / 200f, Screen.width / 200f, 1);
            var scroll = scrollGo.AddComponent<ScrollRect>();
            // Horizontal only, and Unrestricted lets the content move past its ends. The
            // SnapScrollList added below is set up to settle it on a slot.
            scroll.vertical = false;
            scroll.movementType = ScrollRect.MovementType.Unrestricted;
            var contentGo = Kit.Ui("PlanetScrollContent", scrollGo.transform, 0, 0, 35, 112);
            // A fully transparent Image still acts as a raycast target, so drags anywhere over the
            // content reach the ScrollRect without drawing anything.
            contentGo.AddComponent<Image>().color = new Color(1, 1, 1, 0);
            scroll.content = (RectTransform)contentGo.transform;
            var content = contentGo.AddComponent<PlanetScrollContent>();
            content.planetMenu = menu;
            content.planetsObject = planets;
            // The slot is created on its own PlanetSlotTemplate canvas so Kit.Ui can make it as a
            // UI object. SetParent(null, false) then detaches it while keeping its local layout.
            content.planetContainerPrefab = Engine.Asset(() => { var s = Kit.Ui("PlanetSlot", Kit.Canvas("PlanetSlotTemplate").transform); s.AddComponent<Image>(); s.transform.SetParent(null, false); return s; });
            var snap = scrollGo.AddComponent<SnapScrollList>();
            snap.m_scrollRect = scroll;
            // Matches the ScrollRect's horizontal-only setting.
            snap.Vertical.Value = false;
            snap.SnapDuration.Value = 1f;
            menu._scrollRect = scroll;
            menu._snapScrollList = snap;

            menu._planetText = Kit.Text("PlanetText", menuGo.transform, "", 0, 300, 600, 80);
            menu._leftArrow = Kit.Button("LeftArrow", menuGo.transform, menu.LeftClicked, -800, 0, 100, 100);
            menu._rightArrow = Kit.Button("RightArrow", menuGo.transform, menu.RightClicked, 800, 0, 100, 100);
            var zoomUI = Kit.Ui("ZoomUI", menuGo.transform, 800, -420, 120, 120);
            menu._zoomUI = zoomUI.transform;
            // Both zoom buttons sit at the same spot inside ZoomUI, and both are handed to the
            // menu.
            menu._zoomInButton = Kit.Button("ZoomInButton", zoomUI.transform, menu.ZoomIn, 0, 0, 120, 120);
            menu._zoomOutButton = Kit.Button("ZoomOutButton", zoomUI.transform, menu.ZoomOut, 0, 0, 120, 120);
            // Closing goes through map.hideMenu(true) rather than through the animator directly.
            Kit.Button("MapCloseButton", menuGo.transform, () => map.hideMenu(true), -860, 460, 100, 100);

            var progressGo = Kit.Ui("PlanetProgress", menuGo.transform, 0, -300, 500, 20);
            var progress = progressGo.AddComponent<PlanetProgress>();
            progress.secondsFadingIn = progress.secondsFadingOut = 0.3f;
            progress._fill = (RectTransform)Kit.Image("ProgressFill", progressGo.transform, 0, 0, 500, 20).transform;
            progress.completedLabel = Kit.Text("ChallengesCompleted", progressGo.transform, "", 0, 40, 500, 40);
            menu._planetProgress = progress;

            var featuresGo = Kit.Ui("PlanetFeatures", menuGo.transform, 0, -380, 400, 100);
            var features = featuresGo.AddComponent<PlanetFeatures>();
            // One container per PlanetFeature value, 0 to 3. Icons are spaced 100 apart from x =
            // -150 to 150, named after the enum value, and all start inactive.
            features._planetFeatures = new PlanetFeatures.PlanetFeatureContainer[4];
            for (int i = 0; i < 4; i++)
            {
                var icon = Kit.Image("Feature" + (PlanetFeature)i, featuresGo.transform, -150 + 100 * i, -56.5f, 80, 80).gameObject;
                icon.SetActive(false);
                features._planetFeatures[i] = new PlanetFeatures.PlanetFeatureContainer { _planetFeature = (PlanetFeature)i, _planetFeatureObject = icon };
            }
            menu._planetFeatures = features;

            // With both panels inactive, the map is hidden when Build returns.
            mapUI.SetActive(false);
            map.mapOverlayUI.SetActive(false);
            return map;
        }

        /// <summary>A planet prefab: the item, its offset and model (with collider), and its label canvas.</summary>
        static Transform Planet(string name, Location location, Scene scene, bool locked, params PlanetFeature[] features)
        {
            // Engine.Asset receives the factory. The factory returns the planet's root transform,
            // the object that holds the PlanetItem.
            return Engine.Asset(() =>
            {
                var go = Kit.Go(name);
                var item = go.AddComponent<PlanetItem>();
                item.planetSceneType = new LocationScene(location, scene);
                item.planetFeatures = features;
                item.isLocked = locked;
                // Only Hoth is marked new.
                item.isNew = location == Location.Hoth;
                // The model and the label canvas are both children of Offset, so anything that
                // moves Offset moves them together.
                var offset = Kit.Go("Offset", go.transform);
                item.offset = offset.transform;
                item.planetObject = Kit.Model("PlanetObject", offset.transform, Vector3.zero, true);
                // Each planet's material is looked up by the planet's name.
                item.planetObject.GetComponent<MeshRenderer>().sharedMaterial = Kit.Material(name);

                var label = Kit.Canvas("PlanetLabel", 1, offset.transform);
                // The world-space canvas is scaled by 0.005, so the 300-unit status box spans 1.5
                // world units.
                label.renderMode = RenderMode.WorldSpace;
                label.transform.localScale = Vector3.one * 0.005f;
                var status = Kit.Ui("PlanetStatus", label.transform, 0, -120, 300, 60);
                status.AddComponent<CanvasGroup>();
                // The status box starts hidden.
                status.SetActive(false);
                item.planetStatusObject = status;
                var title = Kit.Ui("Title", status.transform, 0, 0, 300, 60);
                title.AddComponent<CanvasGroup>();
                item.statusBg = Kit.Image("StatusBg", title.transform, 0, 0, 300, 60);
                item.statusText = Kit.Text("StatusText", title.transform, "", 0, 0, 260, 60);
                // PlanetUI sits on the background and is given the status text and the title's
                // rect.
                var ui = item.statusBg.gameObject.AddComponent<PlanetUI>();
                ui.infoText = item.statusText;
                ui.parent = (RectTransform)title.transform;
                item.tutorialPlanetObject = Kit.Image("TutorialMarker", label.transform, 0, 150, 80, 80).gameObject;
                // The tutorial marker, lock and marked images all start inactive, the lock even
                // for a locked planet.
                item.tutorialPlanetObject.SetActive(false);
                item.tutorialArrowOffsetInZoom = new Vector3(0, 20, 0);
                item.tutorialArrowOffsetInZoomFocused = new Vector3(0, -40, 0);
                item.lockObject = Kit.Image("Lock", label.transform, 0, 0, 120, 120).gameObject;
                item.lockObject.SetActive(false);
                item.markedPlanetObject = Kit.Image("Marked", label.transform, 0, 0, 200, 200).gameObject;
                item.markedPlanetObject.SetActive(false);
                return go.transform;
            });
        }
    }

    /// <summary>The map menu's idle clip: the menu is hidden once the outro has ended.</summary>
    public class MapMenuHidden : StateMachineBehaviour
    {
        /// <summary>
        /// animator.gameObject is the object the Animator sits on. For the map that is MapUI, so
        /// entering mapMenuIdle switches the whole menu and its children off.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.gameObject.SetActive(false);
        }
    }
}
