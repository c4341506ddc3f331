/*
 * Tracks whether the hangar door is open by hiding the upper door panel when it opens and showing
 * it when it closes. Hangar reads IsOpen and calls Open and Close around arrivals and departures.
 */
using UnityEngine;

public class HangarDoor : MonoBehaviour
{
    public Transform _upperDoor;
    public Transform _lowerDoor;
    public bool IsOpen { get; private set; }
    private bool _animating = false;
    private float _animationProgress = 0;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Open(bool animated = true)
    {

        // Only the upper panel is switched; the lower door is left as it is.
        _upperDoor.gameObject.SetActive(false);

        IsOpen = true;
    }

    public void Close()
    {
        _upperDoor.gameObject.SetActive(true);

        IsOpen = false;
    }

    public void ToggleDoors()
    {
        if (IsOpen)
        {
            Close();
        }
        else
        {
            Open();
        }
    }
}
