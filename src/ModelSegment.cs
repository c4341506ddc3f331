using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UniRx;
using UnityEngine;

/// <summary>
/// One place of a ship that holds a loaded prefab (its Model). The root segment sits on the object
/// named "Core" and holds the core; every connector of a loaded model (a child transform named like
/// Connector_Engine, Connector_Engine 1 or Connector_L_Wing_2, with a ConnectorContainer) becomes a
/// segment of its own when a part is loaded into it. A part in a connector that is not attached is
/// a blueprint: it is shown, but it is only part of the ship once the force attaches it. Selection,
/// attach, detach, load and unload events are raised on the segment and on every segment above it,
/// so the root hears all of them.
/// </summary>
public class ModelSegment : MonoBehaviour
{
	public const string CONNECTOR_PREFIX = "Connector_";
	public const string ROOT_NAME = "Core";
	// connector names end in a counter in any of these forms: "Engine 1", "L_Wing_2", "Gun (1)"
	static readonly Regex CONNECTOR_NAME = new Regex(@"^(?:" + CONNECTOR_PREFIX + @")?(.*?)(?:[ _]?\(?\d+\)?)?$");
	static readonly Dictionary<string, GameObject> _prefabCache = new Dictionary<string, GameObject>();

	public string prefabAssetPath = "Models/";
	public CoreSelectionTransition coreSelectionTransition;

	ModelSegment _parentSegment;
	string _prefabName;
	readonly ReactiveProperty<GameObject> _model = new ReactiveProperty<GameObject>();
	readonly ReactiveProperty<ConnectorContainer> _parentContainer = new ReactiveProperty<ConnectorContainer>();
	readonly ReactiveProperty<Transform> _parentConnector = new ReactiveProperty<Transform>();
	// used on the root only
	readonly ReactiveProperty<Transform> _selectedConnector = new ReactiveProperty<Transform>();
	readonly ReactiveProperty<ConnectorContainer> _selectedContainer = new ReactiveProperty<ConnectorContainer>();
	ModelSegmentColorScheme _colorScheme;

	readonly Subject<Unit> _onChanged = new Subject<Unit>();
	readonly Subject<Tuple<ModelSegment, GameObject>> _onModelLoaded = new Subject<Tuple<ModelSegment, GameObject>>();
	readonly Subject<Tuple<ModelSegment, GameObject>> _onChildModelUnloading = new Subject<Tuple<ModelSegment, GameObject>>();
	readonly Subject<Tuple<ModelSegment, ModelSegment>> _onSegmentDisconnecting = new Subject<Tuple<ModelSegment, ModelSegment>>();
	readonly Subject<Tuple<ModelSegment, Transform>> _onConnectorSelected = new Subject<Tuple<ModelSegment, Transform>>();
	readonly Subject<Tuple<ModelSegment, Transform>> _onConnectorDeselected = new Subject<Tuple<ModelSegment, Transform>>();
	readonly Subject<ConnectorContainer> _onContainerAttached = new Subject<ConnectorContainer>();
	readonly Subject<ConnectorContainer> _onContainerDetached = new Subject<ConnectorContainer>();

	public ModelSegment Root { get { return _parentSegment != null ? _parentSegment.Root : this; } }

	public IReadOnlyReactiveProperty<GameObject> Model { get { return _model; } }
	// the container and connector transform this segment sits in; for the root, its own object
	public IReadOnlyReactiveProperty<ConnectorContainer> ParentContainer { get { return _parentContainer; } }
	public IReadOnlyReactiveProperty<Transform> ParentConnector { get { return _parentConnector; } }
	// one selection for the whole ship, kept by the root
	public IReadOnlyReactiveProperty<Transform> SelectedConnector { get { return Root._selectedConnector; } }
	public IReadOnlyReactiveProperty<ConnectorContainer> SelectedContainer { get { return Root._selectedContainer; } }

	// any load, unload, attach or detach anywhere below, and (on the root) any change of the paint
	public IObservable<Unit> OnChanged { get { return _onChanged; } }
	public IObservable<Tuple<ModelSegment, GameObject>> OnModelLoaded { get { return _onModelLoaded; } }
	// a model that is part of the ship (not a blueprint) is about to go
	public IObservable<Tuple<ModelSegment, GameObject>> OnChildModelUnloading { get { return _onChildModelUnloading; } }
	// (segment, parent) when an attached part is detached
	public IObservable<Tuple<ModelSegment, ModelSegment>> OnSegmentDisconnecting { get { return _onSegmentDisconnecting; } }
	public IObservable<Tuple<ModelSegment, Transform>> OnConnectorSelected { get { return _onConnectorSelected; } }
	public IObservable<Tuple<ModelSegment, Transform>> OnConnectorDeselected { get { return _onConnectorDeselected; } }
	public IObservable<ConnectorContainer> OnContainerAttached { get { return _onContainerAttached; } }
	public IObservable<ConnectorContainer> OnContainerDetached { get { return _onContainerDetached; } }

