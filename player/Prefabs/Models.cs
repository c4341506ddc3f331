// The part and core prefabs ModelSegment loads from Resources ("Models/" + name): a blank placeholder per part of
// PartsFactory with a box collider, up to 4 materials named the way the palette code groups them ("Mat N", from the
// missions' saved palettes, else Mat 1-3 in greys) and the connectors the project's own data names for that model:
// the connector keys under it in MissionsFactory's start specifications; a core none of them gives connectors takes
// those of its family's cores (EscapePod_Core_Connectors those of EscapePod_Core).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class Models
    {
        static Dictionary<string, SortedSet<string>> connectors;
        static Dictionary<string, ModelSegmentSpecification.SavedPaletteEntry[]> palettes;

        public static void Register()
        {
            foreach (var part in PartsFactory.getAllParts())
            {
                var p = part;
                Engine.RegisterResource("Models/" + p.fileName, () => Build(p));
            }
        }

        static GameObject Build(Part part)
        {
            if (connectors == null) Read();
            var go = Kit.Model(part.fileName, null, default(Vector3), true);
            palettes.TryGetValue(part.fileName, out var palette);
            var mats = palette != null
                ? palette.Take(4).Select(x => Mat(x.MaterialName, x.OriginalColor)).ToArray()
                : new[] { Mat("Mat 1", new Color32(124, 124, 124, 255)), Mat("Mat 2", new Color32(84, 84, 84, 255)), Mat("Mat 3", new Color32(30, 30, 30, 255)) };
            go.GetComponent<MeshRenderer>().sharedMaterials = mats;
            var names = Names(part);
            var counts = new Dictionary<ModelSegmentType, int>();
            foreach (var name in names)
            {
                var t = Kit.Go(name, go.transform).transform;
                var type = ModelSegment.GetConnectorType(t);
                counts.TryGetValue(type, out var i);
                counts[type] = i + 1;
                float step = part.partType == ModelSegmentType.Core ? 1.2f : 0.6f;
                t.localPosition = Place(type, step) + Vector3.right * 0.5f * i * (type == ModelSegmentType.Engine || type == ModelSegmentType.Gun ? 1 : 0)
                    + Vector3.up * 0.5f * i * (type == ModelSegmentType.Engine || type == ModelSegmentType.Gun ? 0 : 1);
            }
            return go;
        }

        // engines behind, guns in front, wings to their side, flaps above
        static Vector3 Place(ModelSegmentType type, float d)
        {
            switch (type)
            {
                case ModelSegmentType.Engine: return new Vector3(0, -d * 0.5f, -d);
                case ModelSegmentType.Gun: return new Vector3(0, d * 0.5f, d);
                case ModelSegmentType.L_Wing: return new Vector3(-d, 0, 0);
                case ModelSegmentType.R_Wing: return new Vector3(d, 0, 0);
                default: return new Vector3(0, d, 0);
            }
        }

        static IEnumerable<string> Names(Part part)
        {
            if (connectors.TryGetValue(part.fileName, out var own) && own.Count > 0) return own;
            if (part.partType != ModelSegmentType.Core) return new string[0];
            var family = part.fileName.Substring(0, part.fileName.IndexOf("_Core"));
            return connectors.Where(x => x.Key.StartsWith(family + "_Core")).SelectMany(x => x.Value).Distinct().OrderBy(x => x);
        }

        static Material Mat(string name, Color32 color)
        {
            var m = Kit.Material(name);
            m.color = color;
            return m;
        }

        static void Read()
        {
            connectors = new Dictionary<string, SortedSet<string>>();
            palettes = new Dictionary<string, ModelSegmentSpecification.SavedPaletteEntry[]>();
            var missions = MissionsFactory.missionsForEra1().Concat(MissionsFactory.missionsForEra2()).Concat(MissionsFactory.missionsForEra3());
            foreach (var spec in missions.Select(x => x.startSpecification).Where(x => x != null && x.Core != null))
                Walk(spec.Core);
        }

        static void Walk(ModelSegmentSpecification node)
        {
            if (string.IsNullOrEmpty(node.Model)) return;
            if (!connectors.TryGetValue(node.Model, out var set)) connectors[node.Model] = set = new SortedSet<string>();
            if (node.Palette != null && node.Palette.Count > 0 && !palettes.ContainsKey(node.Model)) palettes[node.Model] = node.Palette.ToArray();
            foreach (var c in node.Connectors ?? new Dictionary<string, ModelSegmentSpecification>())
            {
                set.Add(c.Key);
                if (c.Value != null) Walk(c.Value);
            }
        }
    }
}
