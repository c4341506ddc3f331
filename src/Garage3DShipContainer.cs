/*
 * Rebuilds a row of 3D ship models from the user's saved model specifications. Reload destroys the
 * previous ship objects and then, for each specification in order, instantiates the obj prefab. It
 * adds a ModelSegment and a glow tracker wired to the fade and glow materials, then places the
 * copy under this transform. Finally it loads the specification into it. modelSpecifications and
 * ships are filled together, so the same index refers to the same ship in both lists.
 */
using System.Collections.Generic;
using System.Linq;
using MyLego;
using MyLego.OpenGL;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreLinq;

public class Garage3DShipContainer : MonoBehaviour
{
    public List<ModelSpecification> modelSpecifications = new List<ModelSpecification>();
    public List<GameObject> ships = new List<GameObject>();
    public GameObject obj;

    public Material m_fadeMaterial;
    public Material m_glowMaterial;

    public void Reload()
    {
        modelSpecifications.Clear();
        var children = gameObject.GetComponentsInChildren<Transform>();
        // Destroy takes effect at the end of the frame, so the old ships still exist while the new
        // ones are created.
        ships.ForEach(Destroy);
        ships.Clear();
        var i = 0;
        foreach(var spec in GameStateManager.instance.specificationsManager.userModelSpecifications)
        {
            modelSpecifications.Add(spec);
            var shipContainer = Instantiate(obj);
            
            var component = shipContainer.AddComponent<ModelSegment>();
            var glowTracker = shipContainer.AddComponent<ModelSegmentGlowTracker>();
            glowTracker.modelRoot = component;
            glowTracker.fadeMaterial = m_fadeMaterial;
            glowTracker.glowMaterial = m_glowMaterial;
            shipContainer.transform.parent = transform;
            // Ships are spaced one unit apart along local x, so the third specification (i = 2)
            // sits at x = 2.
            shipContainer.transform.localPosition = Vector3.right * i;
            ships.Add(shipContainer);
            
            component.LoadSpecification(spec);
            
            // The box colliders exist only around the ReCenter call on the model's first child and
            // are destroyed right after it.
            var boxCols = component.GetComponentsInChildren<MeshRenderer>().Select(x => x.gameObject.AddComponent<BoxCollider>()).ToArray();
            ModelRecenter.ReCenter(component.gameObject.transform.GetChild(0), ModelRecenter.CenterMode.Minimum, true);
            boxCols.ForEach(x => Destroy(x));

            i++;
        }
    }
}