	// Connector markers of a blueprint are hidden until it is attached.
	public IObservable<float> ConnectorSpriteSelectedAlpha { get { return ConnectedAlpha; } }
	public IObservable<float> ConnectorSpriteDeselectedAlpha { get { return ConnectedAlpha; } }
	IObservable<float> ConnectedAlpha {
		get {
			return _parentSegment == null || _parentContainer.Value == null
				? Observable.Return(1f)
				: _parentContainer.Value.Attached.Select(x => x ? 1f : 0f);
		}
	}

	// The paint belongs to the whole ship and is kept by the root.
	public ModelSegmentColorScheme ActiveColorScheme { get { return Root._colorScheme; } }
	public ModelSegmentColorScheme.PaletteEntry[] ActivePalette {
		get { return ActiveColorScheme != null ? ActiveColorScheme.Palette : new ModelSegmentColorScheme.PaletteEntry[0]; }
	}
	public ModelSegmentColorScheme.PaletteEntry[] DefaultPalette {
		get { return ActiveColorScheme != null ? ActiveColorScheme.DefaultPalette : new ModelSegmentColorScheme.PaletteEntry[0]; }
	}

	#region Static

	public static bool IsAttached(Transform connector) {
		var container = connector != null ? connector.GetComponent<ConnectorContainer>() : null;
		return container != null && container.Attached.Value;
	}

	/// <summary>
	/// The type in the connector's name (Connector_L_Wing_2 is L_Wing, the root "Core" is Core);
	/// NULL for null or any other name.
	/// </summary>
	public static ModelSegmentType GetConnectorType(Transform connector) {
		return connector != null ? TypeOfName(connector.name) : ModelSegmentType.NULL;
	}

	static ModelSegmentType TypeOfName(string connectorName) {
		var name = CONNECTOR_NAME.Match(connectorName).Groups[1].Value;
		return Enum.IsDefined(typeof(ModelSegmentType), name) ? (ModelSegmentType)Enum.Parse(typeof(ModelSegmentType), name) : ModelSegmentType.NULL;
	}

	// the container on the connector or above it
	public static ConnectorContainer GetContainer(Transform connector) {
		for (var t = connector; t != null; t = t.parent) {
			var container = t.GetComponent<ConnectorContainer>();
			if (container != null) {
				return container;
			}
		}
		return null;
	}

	// the prefab loaded in the connector, null when it is empty
	public static string GetCurrentPrefab(Transform connector) {
		var segment = connector != null ? connector.GetComponent<ModelSegment>() : null;
		return segment != null && segment._model.Value != null ? segment._prefabName : null;
	}

	public static ModelSegmentType? GetPrefabType(string prefab) {
		if (string.IsNullOrEmpty(prefab)) {
			return null;
		}
		var part = PartsManager.Instance.partForName(prefab);
		if (part != null) {
			return part.partType;
		}
		var type = ((ModelSegmentType[])Enum.GetValues(typeof(ModelSegmentType))).Where(x => x != ModelSegmentType.NULL && prefab.Contains("_" + x)).FirstOrDefault();
		return type != ModelSegmentType.NULL ? type : (ModelSegmentType?)null;
	}

	public static IObservable<GameObject> LoadPrefabAsync(string prefabAssetPath, string prefabName, bool useCache) {
		return Observable.Defer(() => Observable.Return(LoadPrefab(prefabAssetPath, prefabName, useCache))).Where(x => x != null);
	}

	static GameObject LoadPrefab(string prefabAssetPath, string prefabName, bool useCache = true) {
		GameObject prefab;
		var path = prefabAssetPath + prefabName;
		if (useCache && _prefabCache.TryGetValue(path, out prefab) && prefab != null) {
			return prefab;
		}
		prefab = Resources.Load<GameObject>(path);
		if (prefab == null) {
			Debug.LogWarning("ModelSegment: no prefab at " + path);
		} else if (useCache) {
			_prefabCache[path] = prefab;
		}
		return prefab;
	}

	#endregion

	#region Loading

