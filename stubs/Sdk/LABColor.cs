// Stand-in for the LABColor helper bundled with a pixel-art asset: CIELAB (D65) from an sRGB Color.
using System;
using UnityEngine;

public struct LABColor
{
    public float L;
    public float A;
    public float B;

    public LABColor(float l, float a, float b)
    {
        L = l;
        A = a;
        B = b;
    }

    public static LABColor FromColor(Color c)
    {
        double r = Linear(c.r), g = Linear(c.g), b = Linear(c.b);
        double x = (0.4124564 * r + 0.3575761 * g + 0.1804375 * b) / 0.95047;
        double y = (0.2126729 * r + 0.7151522 * g + 0.0721750 * b) / 1.00000;
        double z = (0.0193339 * r + 0.1191920 * g + 0.9503041 * b) / 1.08883;
        double fx = F(x), fy = F(y), fz = F(z);
        return new LABColor((float)(116 * fy - 16), (float)(500 * (fx - fy)), (float)(200 * (fy - fz)));
    }

    static double Linear(float v)
    {
        double c = Math.Min(1.0, Math.Max(0.0, v));
        return c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
    }

    static double F(double t)
    {
        const double e = 216.0 / 24389.0, k = 24389.0 / 27.0;
        return t > e ? Math.Pow(t, 1.0 / 3.0) : (k * t + 16) / 116.0;
    }

    public override string ToString()
    {
        return string.Format("LAB({0:0.##}, {1:0.##}, {2:0.##})", L, A, B);
    }
}
