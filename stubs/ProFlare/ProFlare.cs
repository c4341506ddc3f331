// Stand-in for the ProFlares lens-flare component: only the global settings src/ sets (nothing is drawn).
using UnityEngine;

public class ProFlare : MonoBehaviour
{
    public float GlobalScale = 100f;
    public Color GlobalTintColor = new Color(1f, 1f, 1f, 1f);
}