	/// <summary>
	/// Puts an instance of the core prefab into this (root) segment, attached; the ship gets the
	/// prefab's own colours.
	/// </summary>
	public void LoadModel(GameObject prefab) {
		if (prefab == null) {
			return;
		}
		LoadInstance(prefab, true);
		_colorScheme = new ModelSegmentColorScheme(transform, PaletteOf(_model.Value), _onChanged);
		// raised again now that the paint is set: the load raised it before
		_onChanged.OnNext(Unit.Default);
	}

	/// <summary>
	/// Replaces the ship with the one specified (null empties it) and returns the model's
	/// transform, or null when nothing was loaded.
	/// </summary>
	public Transform LoadSpecification(ModelSpecification spec) {
		UnloadModel();
		if (spec == null || spec.Core == null || string.IsNullOrEmpty(spec.Core.Model)) {
			return null;
		}
		LoadSegment(spec.Core);
		if (_model.Value == null) {
			return null;
		}
		var palette = spec.Core.ToPalette();
		_colorScheme = new ModelSegmentColorScheme(transform, palette.Length > 0 ? palette : PaletteOf(_model.Value), _onChanged);
		_colorScheme.Apply();
		return _model.Value.transform;
	}

	void LoadSegment(ModelSegmentSpecification node) {
		var prefab = LoadPrefab(prefabAssetPath, node.Model);
		if (prefab == null) {
			return;
		}
		LoadInstance(prefab, true);
		if (node.Connectors == null) {
			return;
		}
		foreach (var child in node.Connectors.Where(x => x.Value != null && !string.IsNullOrEmpty(x.Value.Model))) {
			// A connector missing from this model is remapped onto a free one of the same type.
			var connectors = GetAllConnectors(true).ToList();
			var connector = connectors.FirstOrDefault(x => x.name == child.Key)
				?? connectors.FirstOrDefault(x => GetCurrentPrefab(x) == null && GetConnectorType(x) == TypeOfName(child.Key));
			if (connector == null) {
				Debug.LogWarning("ModelSegment: " + node.Model + " has no connector for " + child.Key);
				continue;
			}
			SegmentFor(connector).LoadSegment(child.Value);
		}
	}

	/// <summary>
	/// The ship as it stands; with attachedOnly the blueprints (parts not attached) are left out.
	/// </summary>
	public ModelSpecification SaveSpecification(bool attachedOnly) {
		var spec = new ModelSpecification { rotation = transform.rotation };
		if (_model.Value != null) {
			spec.Core = SaveSegment(attachedOnly);
			spec.Core.Palette = ModelSegmentSpecification.FromPalette(ActivePalette);
		}
		return spec;
	}

	ModelSegmentSpecification SaveSegment(bool attachedOnly) {
		var node = new ModelSegmentSpecification { Model = _prefabName };
		foreach (var connector in GetAllConnectors(true)) {
			var segment = connector.GetComponent<ModelSegment>();
			if (segment != null && segment._model.Value != null && (!attachedOnly || IsAttached(connector))) {
				node.Connectors[connector.name] = segment.SaveSegment(attachedOnly);
			}
		}
		return node;
	}

	/// <summary>
	/// The parts of a type, in catalogue order, for the blueprint picker. Locked parts stay in the
	/// list (they are shown locked); with excludingAllLocked the list is empty when every part is
	/// locked. Names in exceptLocked and exceptMissionParts, and with exceptConnectedFukkers the
	/// parts already on the ship, count as unlocked.
	/// </summary>
	public IList<string> ListPrefabs(ModelSegmentType type, bool excludingAllLocked, bool exceptConnectedFukkers, IEnumerable<string> exceptLocked, IEnumerable<string> exceptMissionParts) {
		var prefabs = PartsManager.Instance.allPartsOfType(type).Select(x => x.fileName).ToList();
		if (excludingAllLocked) {
			var unlocked = new HashSet<string>((exceptLocked ?? new string[0]).Concat(exceptMissionParts ?? new string[0]));
			if (exceptConnectedFukkers) {
				unlocked.UnionWith(Root.SaveSpecification(true).allPartsDictionary().Values.Select(x => x.fileName));
			}
			if (prefabs.All(x => PartsManager.Instance.isPartLocked(x) && !unlocked.Contains(x))) {
				return new List<string>();
			}
		}
		return prefabs;
	}

