// Stand-in for FingerGestures' FingerGestures component; the host delivers touches through its static Simulate* methods.
// Delivery is synchronous: each Simulate* call sets Input.mousePosition and sends every message before it returns.
// Nothing is sent unless an enabled FingerGestures component sits on an active GameObject.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    static readonly List<FingerGestures> sInstances = new List<FingerGestures>();
    static readonly List<GestureRecognizer> sRecognizers = new List<GestureRecognizer>();
    public const int DragSteps = 5;

    void Awake() { if (!sInstances.Contains(this)) sInstances.Add(this); }
    void OnDestroy() { sInstances.Remove(this); }

    internal static void Register(GestureRecognizer r) { if (!sRecognizers.Contains(r)) sRecognizers.Add(r); }
    internal static void Unregister(GestureRecognizer r) { sRecognizers.Remove(r); }

    static bool Ready
    {
        get
        {
            sInstances.RemoveAll(f => f == null);
            return sInstances.Exists(f => f.enabled && f.gameObject.activeInHierarchy);
        }
    }

    static List<T> Active<T>() where T : GestureRecognizer
    {
        sRecognizers.RemoveAll(r => r == null);
        var list = new List<T>();
        foreach (GestureRecognizer r in sRecognizers)
            if (r is T t && t.IsLive) list.Add(t);
        return list;
    }

    public static void SimulateTap(Vector2 screenPos)
    {
        Input.SetMousePosition(screenPos);
        if (!Ready) return;
        foreach (TapRecognizer r in Active<TapRecognizer>())
            r.Send(new TapGesture { Position = screenPos, StartPosition = screenPos, State = GestureRecognitionState.Recognized, Recognizer = r, Taps = 1 });
    }

    public static void SimulateLongPress(Vector2 screenPos)
    {
        Input.SetMousePosition(screenPos);
        if (!Ready) return;
        foreach (LongPressRecognizer r in Active<LongPressRecognizer>())
            r.Send(new LongPressGesture { Position = screenPos, StartPosition = screenPos, State = GestureRecognitionState.Recognized, Recognizer = r });
    }

    // Started at from, InProgress at DragSteps evenly spaced points up to to, then Ended at to; only the recognizers live
    // at the start take part, each while it stays live.
    public static void SimulateDrag(Vector2 from, Vector2 to)
    {
        Input.SetMousePosition(from);
        if (!Ready) return;
        var gestures = new List<DragGesture>();
        foreach (DragRecognizer r in Active<DragRecognizer>())
            gestures.Add(new DragGesture { Position = from, StartPosition = from, Recognizer = r });
        for (int step = 0; step <= DragSteps + 1; step++)
        {
            Vector2 pos = step == 0 ? from : step > DragSteps ? to : from + (to - from) * ((float)step / DragSteps);
            Input.SetMousePosition(pos);
            foreach (DragGesture g in gestures)
            {
                if (!g.Recognizer.IsLive) continue;
                g.State = step == 0 ? GestureRecognitionState.Started : step > DragSteps ? GestureRecognitionState.Ended : GestureRecognitionState.InProgress;
                g.DeltaMove = pos - g.Position;
                g.Position = pos;
                g.TotalMove = pos - from;
                g.Recognizer.Send(g);
            }
        }
    }
}
