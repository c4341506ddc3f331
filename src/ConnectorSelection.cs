using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// Turns taps on the ship into connector selection. A tap selects the connector (or attached part)
/// nearest to the finger on screen, a tap on nothing deselects. Connectors are found through the
/// camera from their positions; a filled connector is found at the middle of its part.
/// </summary>
public class ConnectorSelection : MonoBehaviour
{
	// how far from a connector on screen a touch still hits it, in screen heights
	public const float SELECTION_RADIUS = 0.1f;

	public ModelSegment modelRoot;
	public ReactiveTouch touchHandler;
	public ForceController force;
	public BlueprintPicker blueprintPicker;
	public Camera m_camera;
	// select attached parts towards the root as soon as they are touched (demo objects)
	public bool immediateSelection;

	protected Camera Camera { get { return m_camera != null ? m_camera : Camera.main; } }

	void Start() {
		if (touchHandler != null) {
			touchHandler.Click.Subscribe(x => Select(x)).AddTo(this);
		}
	}

	void Select(Vector2 screenPoint) {
		// taps on the blueprint list belong to the list
		if (blueprintPicker != null && blueprintPicker.m_list != null && RectTransformUtility.RectangleContainsScreenPoint(blueprintPicker.m_list.transform as RectTransform, screenPoint)) {
			return;
		}
		bool hit;
		var connector = GetConnectorAtPoint(screenPoint, out hit, null);
		var container = ModelSegment.GetContainer(connector);
		if (container == null) {
			DeselectAll();
		} else if (!container.Selected.Value) {
			DeselectAll();
			container.Selected.Value = true;
			// the container reports it itself once started
			if (modelRoot.SelectedConnector.Value != connector) {
				modelRoot.NotifySelected(container.parentSegment ?? modelRoot, connector);
			}
		}
	}

	/// <summary>
	/// The connector nearest to the screen point within SELECTION_RADIUS, among those of the ship
	/// (blueprints' own connectors excluded): filled ones, and empty ones while their marker may be
	/// selected. selected narrows the search to selected (true) or unselected (false) ones. hit
	/// tells whether any connector at all was in reach.
	/// </summary>
	public Transform GetConnectorAtPoint(Vector2 screenPoint, out bool hit, bool? selected) {
		hit = false;
		if (modelRoot == null || Camera == null) {
			return null;
		}
		var builderActive = modelRoot.coreSelectionTransition == null || modelRoot.coreSelectionTransition.BuilderActive.Value;
		var radius = SELECTION_RADIUS * Camera.pixelHeight;
		Transform best = null;
		var bestDistance = float.MaxValue;
		foreach (var connector in modelRoot.GetConnectorsInTree(true)) {
			var container = ModelSegment.GetContainer(connector);
			var filled = ModelSegment.GetCurrentPrefab(connector) != null;
			if (container == null || (!filled && !(builderActive && container.selectable && container.SelectionAllowed.Value))) {
				continue;
			}
			var screen = Camera.WorldToScreenPoint(filled ? PartCenter(connector) : connector.position);
			var distance = Vector2.Distance(screen, screenPoint);
			if (screen.z <= 0f || distance > radius) {
				continue;
			}
			hit = true;
			if ((!selected.HasValue || container.Selected.Value == selected.Value) && distance < bestDistance) {
				best = connector;
				bestDistance = distance;
			}
		}
		return best;
	}

	static Vector3 PartCenter(Transform connector) {
		var renderers = connector.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0) {
			return connector.position;
		}
		return renderers.Aggregate(Vector3.zero, (sum, x) => sum + x.bounds.center) / renderers.Length;
	}

	public void DeselectAll() {
		if (modelRoot == null) {
			return;
		}
		foreach (var container in modelRoot.GetConnectorsInTree(false).Select(x => ModelSegment.GetContainer(x)).Where(x => x != null && x.Selected.Value)) {
			container.Selected.Value = false;
		}
		var connector = modelRoot.SelectedConnector.Value;
		var selected = ModelSegment.GetContainer(connector);
		if (selected != null) {
			selected.Selected.Value = false;
		}
		if (connector != null && modelRoot.SelectedConnector.Value == connector) {
			modelRoot.NotifyDeselected(selected != null && selected.parentSegment != null ? selected.parentSegment : modelRoot, connector);
		}
	}
}
