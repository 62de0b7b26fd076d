// Stand-in for FingerGestures' toolbox TBPinchZoom (as this game modified it): a zoom amount that TBOrbit subtracts from its distance.
using UnityEngine;

public class TBPinchZoom : MonoBehaviour
{
    // Drags and zooms starting before this time are ignored (set just after a tap or long press).
    public static float nextDragTime;

    public float minZoomAmount = 0f;
    public float maxZoomAmount = 50f;
    public float SmoothSpeed = 4f;
    public float IdealZoomAmount { get; set; }
    public float ZoomAmount { get; set; }

    void Update()
    {
        float ideal = Mathf.Clamp(IdealZoomAmount, minZoomAmount, maxZoomAmount);
        ZoomAmount = SmoothSpeed > 0 ? Mathf.Lerp(ZoomAmount, ideal, SmoothSpeed * Time.deltaTime) : ideal;
        if (Mathf.Abs(ZoomAmount - ideal) < 0.01f) ZoomAmount = ideal;
    }

    public float zoomSpeed = 0.1f;

    // No pinch is delivered by the host today; kept so a PinchRecognizer ("OnPinch") on this object zooms.
    void OnPinch(PinchGesture gesture)
    {
        if (enabled && Time.time >= nextDragTime) IdealZoomAmount = Mathf.Clamp(IdealZoomAmount + gesture.Delta * zoomSpeed, minZoomAmount, maxZoomAmount);
    }

    public void Snap() { ZoomAmount = Mathf.Clamp(IdealZoomAmount, minZoomAmount, maxZoomAmount); }
}
