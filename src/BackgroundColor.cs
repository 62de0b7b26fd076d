/*
 * Fades a camera's clear colour to a target over duration seconds. PlayAnimation starts from the
 * camera's current colour and Update lerps each frame until it reaches the target. StopAnimation
 * and ResetBackgroundColor set a colour at once, and GetBgColor turns a hex string into a Color.
 */
using System;
using UnityEngine;

// Moves the 3D background (the camera's clear colour) to the picture's colour.
public class BackgroundColor : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public float duration = 1f;

    public Color targetColor { get; private set; }

    Camera bgCamera;
    Color startColor;
    float time;
    bool playing;

    void Awake()
    {
        // Uses a Camera on the same object, otherwise Camera.main as found at Awake time.
        bgCamera = GetComponent<Camera>();
        if (bgCamera == null)
        {
            bgCamera = Camera.main;
        }
        targetColor = defaultColor;
    }

    public Color GetBgColor(string hex)
    {
        if (!string.IsNullOrEmpty(hex))
        {
            hex = hex.Trim().TrimStart('#');
            try
            {
                if (hex.Length == 6 || hex.Length == 8)
                {
                    // Six digits get an opaque alpha appended, e.g. 'FF8000' becomes 0xFF8000FF,
                    // read as red 255, green 128, blue 0, alpha 255. Bad digits or other lengths
                    // give white.
                    uint v = Convert.ToUInt32(hex, 16);
                    if (hex.Length == 6)
                    {
                        v = (v << 8) | 0xFF;
                    }
                    return new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
                }
            }
            catch (FormatException)
            {
            }
        }
        return Color.white;
    }

    public void PlayAnimation(Color color)
    {
        targetColor = color;
        startColor = bgCamera != null ? bgCamera.backgroundColor : defaultColor;
        time = 0f;
        playing = true;
    }

    public void StopAnimation(Color color)
    {
        playing = false;
        targetColor = color;
        SetColor(color);
    }

    public void ResetBackgroundColor()
    {
        playing = false;
        targetColor = defaultColor;
        SetColor(defaultColor);
    }

    void Update()
    {
        if (!playing)
        {
            return;
        }
        time += Time.deltaTime;
        // A zero or negative duration jumps straight to the target.
        float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
        SetColor(Color.Lerp(startColor, targetColor, t));
        if (t >= 1f)
        {
            playing = false;
        }
    }

    void SetColor(Color color)
    {
        if (bgCamera != null)
        {
            bgCamera.backgroundColor = color;
        }
    }
}
