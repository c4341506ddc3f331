// The mission prefabs: the requirement bar and colour label of the mission builder (Resources Prefabs/PowerBar and
// Prefabs/RequirementLabel), the planet models of the mission-complete choice (Locations/Models/<location>, each with
// its PlanetItem), and the inspector-held templates of the reward badge and the missions-log cell.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class MissionPrefabs
    {
        public static void Register()
        {
            Engine.RegisterResource(PowerBar.PREFAB, Bar);
            Engine.RegisterResource(RequirementLabel.PREFAB, Label);
            foreach (var location in new[] { "Wheel", "Hoth", "Jakku", "Lothal" })
                Engine.RegisterResource("Locations/Models/" + location, () => Planet(location));
        }

        static Object Bar()
        {
            var go = Kit.Ui("PowerBar", Kit.Canvas("PowerBarTemplate").transform, 0, 0, 400, 100);
            var bar = go.AddComponent<PowerBar>();
            bar.title = Kit.Text("PowerBarTitle", go.transform, "", 0, 30, 400, 40);
            bar.segments = new[] { Kit.Image("Segment", go.transform, -180, -20, 36, 30) };
            bar.thresholdMarker = (RectTransform)Kit.Image("ThresholdMarker", go.transform, 0, -20, 4, 40).transform;
            go.transform.SetParent(null, false);
            return go;
        }

        static Object Label()
        {
            var go = Kit.Ui("RequirementLabel", Kit.Canvas("RequirementLabelTemplate").transform, 0, 0, 400, 80);
            var label = go.AddComponent<RequirementLabel>();
            label.label = Kit.Text("RequirementText", go.transform, "", 0, 0, 340, 60);
            label.celebration = Kit.Image("RequirementMet", go.transform, 180, 0, 40, 40).gameObject;
            label.celebration.SetActive(false);
            go.transform.SetParent(null, false);
            return go;
        }

        /// <summary>A planet (or the Wheel) for the mission-complete choice: a tappable model and the status UI PlanetItem reads.</summary>
        static Object Planet(string location)
        {
            var root = Kit.Go(location);
            Kit.Model(location + "Model", root.transform, Vector3.zero, true);
            var ui = Kit.Canvas(location + "Status", 0, root.transform);
            var title = Kit.Ui("Title", ui.transform);
            title.AddComponent<CanvasGroup>();
            var status = Kit.Ui("Status", ui.transform);
            status.AddComponent<CanvasGroup>();
            var item = root.AddComponent<PlanetItem>();
            item.statusText = Kit.Text("StatusText", title.transform);
            item.planetStatusObject = status;
            item.statusBg = Kit.Image("StatusBg", status.transform);
            item.lockObject = Kit.Image("Lock", ui.transform).gameObject;
            return root;
        }

        /// <summary>The reward badge CompletedPart2Controller copies once per reward.</summary>
        public static MissionsRewardBadge Badge()
        {
            return Engine.Asset(() =>
            {
                var go = Kit.Ui("RewardBadge", Kit.Canvas("RewardBadgeTemplate").transform, 0, 0, 300, 400);
                var badge = go.AddComponent<MissionsRewardBadge>();
                badge.animator = Kit.Animator(go, "Idle", "PlayAnimation");
                badge.animator.AddTransition(null, "PlayAnimation", "PlayAnimation");
                badge.container = Kit.Panel("BadgeContainer", go.transform);
                var c = badge.container.transform;
                badge.badgeImage = Kit.Image("BadgeImage", c, 0, 0, 300, 300);
                badge.topImage = Kit.Image("TopImage", c, 0, 150, 300, 80);
                badge.partImage = Kit.Image("PartImage", c, 0, 0, 200, 200);
                badge.forceText = Kit.Text("BadgeForce", c, "", 0, 0, 260, 80);
                badge.forceTitle = Kit.Text("BadgeForceTitle", c, "", 0, -60, 260, 40);
                badge.partTitle = Kit.Text("BadgeTitle", c, "", 0, -160, 300, 60);
                badge.badgeSpriteGold = Kit.Sprite("badge_gold");
                badge.badgeSpriteBlue = Kit.Sprite("badge_blue");
                badge.badgeSpriteSilver = Kit.Sprite("badge_silver");
                badge.topSpriteGold = Kit.Sprite("top_gold");
                badge.topSpriteBlue = Kit.Sprite("top_blue");
                badge.topSpriteSilver = Kit.Sprite("top_silver");
                go.transform.SetParent(null, false);
                return badge;
            });
        }

        /// <summary>One cell of a pilot's missions in the log; its button picks the mission.</summary>
        public static MissionsLogCharacterMissionItem MissionCell()
        {
            return Engine.Asset(() =>
            {
                var go = Kit.Ui("MissionCell", Kit.Canvas("MissionCellTemplate").transform, 0, 0, 200, 200);
                var item = go.AddComponent<MissionsLogCharacterMissionItem>();
                item._frame = go.AddComponent<Image>();
                item._button = go.AddComponent<Button>();
                var click = go.AddComponent<PrefabClick>();
                click.target = item;
                click.method = "selectedMission";
                go.AddComponent<CellName>();
                item._portrait = Kit.Image("Portrait", go.transform, 0, 0, 180, 180);
                item._lock = Kit.Image("Lock", go.transform, 0, 0, 60, 60);
                item._lock.gameObject.SetActive(false);
                item._emptyFrame = Kit.Sprite("frame_empty");
                item._openFrame = Kit.Sprite("frame_open");
                item._doneFrame = Kit.Sprite("frame_done");
                item._pressedFrame = Kit.Sprite("frame_pressed");
                go.transform.SetParent(null, false);
                return item;
            });
        }
    }

    /// <summary>
    /// Stands in for a prefab button's onClick entry (set in the editor, copied with the prefab; a listener added in
    /// code is not): a click calls the named public method of the target component.
    /// </summary>
    public class PrefabClick : MonoBehaviour, IPointerClickHandler
    {
        public Component target;
        public string method;

        public void OnPointerClick(PointerEventData e) { target.GetType().GetMethod(method).Invoke(target, null); }
    }
}
