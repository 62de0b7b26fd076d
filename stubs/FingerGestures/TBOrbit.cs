// Stand-in for FingerGestures' toolbox TBOrbit (as this game modified it): orbits its camera around target each LateUpdate.
// Distance = initialDistance minus the TBPinchZoom zoom amount on the same object, kept within [minDistance, maxDistance].
// OnDrag (from a DragRecognizer whose message is "OnDrag") turns the ideal yaw and pitch; isAutoYawing turns the yaw by itself.
using UnityEngine;

public class TBOrbit : MonoBehaviour
{
    // Property (not a field) so that scene placeholders leave it unset.
    public Transform target { get; set; }
    public float initialDistance = 10f;
    public float minDistance = 1f;
    public float maxDistance = 30f;
    public float centerDistance;
    public float yawSensitivity = 45f;
    public float pitchSensitivity = 45f;
    public float minPitch = -80f;
    public float maxPitch = 80f;
    public float autoYawSpeed = 20f;
    public bool smoothMotion = true;
    public float smoothOrbitSpeed = 4f;
    public bool smoothPanning = true;
    public float smoothPanningSpeed = 8f;
    public bool OnlyRotateWhenDragStartsOnObject;
    public bool isAutoYawing;
    public bool IsFinish;
    public bool isPlayAnim;

    public float Distance { get; private set; }
    public float IdealDistance { get; private set; }
    public float Yaw { get; private set; }
    public float Pitch { get; private set; }
    public float IdealYaw { get; set; }
    public float IdealPitch { get; set; }
    public Vector3 PanOffset { get; private set; }
    public Vector3 IdealPanOffset { get; set; }
    // True while a drag is turning the camera.
    public bool IsMoving { get; private set; }

    bool rotating;

    public void Reset() { Reset(false); }

    // Back to the initial pose (yaw, pitch, pan 0, full distance); immediate snaps the camera there now.
    public void Reset(bool immediate)
    {
        IdealYaw = 0; IdealPitch = 0; IdealPanOffset = Vector3.zero;
        TBPinchZoom zoom = GetComponent<TBPinchZoom>();
        if (immediate)
        {
            Yaw = 0; Pitch = 0; PanOffset = Vector3.zero;
            if (zoom != null) zoom.Snap();
            Place();
        }
    }

    public void ReCenter() { IdealPanOffset = Vector3.zero; }

    void OnDrag(DragGesture gesture)
    {
        if (!enabled || isPlayAnim) return;
        if (gesture.State == GestureRecognitionState.Started)
        {
            rotating = gesture.Recognizer != null && Time.time >= TBPinchZoom.nextDragTime && (!OnlyRotateWhenDragStartsOnObject || StartsOnTarget(gesture.StartPosition));
            IsMoving = rotating;
        }
        if (!rotating) return;
        if (gesture.State == GestureRecognitionState.Ended || gesture.State == GestureRecognitionState.Failed)
        {
            rotating = false; IsMoving = false;
            return;
        }
        float cm = 2.54f / (Screen.dpi > 0 ? Screen.dpi : 160f);
        IdealYaw += gesture.DeltaMove.x * cm * yawSensitivity;
        IdealPitch = Mathf.Clamp(IdealPitch - gesture.DeltaMove.y * cm * pitchSensitivity, minPitch, maxPitch);
    }

    bool StartsOnTarget(Vector2 screenPos)
    {
        Camera cam = GetComponent<Camera>();
        RaycastHit hit;
        if (cam == null || target == null || !Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, Mathf.Infinity)) return false;
        for (Transform t = hit.transform; t != null; t = t.parent)
            if (t == target) return true;
        return false;
    }

    void LateUpdate()
    {
        if (isAutoYawing && !rotating) IdealYaw += autoYawSpeed * Time.deltaTime;
        float t = smoothMotion ? Mathf.Clamp01(smoothOrbitSpeed * Time.deltaTime) : 1f;
        Yaw = Mathf.Lerp(Yaw, IdealYaw, t);
        Pitch = Mathf.Lerp(Pitch, IdealPitch, t);
        float p = smoothPanning ? Mathf.Clamp01(smoothPanningSpeed * Time.deltaTime) : 1f;
        PanOffset = PanOffset + (IdealPanOffset - PanOffset) * p;
        Place();
    }

    void Place()
    {
        TBPinchZoom zoom = GetComponent<TBPinchZoom>();
        IdealDistance = Mathf.Min(maxDistance, Mathf.Max(minDistance, initialDistance - (zoom != null ? zoom.ZoomAmount : 0f)));
        Distance = IdealDistance;
        if (target == null || target == transform || target.IsChildOf(transform)) return;
        transform.rotation = Quaternion.Euler(Pitch, Yaw, 0);
        transform.position = target.position + PanOffset - Distance * transform.forward;
    }
}
