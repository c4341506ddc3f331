using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

/// <summary>
/// A saved ship: the tree of parts from its core, and how it was turned. Written as FullSerializer
/// JSON, in the user's ship file and in the missions' start ships.
/// </summary>
[Serializable]
public class ModelSpecification
{
	private static readonly fsSerializer _serializer = new fsSerializer();

	// null for an empty ship
	public ModelSegmentSpecification Core;
	public Quaternion rotation = Quaternion.identity;

	public ModelSpecification()
	{
	}

	/// <summary>
	/// The ship as it stands in the builder, as ship.SaveSpecification(attachedOnly) gives it.
	/// </summary>
	public ModelSpecification(ModelSegment ship, bool attachedOnly)
	{
		var specification = ship.SaveSpecification(attachedOnly);
		Core = specification.Core;
		rotation = specification.rotation;
	}

	public static ModelSpecification FromJson(string json)
	{
		ModelSpecification result = null;
		var status = _serializer.TryDeserialize<ModelSpecification>(fsJsonParser.Parse(json), out result);
		if (status.Failed) {
			Debug.Log("ModelSpecification: " + status.FormattedMessages);
		}
		return result;
	}

	/// <summary>
	/// Every part of the ship, keyed by its place in the tree.
	/// </summary>
	public Dictionary<string, Part> allPartsDictionary()
	{
		var parts = new Dictionary<string, Part>();
		if (Core != null) {
			Core.AddParts("Core", parts);
		}
		return parts;
	}
}