	/// <summary>
	/// Loads the prefab into the connector as a blueprint (not attached), or empties it for null.
	/// </summary>
	public void SetConnectorPrefab(Transform connector, string prefab) {
		if (connector == null) {
			return;
		}
		var segment = SegmentFor(connector);
		if (string.IsNullOrEmpty(prefab)) {
			segment.UnloadModel();
		} else if (GetCurrentPrefab(connector) != prefab) {
			segment.LoadInstance(LoadPrefab(prefabAssetPath, prefab), false);
		}
	}

	/// <summary>
	/// Shows the prefab in a connector that is not attached (attached says whether it goes in
	/// attached) and emits the model. An attached connector is left as it is. With removeOnDispose
	/// the part goes again when the subscription ends while it is still not attached, so a
	/// blueprint stays only as long as it is previewed, unless the force attached it meanwhile.
	/// </summary>
	public IObservable<GameObject> ToggleConnectorPrefabAsync(Transform connector, string prefab, bool attached, bool removeOnDispose) {
		return Observable.Create<GameObject>(observer => {
			if (connector == null || IsAttached(connector)) {
				observer.OnCompleted();
				return Disposable.Create(() => { });
			}
			var segment = SegmentFor(connector);
			GameObject loaded = null;
			if (string.IsNullOrEmpty(prefab)) {
				segment.UnloadModel();
			} else if (GetCurrentPrefab(connector) != prefab) {
				loaded = segment.LoadInstance(LoadPrefab(prefabAssetPath, prefab), attached);
			}
			observer.OnNext(segment._model.Value);
			return Disposable.Create(() => {
				if (removeOnDispose && loaded != null && segment != null && segment._model.Value == loaded && !IsAttached(connector)) {
					segment.UnloadModel();
				}
			});
		});
	}

	/// <summary>
	/// Takes the model out of the ship and hands it over (to be broken up by ModelPhysics); the
	/// segment is empty afterwards.
	/// </summary>
	public GameObject DetachModel() {
		return Unload(false);
	}

	public void UnloadModel() {
		Unload(true);
	}

	GameObject LoadInstance(GameObject prefab, bool attached) {
		if (prefab == null) {
			return null;
		}
		UnloadModel();
		var container = EnsureContainer();
		var instance = Instantiate(prefab);
		instance.name = prefab.name;
		instance.transform.SetParent(transform, false);
		_prefabName = prefab.name;
		foreach (var connector in GetConnectors(instance.transform)) {
			var connectorContainer = connector.GetComponent<ConnectorContainer>();
			if (connectorContainer == null) {
				connectorContainer = connector.gameObject.AddComponent<ConnectorContainer>();
				connectorContainer.selectable = true;
			}
			connectorContainer.parentSegment = this;
		}
		_model.Value = instance;
		container.Filled.Value = true;
		container.Attached.Value = attached;
		if (Root._colorScheme != null) {
			Root._colorScheme.Apply();
		}
		Bubble(x => x._onModelLoaded.OnNext(Tuple.Create(this, instance)));
		Bubble(x => x._onChanged.OnNext(Unit.Default));
		return instance;
	}

	GameObject Unload(bool destroy) {
		var model = _model.Value;
		if (model == null) {
			return null;
		}
		var container = _parentContainer.Value;
		if (_parentSegment == null || (container != null && container.Attached.Value)) {
			Bubble(x => x._onChildModelUnloading.OnNext(Tuple.Create(this, model)));
		}
		var root = Root;
		if (IsBelow(root._selectedConnector.Value, model.transform)) {
			var selected = root._selectedConnector.Value;
			root.SetSelected(null);
			Bubble(x => x._onConnectorDeselected.OnNext(Tuple.Create(this, selected)));
		}
		// Taken out of the hierarchy at once, since Destroy only happens at the end of the frame.
		model.transform.SetParent(null, true);
		_model.Value = null;
		_prefabName = null;
		if (_parentSegment == null) {
			_colorScheme = null;
		}
		if (container != null) {
			container.Filled.Value = false;
			container.Attached.Value = false;
		}
		if (destroy) {
			Destroy(model);
		}
		Bubble(x => x._onChanged.OnNext(Unit.Default));
		return model;
	}

	// The container this segment sits in; the root gets one on its own object, holding the core.
	ConnectorContainer EnsureContainer() {
		var container = GetComponent<ConnectorContainer>();
		if (container == null) {
			container = gameObject.AddComponent<ConnectorContainer>();
		}
		if (container.parentSegment == null) {
			container.parentSegment = _parentSegment ?? this;
		}
		_parentContainer.Value = container;
		_parentConnector.Value = transform;
		return container;
	}

