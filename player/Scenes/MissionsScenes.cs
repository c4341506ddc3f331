// The mission scenes: (Loc_)MissionsOverview, (Loc_)MissionsBriefing, (Loc_)MissionsCompleted, MissionsLog, and the
// mission-mode part of the builder scene, wired the way the mission scripts read them. The location of a scene is
// GameStateManager's current location, so one builder serves the Wheel and the Hoth_/Jakku_/Lothal_ forms.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the mission scenes in code and wires every field their controllers read. Overview,
    /// Briefing, Completed and Log each start from Camera(), which adds a camera and an
    /// EventSystem, then create canvases and controllers and start ambient sounds through
    /// Boot.Sounds. BuilderPart works on an existing builder scene instead: it finds the objects
    /// already there by type or name and puts the mission objects under one new controller. Ship,
    /// Part3, PilotCell and Ring build the shared pieces. CellName renames grid cells on Start by
    /// portrait sprite or sibling index.
    /// </summary>
    public static class MissionsScenes
    {

        /// <summary>
        /// Places the camera at (0, 1, -10) with no rotation, so it looks down +z at the origin.
        /// Overview keeps the returned camera for its swipe controller; the other builders ignore
        /// it.
        /// </summary>
        static Camera Camera()
        {
            var camera = Kit.Camera("Main Camera", new Vector3(0, 1, -10), Quaternion.identity);
            Kit.EventSystem();
            return camera;
        }

        /// <summary>
        /// A ship holder: the ModelSegment a ShipContainer loads specifications into. spawnShip scales the ship by its
        /// argument (30, 12) for models a few hundredths of a unit long; the holder scales the unit-sized placeholders back.
        /// </summary>
        static ShipContainer Ship(string name, Transform parent, Vector3 position, float shipScale)
        {
            var go = Kit.Go(name, parent, position);
            // For a shipScale of 30 the holder scale is 0.05, and for 12 it is 0.125. Multiplied
            // by 30 or 12, both give the same combined 1.5.
            go.transform.localScale = Vector3.one * (1.5f / shipScale);
            // ModelSegment and ShipContainer share one object.
            go.AddComponent<ModelSegment>();
            return go.AddComponent<ShipContainer>();
        }

        public static void Overview()
        {
            // The one swipe controller on the main camera is shared by the overview controller and
            // the force meter.
            var swipe = Camera().gameObject.AddComponent<CameraSwipeController>();
            Boot.Sounds(SoundEvent.MISSIONSBAY_AMBIENT);
            var canvas = Kit.Canvas("OverviewCanvas").transform;
            var overview = Kit.Go("MissionsOverview").AddComponent<MissionsOverviewController>();
            overview.cameraSwipeController = swipe;
            overview.spawnPoints = new GameObject[3];
            // Three spawn points named SpawnPoint1 to SpawnPoint3, at x = -3, 0 and 3.
            for (int i = 0; i < 3; i++) overview.spawnPoints[i] = Kit.Go("SpawnPoint" + (i + 1), null, new Vector3(-3 + 3 * i, 0, 0));
            overview.shipContainer = Ship("MissionShip", null, new Vector3(0, 3.5f, 6), 30);
            // The collider is 60 by 40 by 60 in the holder's local units, which at its 0.05 scale
            // is 3 by 2 by 3 world units. The kinematic Rigidbody keeps physics from moving it.
            overview.shipContainer.gameObject.AddComponent<BoxCollider>().size = new Vector3(60, 40, 60);
            overview.shipContainer.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            // The era counts stack at y = -380, -420 and -460, with the mission and completed
            // texts 100 apart horizontally.
            overview.era1Mission = Kit.Text("Era1Missions", canvas, "", -800, -380);
            overview.era1Completed = Kit.Text("Era1Completed", canvas, "", -700, -380);
            overview.era2Mission = Kit.Text("Era2Missions", canvas, "", -800, -420);
            overview.era2Completed = Kit.Text("Era2Completed", canvas, "", -700, -420);
            overview.era3Mission = Kit.Text("Era3Missions", canvas, "", -800, -460);
            overview.era3Completed = Kit.Text("Era3Completed", canvas, "", -700, -460);
            overview.currentEra = Kit.Text("CurrentEra", canvas, "", 700, -380);
            overview.currentMission1 = Kit.Text("CurrentMission1", canvas, "", 700, -420);
            overview.currentMission2 = Kit.Text("CurrentMission2", canvas, "", 800, -420);
            overview.currentMission3 = Kit.Text("CurrentMission3", canvas, "", 900, -420);
            Kit.Button("BackButton", canvas, overview.backButtonSelected, -860, 460);
            // HangarScene's force meter is reused here and told about both the swipe controller
            // and the overview.
            var forceMeter = HangarScene.ForceMeterUI(canvas);
            forceMeter.cameraSwipeController = swipe;
            forceMeter.missionOverviewController = overview;
        }

        public static void Briefing()
        {
            Camera();
            Boot.Sounds(SoundEvent.MISSIONSBAY_AMBIENT);
            var canvas = Kit.Canvas("BriefingCanvas").transform;
            var briefing = Kit.Go("MissionsBriefing").AddComponent<MissionsBriefingController>();
            briefing.spawnPoint = Kit.Go("PilotSpawnPoint", null, new Vector3(-3, -1, 0));
            // A full-screen 1920 by 1080 button behind the rest, calling backgroundSelected.
            Kit.Button("BriefingBackground", canvas, briefing.backgroundSelected, 0, 0, 1920, 1080);
            briefing.characterName = Kit.Text("PilotName", canvas, "", 300, 300, 600, 80);
            briefing.difficultyImage = Kit.Image("Difficulty", canvas, 0, 300, 80, 80);
            briefing.difficultyText = Kit.Text("DifficultyText", canvas, "", 300, 220);
            briefing.spriteEasy = Kit.Sprite("difficulty_easy");
            briefing.spriteMedium = Kit.Sprite("difficulty_medium");
            briefing.spriteHard = Kit.Sprite("difficulty_hard");
            briefing.briefingText = Kit.Text("BriefingText", canvas, "", 300, 0, 900, 400);
            // OK and replay share the handler and the position, and both start inactive.
            briefing.okButton = (RectTransform)Kit.Button("OkButton", canvas, briefing.startMissionSelected, 700, -400).transform;
            briefing.replayButton = (RectTransform)Kit.Button("ReplayButton", canvas, briefing.startMissionSelected, 700, -400).transform;
            briefing.okButton.gameObject.SetActive(false);
            briefing.replayButton.gameObject.SetActive(false);
            Kit.Button("BackButton", canvas, briefing.backButtonSelected, -860, 460);
        }

        public static void Completed()
        {
            Camera();
            // The completed scene starts both ship and bay ambient sounds.
            Boot.Sounds(SoundEvent.MISSIONSBAY_AMBIENT, SoundEvent.MISSIONSBAY_SHIP_AMBIENT);
            var controller = Kit.Go("MissionsCompleted").AddComponent<MissionsCompletedController>();

            var part1 = Kit.Go("Part1").AddComponent<CompletedPart1Controller>();
            // Each part's canvas is a child of that part's object, so switching a part's object
            // off hides its UI too.
            var canvas1 = Kit.Canvas("Part1Canvas", 0, part1.transform).transform;
            Kit.Button("Part1Background", canvas1, part1.backgroundSelected, 0, 0, 1920, 1080);
            part1.characterName = Kit.Text("PilotName", canvas1, "", 300, 300, 600, 80);
            part1.rewardDialogue = Kit.Text("RewardDialogue", canvas1, "", 300, 0, 900, 400);
            // The continue buttons call the overall controller rather than the part that holds
            // them.
            part1.continueButton = Kit.Button("Part1ContinueButton", canvas1, controller.part1ContinueSelected, 700, -400).gameObject;
            part1.minifigSpawnPoint = Kit.Go("PilotSpawnPoint", part1.transform, new Vector3(-3, -1, 0));
            part1.shipContainer = Ship("CompletedShip", part1.transform, new Vector3(1, 1, 4), 12);

            var part2 = Kit.Go("Part2").AddComponent<CompletedPart2Controller>();
            part2.shipContainer = Ship("FlyingShip", part2.transform, new Vector3(0, 1, 4), 12);
            // The flying ship's container is given a reference back to part2.
            part2.shipContainer.part2Controller = part2;
            // The animator starts with Idle and Fly; Completed is added and is reached from Fly.
            var fly = Kit.Animator(part2.shipContainer.gameObject, "Idle", "Fly");
            fly.AddState("Completed");
            fly.AddTransition("Fly", "Completed");
            part2.part2Canvas = Kit.Canvas("Part2Canvas", 0, part2.transform);
            part2.generalAnimation = Kit.Animator(part2.part2Canvas.gameObject, "Idle", "PlayAnimation");
            part2.badgeContainer = Kit.Ui("Badges", part2.part2Canvas.transform, 0, 0, 1600, 500).transform;
            // MissionPrefabs supplies the reward badge template.
            part2.rewardBadgeOriginal = MissionPrefabs.Badge();
            part2.continueButton = Kit.Button("Part2ContinueButton", part2.part2Canvas.transform, controller.part2ContinueSelected, 700, -400);

            controller.part1 = part1;
            controller.part2 = part2;
            // Part3 is always built and assigned, whatever the current location.
            controller.part3 = Part3();
        }

        /// <summary>The planet-or-Wheel choice after a planet mission; the Wheel's scene holds it too, unused.</summary>
        static CompletedPart3Controller Part3()
        {
            var part3 = Kit.Go("Part3").AddComponent<CompletedPart3Controller>();
            var canvas = Kit.Canvas("Part3Canvas", 0, part3.transform).transform;
            // The flicker's object also hosts the background animator, with the Init and Outro
            // states.
            part3.flicker = HangarScene.Flicker("Part3Background", canvas);
            part3._bgAnimator = Kit.Animator(part3.flicker.gameObject, "Init", "Outro");
            part3._planetsAnimator = Kit.Animator(part3.gameObject, "Init", "Outro");
            part3.gotoWheelText = Kit.Text("GotoWheel", canvas, "", -400, 300);
            part3.backPlanetText = Kit.Text("BackPlanet", canvas, "", 400, 300);
            part3.wheelLabelText = Kit.Text("WheelLabel", canvas, "", -400, -300);
            part3.planetLabelText = Kit.Text("PlanetLabel", canvas, "", 400, -300);
            part3.tutorialArrow = Kit.Image("PlanetArrow", canvas, 400, 200, 60, 60).gameObject;
            // The wheel and planet containers sit at x = -3 and 3 under part3.
            part3.wheelContainer = Kit.Go("WheelContainer", part3.transform, new Vector3(-3, 0, 0));
            part3.planetContainer = Kit.Go("PlanetContainer", part3.transform, new Vector3(3, 0, 0));
            return part3;
        }

        public static void Log()
        {
            Camera();
            Boot.Sounds(SoundEvent.GENERAL_AMBIENT);
            var canvas = Kit.Canvas("MissionsLogCanvas").transform;
            var log = Kit.Go("MissionsLog").AddComponent<MissionsLog>();
            // Closing the log goes through loadSceneDelayed with Scene.BACK rather than back().
            log.closeLogButton = Kit.Button("CloseLogButton", canvas, () => GameStateManager.instance.loadSceneDelayed(Scene.BACK), -860, 460);
            log.titleText = Kit.Text("PilotTitle", canvas, "", 0, 460, 800, 80);
            log.subtitleText = Kit.Text("PilotSubtitle", canvas, "", 0, 400, 800, 60);
            log.noMissionsText = Kit.Text("NoMissions", canvas, "", 0, 0, 800, 80);

            var filterGo = Kit.Ui("LogFilter", canvas, -400, 460, 500, 80);
            filterGo.AddComponent<Image>();
            log.dropDown = filterGo.AddComponent<Dropdown>();
            // The listener ignores the new index and calls HandleSelection.
            log.dropDown.onValueChanged.AddListener(i => log.HandleSelection());
            log.missionFilter = filterGo.AddComponent<MissionsLogFilter>();
            // Five entries, filled in the order of places. Index 0 is Location.None, then the
            // Wheel, Hoth, Jakku and Lothal.
            log.missionFilter.filterData = new MissionsLogFilter.FilterData[5];
            var places = new[] { Location.None, Location.Wheel, Location.Hoth, Location.Jakku, Location.Lothal };
            for (int i = 0; i < places.Length; i++) log.missionFilter.filterData[i].location = places[i];
            log.dropdownArrow = Kit.Image("DropdownArrow", filterGo.transform, 220, 0, 40, 40).gameObject;
            log.missionFilter.arrow = (RectTransform)log.dropdownArrow.transform;
            log.missionFilter.filterBg = Kit.Panel("FilterBackground", canvas);
            log.missionFilter.filterBg.SetActive(false);
            // A click anywhere on the filter area goes to MissionsLogFilter.ClickDropdown.
            filterGo.AddComponent<PointerTrigger>().onClick.AddListener(log.missionFilter.ClickDropdown);
            log.dropdownText = Kit.Text("LogTitle", filterGo.transform, "", 0, 0, 400, 60);
            log.dropdownButton = filterGo;

            log.characterSelect = Kit.Panel("PilotSelection", canvas);
            var area = Kit.Ui("PilotScroll", log.characterSelect.transform, 0, -60, 1800, 800);
            var picker = Kit.Ui("CharacterPicker", area.transform, 0, 0, 1800, 800).AddComponent<CharacterPicker>();
            picker.usedInMissionsLog = true;
            picker.missionsLog = log;
            // The picker's cell template is built by PilotCell with the same picker.
            picker._characterContainer = PilotCell(picker);

            var details = Kit.Panel("PilotDetails", canvas).AddComponent<MissionsLogDetails>();
            log.missionsLogDetails = details;
            details.missionsLog = log;
            details.spawnPoint = Kit.Go("PilotSpawnPoint", null, new Vector3(-4, -1, 0));
            // The spinner and its three sprite rings hang under the pilot spawn point and start
            // inactive.
            var spinner = Kit.Go("MinifigSpinner", details.spawnPoint.transform).AddComponent<MinifigSpinner>();
            spinner.circle1 = Ring("Circle1", spinner.transform);
            spinner.circle2 = Ring("Circle2", spinner.transform);
            spinner.circle3 = Ring("Circle3", spinner.transform);
            spinner.gameObject.SetActive(false);
            details.minifigSpinner = spinner;
            var grid = Kit.Ui("MissionGrid", details.transform, 300, -60, 700, 700);
            var list = grid.AddComponent<MissionsLogCharacterMissionList>();
            list._scrollRect = grid.AddComponent<ScrollRect>();
            list._missionsLogDetails = details;
            // MissionPrefabs supplies the mission cell template for the list.
            list._characterMissionItem = MissionPrefabs.MissionCell();
            details.missionLogList = list;
            Kit.Button("DetailsBackButton", details.transform, details.backButtonSelected, -860, 460);
        }

        /// <summary>
        /// The mission-mode objects of the builder scene BuilderScene.Build made: the controller (its objects under it,
        /// so they go when it deactivates itself outside mission mode), the requirement UI, the briefing overlay, the
        /// replica overlay and the pilot's place.
        /// </summary>
        public static void BuilderPart()
        {
            // Needs the builder scene's CoreSelectionTransition, BlueprintPicker, BuilderCanvas
            // and PaintCanvas. Each is dereferenced below without a check.
            var transition = Object.FindObjectOfType<CoreSelectionTransition>();
            var blueprints = Object.FindObjectOfType<BlueprintPicker>();
            var controller = Kit.Go("MissionsBuilderController").AddComponent<MissionsBuilderController>();
            var parent = controller.transform;
            // The mission ship is the blueprint picker's root segment.
            controller.Ship = blueprints.m_rootSegment;
            controller.blueprintPicker = blueprints;
            controller.colorController = Object.FindObjectOfType<PaintingModeController>();
            controller.coreSelectionTransition = transition;
            controller.corePickerUI = transition.pickerCanvas;
            controller.builderUI = GameObject.Find("BuilderCanvas").GetComponent<Canvas>();
            controller.paintingUI = GameObject.Find("PaintCanvas").GetComponent<Canvas>();
            controller.minifigSpawnPoint = Kit.Go("PilotSpawnPoint", parent, new Vector3(-4, -2, 0));

            // The missions canvas is created with 4 as its second argument and the briefing
            // overlay with 6; both are children of the controller.
            var missions = Kit.Canvas("MissionsCanvas", 4, parent);
            controller.missionsUI = missions;
            var ui = missions.gameObject.AddComponent<MissionsBuilderUI>();
            controller.missionsBuilderUI = ui;
            ui.completedButton = Kit.Button("CompleteMissionButton", missions.transform, controller.completeMissionSelected, 860, -460);
            Kit.Button("AbortMissionButton", missions.transform, controller.backButtonSelected, -860, 460);
            // The tween's target is the trash image's own rect.
            var trash = Kit.Image("TrashCan", missions.transform, 860, -250, 100, 100).gameObject.AddComponent<LowPassRectTweener>();
            trash.target = (RectTransform)trash.transform;
            ui.trashCanButton = trash;

            var replica = Kit.Panel("ReplicaUI", missions.transform).AddComponent<MissionsBuilderUIReplica>();
            replica.progressText = Kit.Text("ReplicaProgress", replica.transform, "", 0, 460, 300, 60);
            // The replica preview is a bare ModelSegment at x = 3 under the controller.
            replica.previewShip = Kit.Go("ReplicaPreview", parent, new Vector3(3, 0, 0)).AddComponent<ModelSegment>();
            // The preview shows only while the button is held: press shows it and release hides
            // it.
            var preview = Kit.Button("ReplicaPreviewButton", replica.transform, null, 860, 250).gameObject.AddComponent<PointerTrigger>();
            preview.onDown.AddListener(() => replica.showPreview(true));
            preview.onUp.AddListener(() => replica.showPreview(false));
            ui.missionsUIReplica = replica;
            // The ForceController and the background selector are optional and are linked only
            // when found.
            var force = Object.FindObjectOfType<ForceController>();
            if (force != null) force.missionsReplicaUI = replica;
            var background = Object.FindObjectOfType<BuilderBackgroundSelector>();
            if (background != null) background.m_controller = controller;

            var overlay = Kit.Canvas("MissionBriefingCanvas", 6, parent);
            var briefing = Kit.Panel("MissionBriefing", overlay.transform).AddComponent<MissionsBuilderBriefing>();
            briefing.controller = controller;
            briefing.canvasGroup = briefing.gameObject.AddComponent<CanvasGroup>();
            briefing.characterNameText = Kit.Text("BriefingPilotName", briefing.transform, "", 300, 300, 600, 80);
            briefing.objectivesText = Kit.Text("BriefingObjectives", briefing.transform, "", 300, 0, 900, 400);
            Kit.Button("BriefingContinueButton", briefing.transform, controller.briefingContinueSelected, 700, -400);
            // restOfUI lists the missions canvas.
            briefing.restOfUI = new[] { missions.gameObject };
            // The restart button is created after the briefing because its handler is the
            // briefing's restartSelected.
            ui.restartMissionButton = Kit.Button("RestartMissionButton", missions.transform, briefing.restartSelected, 860, 460);
            controller.missionsBriefing = briefing;
        }

        static Transform Ring(string name, Transform parent)
        {
            var go = Kit.Go(name, parent);
            // Each ring gets a SpriteRenderer.
            go.AddComponent<SpriteRenderer>();
            return go.transform;
        }

        /// <summary>The picker's pilot cell; a picked pilot's cell is named Pilot_&lt;portrait&gt; once shown.</summary>
        static CharacterPickerItem PilotCell(CharacterPicker picker)
        {
            // The cell is built on its own PilotCellTemplate canvas, then detached while keeping
            // its local layout.
            return Engine.Asset(() =>
            {
                var go = Kit.Ui("PilotCell", Kit.Canvas("PilotCellTemplate").transform, 0, 0, 378, 322);
                var item = HangarScene.PilotPicture(go, picker);
                go.AddComponent<Button>();
                // PrefabClick is given the item as its target and itemSelected as the method name.
                var click = go.AddComponent<PrefabClick>();
                click.target = item;
                click.method = "itemSelected";
                item.pickerButton = go;
                // CellName receives the picture's itemPortrait, so the cell is named after its
                // pilot.
                go.AddComponent<CellName>().portrait = item.itemPortrait;
                go.transform.SetParent(null, false);
                return item;
            });
        }
    }

    /// <summary>
    /// Names a grid cell so an actions file can pick it: Pilot_&lt;portrait sprite&gt; for a pilot shown with a
    /// portrait, else MissionCell&lt;n&gt; by its place in the grid.
    /// </summary>
    public class CellName : MonoBehaviour
    {
        public Image portrait;

        void Start()
        {
            // Runs once on Start. With no portrait the cell is named by its 1-based sibling index,
            // so a third child becomes MissionCell3. A portrait that is disabled or has no sprite
            // leaves the name unchanged.
            if (portrait == null) name = "MissionCell" + (transform.GetSiblingIndex() + 1);
            else if (portrait.enabled && portrait.sprite != null) name = "Pilot_" + portrait.sprite.name;
        }
    }
}
