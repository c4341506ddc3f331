/*
 * Spins whole mesh groups in place. Run picks one root transform for each group of mesh renderers
 * and adds it to a list. Run is wired to a sibling Button's click when attachToButton is set.
 * Update rotates every listed root each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
public class RotateAllMeshes : MonoBehaviour {
    List<Transform> toRotate = new List<Transform> { };
    public Vector3 rotationalVelocity = new Vector3(0, 4, 0);
    //Run when the attached button is clicked
    public bool attachToButton = true;
    // Start is called before the first frame update
    void Start() {
        if (attachToButton) {
            var btn = GetComponent<Button>();
            if (btn != null)
                btn.OnClickAsObservable().Subscribe(x => Run()).AddTo(this);
        }
    }
    void Run() {
        // For each MeshRenderer, checks its own transform and then its ancestors. It keeps the one
        // whose subtree holds the most MeshRenderers, and among ties the last one in that
        // sequence.
        var roots = FindObjectsOfType<MeshRenderer>()
            .Select(x => x.transform)
            .Select(x => (new[] { x }).Concat(x.GetAncestors()).Select(y => UniRx.Tuple.Create(y, y.GetComponentsInChildren<MeshRenderer>())))
            .SelectMany(x =>
                x.Max(y => y.Item2.Length) is var max &&
                x.LastOrDefault(y => y.Item2.Length == max) is var z && z != null ? new[] { z.Item1 } : Enumerable.Empty<Transform>());

        // Repeated runs add to the list. Distinct removes roots found again, and destroyed
        // transforms are dropped.
        toRotate = toRotate.Concat(roots).Distinct().Where(x => x != null && x.gameObject != null).ToList();
    }
    // Update is called once per frame
    void Update() {
        foreach (var root in toRotate) {
            if (root == null)
                continue;
            // Rotation is per frame and is scaled by timeScale, so a timeScale of 0 stops it. The
            // default (0, 4, 0) turns each root 4° about its local Y each frame.
            root.localRotation *= Quaternion.Euler(rotationalVelocity * Time.timeScale);
        }
    }
}
