// Stand-in for the Unity "Logs Viewer" asset's Reporter: only its fpsText, from the virtual frame time.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public string fpsText = "";

    void Update()
    {
        float dt = Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : Time.deltaTime;
        fpsText = dt > 0f ? (1f / dt).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) : "";
    }
}
