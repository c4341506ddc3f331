using UnityEngine;
using System.Linq;
public class ArrowBillboard : MonoBehaviour {

    Material blueCircle;
    Color colorAlpha;
    Material arrowMaterial;

    // Start is called before the first frame update
    void Start() {
        // The marker is a sibling whose name starts with "Connector Sprite"; without one, the
        // arrow keeps its own alpha.
        var connector = transform.parent.Cast<Transform>().FirstOrDefault(x => x.name.StartsWith("Connector Sprite"));
        if (connector != null)
            blueCircle = connector.gameObject.GetComponent<Renderer>().material;

        arrowMaterial = gameObject.GetComponent<Renderer>().material;
        // Only alpha is copied each frame; the arrow keeps its own RGB.
        colorAlpha = arrowMaterial.color;
    }

    //update the arrow transparency to match it's parent
    void Update() {
        if (blueCircle != null) {
            colorAlpha.a = blueCircle.color.a;
            arrowMaterial.color = colorAlpha;
        }
    }
}