	// the segment on a connector, created on first use
	ModelSegment SegmentFor(Transform connector) {
		var segment = connector.GetComponent<ModelSegment>();
		if (segment == null) {
			segment = connector.gameObject.AddComponent<ModelSegment>();
		}
		if (segment != this && segment._parentSegment == null) {
			var container = GetContainer(connector);
			segment._parentSegment = container != null && container.parentSegment != null ? container.parentSegment : this;
			segment.prefabAssetPath = prefabAssetPath;
		}
		return segment;
	}

	static ModelSegmentColorScheme.PaletteEntry[] PaletteOf(GameObject model) {
		return model.GetComponentsInChildren<Renderer>(true)
			.SelectMany(x => x.sharedMaterials)
			.Where(x => x != null)
			.GroupBy(x => x.name)
			.OrderBy(x => x.Key)
			.Select(x => new ModelSegmentColorScheme.PaletteEntry {
				MaterialName = x.Key,
				OriginalColor = (Color32)x.First().color,
				BrickColor = BrickColorUtils.GetClosest((Color32)x.First().color),
			}).ToArray();
	}

	#endregion

	#region Connectors

	/// <summary>
	/// The connectors of this segment's model (not those of the parts in them); without
	/// includeFilled only the empty ones.
	/// </summary>
	public IEnumerable<Transform> GetAllConnectors(bool includeFilled) {
		if (_model.Value == null) {
			return new Transform[0];
		}
		return GetConnectors(_model.Value.transform).Where(x => includeFilled || GetCurrentPrefab(x) == null).ToList();
	}

	/// <summary>
	/// Every connector of the ship that belongs to it: the root's own (the core's) and those of
	/// attached parts; connectedOnly false also takes those of blueprints.
	/// </summary>
	public IEnumerable<Transform> GetConnectorsInTree(bool connectedOnly) {
		var connectors = new List<Transform>();
		if (_parentSegment == null && _parentContainer.Value != null && _model.Value != null) {
			connectors.Add(transform);
		}
		AddConnectors(connectors, connectedOnly);
		return connectors;
	}

	void AddConnectors(List<Transform> connectors, bool connectedOnly) {
		foreach (var connector in GetAllConnectors(true)) {
			connectors.Add(connector);
			var segment = connector.GetComponent<ModelSegment>();
			if (segment != null && segment != this && (!connectedOnly || IsAttached(connector))) {
				segment.AddConnectors(connectors, connectedOnly);
			}
		}
	}

	static IEnumerable<Transform> GetConnectors(Transform parent) {
		foreach (Transform child in parent) {
			if (child.name.StartsWith(CONNECTOR_PREFIX)) {
				yield return child;
			} else {
				foreach (var connector in GetConnectors(child)) {
					yield return connector;
				}
			}
		}
	}

	static bool IsBelow(Transform t, Transform ancestor) {
		for (; t != null; t = t.parent) {
			if (t == ancestor) {
				return true;
			}
		}
		return false;
	}

	#endregion

	#region Notifications (from ConnectorContainer)

	public void NotifySelected(ModelSegment segment, Transform connector) {
		Root.SetSelected(connector);
		Bubble(x => x._onConnectorSelected.OnNext(Tuple.Create(segment, connector)));
	}

	public void NotifyDeselected(ModelSegment segment, Transform connector) {
		if (Root._selectedConnector.Value == connector) {
			Root.SetSelected(null);
		}
		Bubble(x => x._onConnectorDeselected.OnNext(Tuple.Create(segment, connector)));
	}

	public void NotifyAttached(ConnectorContainer container) {
		Bubble(x => x._onContainerAttached.OnNext(container));
		Bubble(x => x._onChanged.OnNext(Unit.Default));
	}

	public void NotifyDetached(ConnectorContainer container) {
		var segment = container.GetComponent<ModelSegment>();
		if (segment != null && segment != this) {
			Bubble(x => x._onSegmentDisconnecting.OnNext(Tuple.Create(segment, this)));
		}
		Bubble(x => x._onContainerDetached.OnNext(container));
		Bubble(x => x._onChanged.OnNext(Unit.Default));
	}

	void SetSelected(Transform connector) {
		_selectedConnector.Value = connector;
		_selectedContainer.Value = GetContainer(connector);
	}

	// raises on this segment and on every segment above it
	void Bubble(Action<ModelSegment> raise) {
		for (var segment = this; segment != null; segment = segment._parentSegment) {
			raise(segment);
		}
	}

	#endregion
}
