// The builder scene (Builder and the Hoth_/Jakku_/Lothal_ forms): the ship root "Core" (ModelSegment) on the turning
// "Ship", cameras, touch, connector selection, force, physics, the core picker (carousel, list, accept), the blueprint
// picker, back / paint / build buttons, stats, the painting picker (schemes, wheel, colours, hold-to-delete) — wired
// the way CoreSelectionTransition, CreativeBuilderController, BlueprintPicker, ForceController and the painting scripts
// read them. MissionsScenes.BuilderPart finds the pieces it needs by these names.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Build creates every object of the scene and links them by field assignment. Objects that
    /// point at each other get those links only after both exist, so the order of the sections
    /// matters.
    /// </summary>
    public static class BuilderScene
    {
        public static void Build()
        {
            // The main camera sits 7 units back on z with no rotation. The two extra cameras are
            // its children at local zero, so they follow it.
            var camera = Kit.Camera("Main Camera", new Vector3(0, 0, -7), Quaternion.identity);
            camera.fieldOfView = 60;
            var background = Kit.Camera("BackgroundCamera", Vector3.zero, Quaternion.identity, false, camera.transform);
            var coreCamera = Kit.Camera("TransparentCoreCamera", Vector3.zero, Quaternion.identity, false, camera.transform);
            Kit.EventSystem();
            // Only the builder picker's ambient event is passed in, so it alone is set up as
            // ambient.
            Boot.Sounds(SoundEvent.BUILDER_PICKER_AMBIENT);

            // The ship: "Ship" turns under the finger; its child "Core" is the root segment.
            var shipTarget = Kit.Go("ShipTarget");
            // ShipTarget holds a tilt of 10° about x, and Ship starts with the same rotation. The
            // transition later gets both transforms.
            shipTarget.transform.rotation = Quaternion.Euler(10, 0, 0);
            var shipGo = Kit.Go("Ship");
            shipGo.transform.rotation = shipTarget.transform.rotation;
            var rotation = shipGo.AddComponent<TouchGlobeRotation>();
            rotation.m_camera = camera;
            // The root segment gets ModelSegment.ROOT_NAME and is a child of Ship, so it turns
            // with it. Physics, the pickers, painting and the transition all get this same root.
            var root = Kit.Go(ModelSegment.ROOT_NAME, shipGo.transform).AddComponent<ModelSegment>();
            var fit = camera.gameObject.AddComponent<RedistanceToFitViewport>();
            fit.m_camera = camera;
            fit.target = shipGo.transform;
            fit.margin = 2f;
            // The shadow caster is a child of the ship placed 2 units below it, so it moves and
            // turns with the ship.
            var shadow = Kit.Go("ShadowCaster", shipGo.transform, new Vector3(0, -2, 0));
            var physics = Kit.Go("ModelPhysics").AddComponent<ModelPhysics>();
            physics.rootSegment = root;

            // Core carousel: a slot per core, its first child where the ship sits while that core is current.
            var cores = PartsManager.Instance.allPartsOfType(ModelSegmentType.Core).Select(x => x.fileName).ToArray();
            var carousel = Kit.Go("CoreCarousel", null, new Vector3(0, -3, 0));
            var slots = cores.Select((c, i) =>
            {
                var slot = Kit.Go("CoreSlot " + c, carousel.transform, new Vector3(i * 3, 0, 0));
                Kit.Model("CoreSlotModel " + c, slot.transform);
                return slot.transform;
            }).ToArray();

            var canvas = Kit.Canvas("BuilderCanvas");
            // The force panel comes from GarageScene.ForceUI and is renamed here. It is then
            // linked to the touch rotation and physics built above.
            var force = GarageScene.ForceUI(Kit.Panel("ForceUI", canvas.transform).transform, camera);
            force.name = "BuilderForceController";
            force.touchRotation = rotation;
            force.physics = physics;

            // Core picker
            var picker = Kit.Canvas("PickerCanvas", 5);
            var coreList = List("CoreList", picker.transform, 0, -300, 1600, 200, false);
            coreList.ClickSelection.Value = true;
            // Each core gets one list button with no click handler, in the same order as the
            // slots.
            foreach (var c in cores) Kit.Button("CoreItem " + c, coreList.m_itemContainer, null, 0, 0, 200, 180);
            var uiCores = picker.gameObject.AddComponent<UICoreList>();
            uiCores.m_list = coreList;
            uiCores.cores = slots;
            uiCores.prefabs = cores;
            var transition = Kit.Go("CoreSelectionTransition").AddComponent<CoreSelectionTransition>();
            // The picker's back button is not wired here. BuilderBackButton receives it together
            // with the builder's back and done buttons.
            Kit.Button("AcceptCoreButton", picker.transform, transition.Accept, 0, -460);
            var pickerBack = Kit.Button("PickerBackButton", picker.transform, null, -860, 460);

            // Builder UI
            var ui = Kit.Panel("CreativeBuilderUI", canvas.transform);
            var back = Kit.Button("BackButton", ui.transform, null, -860, 460);
            var done = Kit.Button("DoneButton", ui.transform, null, 860, -460);
            // The paint and build buttons share one position. The painting controller gets both,
            // and both are wired below to the same toggle.
            var paint = Kit.Button("PaintButton", ui.transform, null, -860, -460).gameObject;
            var build = Kit.Button("BuildButton", ui.transform, null, -860, -460).gameObject;
            var statsGo = Kit.Ui("StatsPanel", ui.transform, -700, 200, 400, 300);
            var stats = statsGo.AddComponent<ModelStatsController>();
            // The four bars are stacked 60 units apart, from y = 90 down to y = -90.
            stats.firePowerBar = Bar("FirePowerBar", statsGo.transform, 90);
            stats.maneuverBar = Bar("ManeuverBar", statsGo.transform, 30);
            stats.speedBar = Bar("SpeedBar", statsGo.transform, -30);
            stats.sizeBar = Bar("SizeBar", statsGo.transform, -90);
            var backButton = ui.AddComponent<BuilderBackButton>();
            backButton.coreSelection = transition;
            backButton.m_buttons = new[] { back, done, pickerBack };

            // Blueprint picker: a vertical list at the right; an item template the picker copies (each item finds the
            // picker above it, as a prefab holds no scene reference).
            var bpList = List("BlueprintList", canvas.transform, 780, 0, 320, 1000, true);
            var blueprints = bpList.gameObject.AddComponent<BlueprintPicker>();
            blueprints.m_rootSegment = root;
            blueprints.m_list = bpList;
            blueprints.m_camera = camera;
            // The item is built by a factory passed to Engine.Asset and has no parent here. Its
            // image, name and two badges sit in fixed positions on the 280×200 button.
            blueprints.m_itemPrefab = Engine.Asset(() =>
            {
                var item = Kit.Button("BlueprintItem", null, null, 0, 0, 280, 200).gameObject;
                var bi = item.AddComponent<BlueprintItem>();
                bi.m_image = Kit.Image("BlueprintImage", item.transform, 0, 0, 200, 160);
                bi.m_text = Kit.Text("BlueprintName", item.transform, "", 0, -80, 280, 40);
                bi.m_newIndicator = Kit.Image("NewBadge", item.transform, 110, 70, 40, 40);
                bi.m_lockedIndicator = Kit.Image("LockedBadge", item.transform, -110, 70, 40, 40);
                return item;
            });
            // ConnectorSelection and BlueprintPicker point at each other, and the force controller
            // points at the selection. These back links are set only once all three exist.
            var selection = Kit.Go("ConnectorSelection").AddComponent<ConnectorSelection>();
            selection.modelRoot = root;
            selection.touchHandler = rotation;
            selection.force = force;
            selection.blueprintPicker = blueprints;
            selection.m_camera = camera;
            blueprints.m_selection = selection;
            force.connectorSelection = selection;
            force.coreSelectionTransition = transition;

            // Painting: the picker object is shown only while painting (its background tap steps back).
            var paintCanvas = Kit.Canvas("PaintCanvas", 3);
            var colorPicker = Kit.Panel("ColorPicker", paintCanvas.transform).AddComponent<PaintingColorPicker>();
            var backgroundPress = Kit.Button("PaintBackground", colorPicker.transform, null, 0, 0, 1920, 1080);
            // Moving the full-screen 1920×1080 button to the first sibling draws it behind the
            // rest of the picker. It therefore receives only taps that hit nothing else.
            backgroundPress.transform.SetAsFirstSibling();
            colorPicker.m_forceController = force;
            colorPicker.m_schemeList = List("SchemeList", colorPicker.transform, 0, -380, 1400, 260, false);
            // The scheme item and colour item are built inside their lists' containers and then
            // handed to the picker as item prefabs.
            var scheme = Kit.Button("SchemeItem", colorPicker.m_schemeList.m_itemContainer, null, 0, 0, 240, 240).gameObject.AddComponent<PaintingSchemeItem>();
            scheme.m_button = scheme.GetComponent<Button>();
            scheme.m_background = scheme.GetComponent<Image>();
            scheme.m_wheelObject = Kit.Ui("MiniWheel", scheme.transform, 0, 0, 200, 200);
            Quadrants(scheme.m_wheelObject.transform, 100, false);
            var wheelGo = Kit.Ui("ColorWheel", colorPicker.transform, 0, 100, 600, 600);
            // The wheel's image is fully transparent but gives its Button something to hit, while
            // the quadrants and overlays below do not take raycasts.
            wheelGo.AddComponent<Image>().color = new Color(1, 1, 1, 0);
            var wheel = wheelGo.AddComponent<SnapWheel>();
            wheel.m_target = (RectTransform)wheelGo.transform;
            wheel.m_touchSource = wheelGo.AddComponent<Button>();
            colorPicker.m_wheel = wheel;
            // The large wheel uses a 300-unit radius, and each of its quadrants carries a slug
            // image; the mini wheel in each scheme item uses 100 and has no slugs.
            colorPicker.m_sectors = Quadrants(wheelGo.transform, 300, true);
            colorPicker.m_colorList = List("ColorList", colorPicker.transform, 0, 420, 1600, 160, false);
            var colorItem = Kit.Button("ColorItem", colorPicker.m_colorList.m_itemContainer, null, 0, 0, 100, 140).gameObject.AddComponent<PaintingColorPickerItem>();
            colorItem.m_colorPicker = colorPicker;
            colorItem.m_button = colorItem.GetComponent<Button>();
            colorItem.m_colorImage = colorItem.GetComponent<Image>();
            colorItem.m_background = (RectTransform)Kit.Ui("ColorBackground", colorItem.transform, 0, 0, 100, 140).transform;
            colorItem.m_activeGlowImage = Kit.Image("ColorGlow", colorItem.transform, 0, 0, 110, 150);
            colorPicker.m_colorListItemPrefab = colorItem;
            colorPicker.m_schemeListItemPrefab = scheme;
            colorPicker.m_schemeHighlight = Kit.Ui("SchemeHighlight", colorPicker.transform, 0, -380, 260, 260).AddComponent<RawImage>();
            colorPicker.m_pickerWheelBackground = Kit.Ui("WheelBackground", wheelGo.transform, 0, 0, 640, 640).AddComponent<RawImage>();
            colorPicker.m_pickerWheelGradient = Kit.Ui("WheelGradient", wheelGo.transform, 0, 0, 640, 640).AddComponent<RawImage>();
            colorPicker.m_forceDeleteButton = Kit.Button("DeleteSchemeButton", colorPicker.transform, null, 860, -380, 120, 120);
            Kit.Button("AcceptSchemeButton", colorPicker.transform, colorPicker.AcceptScheme, 860, -200);
            // Raycasts are turned off on the highlight and wheel overlays so that taps reach the
            // wheel's button underneath.
            foreach (var g in new Graphic[] { colorPicker.m_schemeHighlight, colorPicker.m_pickerWheelBackground, colorPicker.m_pickerWheelGradient }) g.raycastTarget = false;
            var painting = paintCanvas.gameObject.AddComponent<PaintingModeController>();
            painting.m_modelRoot = root;
            painting.m_backgroundPressButton = backgroundPress;
            painting.m_colorPicker = colorPicker;
            painting.m_blueprintPicker = blueprints;
            painting.m_paintButton = paint;
            painting.m_buildingButton = build;
            paint.GetComponent<Button>().onClick.AddListener(painting.TogglePaintingMode);
            build.GetComponent<Button>().onClick.AddListener(painting.TogglePaintingMode);
            force.paintingController = painting;

            // Controllers
            var tutorial = Kit.Go("BuilderTutorial").AddComponent<BuilderTutorial>();
            tutorial.modelRoot = root;
            // The root and the transition point at each other. The transition then gets every
            // piece it moves or hides while a core is being picked.
            root.coreSelectionTransition = transition;
            transition.builderTutorial = tutorial;
            transition.modelRoot = root;
            transition.rotation = rotation;
            transition.force = force;
            transition.physics = physics;
            transition.pickerCanvas = picker;
            transition.shipTransform = shipGo.transform;
            transition.shipTransformTarget = shipTarget.transform;
            transition.shadowCaster = shadow.transform;
            transition.coreList = uiCores;
            transition.m_backgroundCamera = background;
            transition.m_transparentCoreCamera = coreCamera;
            // While picking, the builder UI is inactive and the picker canvas active; only the
            // core list is tweened off screen.
            transition.inactiveWhilePicking = new[] { ui };
            transition.activeWhilePicking = new[] { picker.gameObject };
            transition.offscreenTween = new[] { Tweener((RectTransform)coreList.transform) };
            var anchor = camera.gameObject.AddComponent<ViewportRelativePositioning>();
            anchor.m_camera = camera;
            anchor.anchorDistance = 0;
            transition.viewportRelativePositioning = anchor;

            var creative = Kit.Go("CreativeBuilderController").AddComponent<CreativeBuilderController>();
            creative.creativeBuilderUI = ui;
            creative.colorController = painting;
            creative.blueprintPicker = blueprints;
            creative.ship = root;
            creative.tutorialController = tutorial;
            creative.backTweener = Tweener((RectTransform)back.transform);
            creative.acceptTweener = Tweener((RectTransform)done.transform);
            creative.statsTweener = Tweener((RectTransform)statsGo.transform);
            creative.statsController = stats;

            // Pinch zoom is on the camera and uses the same touch handler and viewport fit built
            // above.
            var pinch = camera.gameObject.AddComponent<BuilderPinchZoom>();
            pinch.touchHandler = rotation;
            pinch.canvas = canvas;
            pinch.viewportFit = fit;
            pinch.coreSelection = transition;
        }

        /// <summary>A snapping scroll list (horizontal or vertical) with its item container.</summary>
        static SnapScrollList List(string name, Transform parent, float x, float y, float w, float h, bool vertical)
        {
            // A transparent image gives the list area a surface to catch drags. The content is
            // anchored at top-centre when vertical and left-middle when horizontal, the same
            // anchors StackLayout puts on each item.
            var go = Kit.Ui(name, parent, x, y, w, h);
            go.AddComponent<Image>().color = new Color(0, 0, 0, 0);
            var scroll = go.AddComponent<ScrollRect>();
            scroll.vertical = vertical;
            scroll.horizontal = !vertical;
            var content = (RectTransform)Kit.Ui(name + "Items", go.transform, 0, 0, w, h).transform;
            content.anchorMin = content.anchorMax = content.pivot = vertical ? new Vector2(0.5f, 1) : new Vector2(0, 0.5f);
            content.gameObject.AddComponent<StackLayout>().vertical = vertical;
            scroll.content = content;
            scroll.viewport = (RectTransform)go.transform;
            var list = go.AddComponent<SnapScrollList>();
            list.m_scrollRect = scroll;
            list.m_itemContainer = content;
            list.Vertical.Value = vertical;
            return list;
        }

        // Four quadrants (RawImage "Quadrant N", each with its "Slug N" image) around the centre.
        static RawImage[] Quadrants(Transform wheel, float r, bool slugs)
        {
            return Enumerable.Range(0, 4).Select(i =>
            {
                // The quadrants are centred at ±r/2. Index 0 is top-left, 1 bottom-left, 2
                // bottom-right and 3 top-right; with r = 300, quadrant 0 is a 300-square at (-150,
                // 150).
                var q = Kit.Ui("Quadrant " + i, wheel, (i == 0 || i == 1 ? -r : r) / 2, (i == 0 || i == 3 ? r : -r) / 2, r, r).AddComponent<RawImage>();
                q.raycastTarget = false;
                if (slugs) Kit.Image("Slug " + i, q.transform, 0, 0, 40, 40).raycastTarget = false;
                return q;
            }).ToArray();
        }

        /// <summary>
        /// The tweener goes on the target's own game object and drives that transform.
        /// </summary>
        static LowPassRectTweener Tweener(RectTransform target)
        {
            var t = target.gameObject.AddComponent<LowPassRectTweener>();
            t.target = target;
            return t;
        }

        static PowerBar Bar(string name, Transform parent, float y)
        {
            var go = Kit.Ui(name, parent, 0, y, 400, 40);
            var bar = go.AddComponent<PowerBar>();
            bar.title = Kit.Text(name + "Title", go.transform, "", -250, 0, 150, 40);
            // The ten segments are 26 wide and 30 apart, from x = -120 to x = 150; the title sits
            // to their left at x = -250.
            bar.segments = Enumerable.Range(0, 10).Select(i => Kit.Image(name + "Segment" + i, go.transform, -120 + i * 30, 0, 26, 30)).ToArray();
            return bar;
        }
    }

    /// <summary>
    /// Stands in for the scene's layout group on a list's content: each frame the active children are put in a row
    /// (or column) by their own size, with half a viewport of padding at both ends so the first and last can be centred,
    /// and the content is sized to hold them.
    /// </summary>
    public class StackLayout : MonoBehaviour
    {
        public bool vertical;

        void LateUpdate()
        {
            var content = (RectTransform)transform;
            var view = content.parent as RectTransform;
            int axis = vertical ? 1 : 0;
            // An axis of 0 reads widths and 1 reads heights through the vector indexers. Without a
            // RectTransform parent the view size is 0, so the padding falls to 0.
            float viewSize = view != null ? view.rect.size[axis] : 0, pos = 0, first = -1;
            foreach (Transform child in content)
            {
                var rt = child as RectTransform;
                // Children that are not RectTransforms and inactive ones are skipped and take no
                // space.
                if (rt == null || !child.gameObject.activeSelf) continue;
                float size = rt.rect.size[axis];
                // The first active item sets the leading padding to half of (view minus its own
                // size), never below 0. For example, a 1600 view with a 200 item gives 700.
                if (first < 0) pos = first = Mathf.Max(0, (viewSize - size) / 2);
                rt.anchorMin = rt.anchorMax = vertical ? new Vector2(0.5f, 1) : new Vector2(0, 0.5f);
                // Each item is placed at its centre along the axis; in a vertical list, y grows
                // negative downward from the top anchor.
                rt.anchoredPosition = vertical ? new Vector2(0, -(pos + size / 2)) : new Vector2(pos + size / 2, 0);
                pos += size;
            }
            var sd = content.sizeDelta;
            // The content size is the end of the last item plus the leading padding again. Three
            // 200 items in a 1600 view give 700 + 600 + 700 = 2000. With no active child, first
            // stays -1, Max makes it 0, and the size is 0.
            sd[axis] = pos + Mathf.Max(0, first);
            content.sizeDelta = sd;
        }
    }
}
