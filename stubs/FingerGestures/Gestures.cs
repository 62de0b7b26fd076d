// Stand-in for FingerGestures' gestures and recognizers: Gesture, TapGesture, LongPressGesture, DragGesture, PinchGesture, GestureRecognizer(<T>) and their recognizers.
using UnityEngine;

public enum GestureRecognitionState { Ready, Started, InProgress, Failed, Ended, Recognized = Ended }

public class Gesture
{
    public Vector2 Position;
    public Vector2 StartPosition;
    public GestureRecognitionState State = GestureRecognitionState.Ready;
    public GestureRecognizer Recognizer;
}

public class TapGesture : Gesture { public int Taps; }
public class LongPressGesture : Gesture { }
public class DragGesture : Gesture
{
    public Vector2 DeltaMove;
    public Vector2 TotalMove;
}
public class PinchGesture : Gesture { public float Delta; public float Gap; }

/// <summary>
/// Unlike FingerGestures, this recognizer reads no touches; gestures reach it only when
/// FingerGestures' Simulate* methods call Send.
/// </summary>
public abstract class GestureRecognizer : MonoBehaviour
{
    public string EventMessageName;
    // Property (not a field) so that scene placeholders leave it unset: null means this recognizer's own GameObject.
    public GameObject EventMessageTarget { get; set; }

    protected GestureRecognizer() { EventMessageName = "On" + GestureName; }
    protected abstract string GestureName { get; }

    void Awake() { FingerGestures.Register(this); }
    void OnDestroy() { FingerGestures.Unregister(this); }

    internal bool IsLive { get { return enabled && gameObject.activeInHierarchy; } }

    internal void Send(Gesture gesture)
    {
        GameObject target = EventMessageTarget != null ? EventMessageTarget : gameObject;
        if (!string.IsNullOrEmpty(EventMessageName)) target.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
    }
}

public abstract class GestureRecognizer<T> : GestureRecognizer where T : Gesture { }

public class TapRecognizer : GestureRecognizer<TapGesture> { protected override string GestureName { get { return "Tap"; } } }
public class LongPressRecognizer : GestureRecognizer<LongPressGesture> { protected override string GestureName { get { return "LongPress"; } } }
public class DragRecognizer : GestureRecognizer<DragGesture> { protected override string GestureName { get { return "Drag"; } } }
public class PinchRecognizer : GestureRecognizer<PinchGesture> { protected override string GestureName { get { return "Pinch"; } } }
