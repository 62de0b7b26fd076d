/*
 * Builds new textures from a source texture: black silhouettes, partial alpha fades, grayscale
 * copies, a downsampled palette-reduced copy, and a mosaic made of one sample per cell. The
 * palette-reducing MakePixel first collects colors into palette and paletteRef through
 * InsertPalette. It then merges close colors by group until the requested count is reached and
 * records the group count in FinalCount. Most outputs are new RGBA32 textures without mipmaps that
 * use point filtering. The save-mode mosaic is the exception, because TextureColorsReducer
 * produces it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Tools.TextureOptimization;

public class PixelTool : Singleton<PixelTool>
{
    /// <summary>
    /// These are parallel lists: palette holds each collected color and paletteRef holds the number
    /// of pixels assigned to the same index.
    /// </summary>
    private List<Color32> palette = new List<Color32>();
    private List<int> paletteRef = new List<int>();

    /// <summary>
    /// Holds the number of merged color groups left after the most recent palette-reducing
    /// MakePixel call.
    /// </summary>
    private int _finalCount = 0;
    public int FinalCount
    {
        get { return _finalCount; }
    }

    public Texture2D MakePixelBlack(Texture2D origin)
    {
        Texture2D res = new Texture2D(origin.width, origin.height, TextureFormat.RGBA32, false);
        Color32[] originPixels = origin.GetPixels32();
        Color32[] pixels = new Color32[originPixels.Length];
        for (int i = 0; i < originPixels.Length; i++)
        {
            Color32 c = originPixels[i];
            // Any pixel with some opacity becomes opaque black, and fully transparent pixels stay
            // transparent.
            if (c.a != 0)
            {
                c = new Color32(0, 0, 0, 255);
            }
            else
            {
                c = new Color32(0, 0, 0, 0);
            }
            pixels[i] = c;
        }

        res.SetPixels32(pixels);
        res.Apply();
        res.filterMode = FilterMode.Point;

        return res;
    }
    public Texture2D MakePixelAlpha(Texture2D origin, float alphaRatio,List<int> state)
    {
        Texture2D res = new Texture2D(origin.width, origin.height, TextureFormat.RGBA32, false);
        Color32[] originPixels = origin.GetPixels32();
        Color32[] pixels = new Color32[originPixels.Length];
        for (int i = 0; i < originPixels.Length; i++)
        {
            Color32 c = originPixels[i];
            if (c.a != 0)
            {
                byte alpha = c.a;
                // state is indexed per pixel and is only read for pixels that are not transparent.
                // An entry of -1 scales alpha by alphaRatio, so alpha 200 with a ratio of 0.5
                // becomes 100.
                if (state[i] == -1)
                {
                    alpha = (byte)(c.a * alphaRatio);
                }
                c = new Color32(c.r, c.g, c.b, alpha);
            }
            pixels[i] = c;
        }

        res.SetPixels32(pixels);
        res.Apply();
        res.filterMode = FilterMode.Point;

        return res;
    }

    public Texture2D MakePixel(Texture2D origin, bool blackWhite)
    {
        Texture2D res = new Texture2D(origin.width, origin.height, TextureFormat.RGBA32, false);
        Color32[] originPixels = origin.GetPixels32();
        Color32[] pixels = new Color32[originPixels.Length];
        for (int i = 0; i < originPixels.Length; i++)
        {
            Color32 c = originPixels[i];
            if (blackWhite)
            {
                // The gray value uses Rec. 709 luma weights, so pure red (255,0,0) becomes 54.
                // Alpha drops to 90 percent, so 255 becomes 229.
                byte grayColor = (byte)(c.r * 0.2126f + c.g * 0.7152f + c.b * 0.0722f);
                byte alpha = (byte)(c.a * 0.9f);
                c = new Color32(grayColor, grayColor, grayColor, alpha);
            }
            pixels[i] = c;
        }

        res.SetPixels32(pixels);
        res.Apply();
        res.filterMode = FilterMode.Point;

        return res;
    }

    public Texture2D MakePixel(Texture2D origin, int size, float colorRatio, int colorMax, bool useCIEDE2000 = true, bool blackWhite = false)
    {
        palette.Clear();
        // Both lists are cleared together so their indices stay aligned for this call.
        paletteRef.Clear();
        // div fits the source inside a size×size square while keeping its aspect ratio. xa and ya
        // are the fraction of the output the image covers, and fx and fy are the centering
        // margins. For a 200×100 source with size 50: div=0.25, xa=1, ya=0.5, fx=0 and fy=0.25.
        float div = Mathf.Min((float)size / (float)origin.width, (float)size / (float)origin.height);
        int[] refs = new int[size * size];
        float xa = (origin.width * div) / size;
        float ya = (origin.height * div) / size;
        float fx = (1.0f - xa) / 2;
        float fy = (1.0f - ya) / 2;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float xt = (x + 0.5f) / size;
                float yt = (y + 0.5f) / size;
                Color32 srcColor = Color.white;
                // Cells outside the fitted area keep white. Cells inside remap their center into
                // 0..1 source coordinates for bilinear sampling.
                if ((xt >= fx && xt <= fx + xa) && (yt >= fy && yt <= fy + ya))
                {
                    srcColor = origin.GetPixelBilinear((xt - fx) / xa, (yt - fy) / ya);
                }
                // refs records the palette index of every output pixel so each pixel can be
                // recolored after merging.
                refs[x + y * size] = InsertPalette(srcColor);
            }
        }

        // colorMerge maps each palette index to the representative of its group, and every index
        // starts as its own representative.
        int[] colorMerge = new int[palette.Count];
        for (int i = 0; i < palette.Count; i++)
        {
            colorMerge[i] = i;
        }

        // Color number reducer
        int targetRemoveColor = Mathf.Min((int)(colorRatio * palette.Count), colorMax), restRemoveColor = (palette.Count - targetRemoveColor);
        // targetRemoveColor is the number of colors to keep, and restRemoveColor is the number of
        // merges still needed. With 40 colors, colorRatio 0.5 and colorMax 16, the method keeps 16
        // and performs 24 merges. colorMax must be positive because it is a divisor below.
        if (restRemoveColor > 0)
        {
            // Every unordered pair is listed, so n colors produce n(n-1)/2 entries.
            List<ColorDiff> diffList = new List<ColorDiff>();
            for (int i = 0; i < palette.Count; i++)
            {
                for (int j = i + 1; j < palette.Count; j++)
                {
                    double v = useCIEDE2000 ? CalcColorDiffCieDe2000(palette[i], palette[j]) : CalcColorDiff(palette[i], palette[j]);
                    diffList.Add(new ColorDiff(i, j, v));
                }
            }
            // Sorting in ascending order means the closest pairs are considered for merging first.
            diffList.Sort();
            foreach (ColorDiff cd in diffList)
            {
                // Pairs whose colors already share a representative are skipped.
                if (colorMerge[cd.index1] != colorMerge[cd.index2])
                {
                    int ref1 = paletteRef[colorMerge[cd.index1]], ref2 = paletteRef[colorMerge[cd.index2]];
                    // A merge happens only if the smaller group covers at most size*size/colorMax
                    // pixels; for a 64×64 output with colorMax 16, that limit is 256.
                    if (Mathf.Min(ref1, ref2) <= size * size / colorMax)
                    {
                        // The index with the smaller pixel count is absorbed, so the more common
                        // color survives as the representative.
                        int target = ref1 < ref2 ? cd.index1 : cd.index2;
                        int from = ref1 < ref2 ? cd.index2 : cd.index1;
                        int fromColorMerge = colorMerge[target];
                        // Every index that points to the absorbed group's representative is
                        // repointed, which keeps each group's members consistent.
                        for (int i = 0; i < colorMerge.Length; i++)
                        {
                            if (colorMerge[i] == fromColorMerge)
                            {
                                colorMerge[i] = colorMerge[from];
                            }
                        }

                        // The surviving representative now carries the combined pixel count, and
                        // later comparisons use that count.
                        paletteRef[colorMerge[from]] = ref1 + ref2;

                        restRemoveColor--;
                        if (restRemoveColor <= 0)
                            break;
                    }
                }
            }
        }

        // Counts the distinct representatives, which is the number of colors actually used.
        _finalCount = colorMerge.GroupBy(x => x).ToList().Count;
        Texture2D res = new Texture2D(size, size, TextureFormat.RGBA32, false);
        Color32[] pixels = new Color32[size * size];
        for (int i = 0; i < refs.Length; i++)
        {
            Color32 c = palette[colorMerge[refs[i]]];
            if (blackWhite)
            {
                // This grayscale step uses a plain RGB average, unlike the luma weights in the
                // other MakePixel overload.
                byte grayColor = (byte)((c.r + c.g + c.b) / 3f);
                c = new Color32(grayColor, grayColor, grayColor, c.a);
            }
            pixels[i] = c;
        }

        res.SetPixels32(pixels);
        res.Apply();
        res.filterMode = FilterMode.Point;

        return res;
    }

    /// <summary>
    /// Composites the color over white using its alpha and then makes it opaque. Alpha 0 gives pure
    /// white, and r=100 with a=128 gives 177. The color is assigned to the first palette entry
    /// within a distance of 1200, not the nearest one. A new entry is created only when no existing
    /// entry matches.
    /// </summary>
    private int InsertPalette(Color32 color)
    {
        color.r = (byte)(color.a / 255f * color.r + (255 - color.a));
        color.g = (byte)(color.a / 255f * color.g + (255 - color.a));
        color.b = (byte)(color.a / 255f * color.b + (255 - color.a));
        color.a = 255;
        for (int i = 0; i < palette.Count; i++)
        {
            if (CalcColorDiff(palette[i], color) <= 1200)
            {
                paletteRef[i]++;
                return i;
            }
        }
        palette.Add(color);
        paletteRef.Add(1);
        return palette.Count - 1;
    }

    /// <summary>
    /// Computes a weighted squared RGB distance with weights 2, 4 and 3. A difference of 10 in
    /// every channel gives 900, which falls under InsertPalette's 1200 threshold.
    /// </summary>
    private double CalcColorDiff(Color32 c1, Color32 c2)
    {
        return 2 * (c1.r - c2.r) * (c1.r - c2.r) + 4 * (c1.g - c2.g) * (c1.g - c2.g) + 3 * (c1.b - c2.b) * (c1.b - c2.b);
    }

    private double CalcColorDiffCieDe2000(Color32 c1, Color32 c2)
    {
        double kL = 1, kC = 1, kH = 1; // Now on CIEDE2000, no specific unit is set.
        LABColor lab1 = LABColor.FromColor((Color)c1), lab2 = LABColor.FromColor((Color)c2);
        // Refer to https://ja.wikipedia.org/wiki/%E8%89%B2%E5%B7%AE#CIEDE2000 .
        double lambda1 = System.Math.Sqrt(lab1.A * lab1.A + lab1.B * lab1.B), lambda2 = System.Math.Sqrt(lab2.A * lab2.A + lab2.B * lab2.B);
        double ave = (lambda1 + lambda2) / 2;
        double temp = ave * ave * ave, pow25_7 = temp * temp * ave; // To calculate ave^7.
        // pow25_7 first holds the mean chroma to the 7th power and is then reused for the
        // compensation factor that stretches a* on the next line.
        pow25_7 = (1 - System.Math.Sqrt(pow25_7 / (pow25_7 + 6103515625.0))) / 2;
        double aa1 = (1 + pow25_7) * lab1.A, aa2 = (1 + pow25_7) * lab2.A;
        double cc1 = System.Math.Sqrt(aa1 * aa1 + lab1.B * lab1.B), cc2 = System.Math.Sqrt(aa2 * aa2 + lab2.B * lab2.B);
        // Hue angles are shifted into the range 0 to 360 degrees.
        double h1 = (System.Math.Atan2(lab1.B, aa1) * Mathf.Rad2Deg + 360) % 360;
        double h2 = (System.Math.Atan2(lab2.B, aa2) * Mathf.Rad2Deg + 360) % 360;
        double deltaL = lab2.L - lab1.L, deltaC = cc2 - cc1;
        double diffH = System.Math.Abs(h1 - h2);
        double deltah;
        // The hue difference wraps across 360 degrees. For h1=350 and h2=10 it becomes 20, and
        // when either chroma is zero it is 0.
        if (cc1 * cc2 == 0)
            deltah = 0;
        else if (diffH <= 180)
            deltah = h2 - h1;
        else if (diffH > 180 && h2 <= h1)
            deltah = h2 - h1 + 360;
        else
            deltah = h2 - h1 - 360;

        double deltaH = 2 * System.Math.Sqrt(cc1 * cc2) * System.Math.Sin(Mathf.Deg2Rad * (deltah / 2));
        double lambdaL = (lab2.L + lab1.L) / 2;
        double heyshC = (cc1 + cc2) / 2;
        double heyshH;
        // The mean hue also wraps: 350 and 10 average to 0, not 180.
        if (cc1 * cc2 == 0)
            heyshH = 0;
        else if (diffH <= 180)
            heyshH = (h1 + h2) / 2;
        else if (diffH > 180 && h1 + h2 < 360)
            heyshH = (h1 + h2 + 360) / 2;
        else
            heyshH = (h1 + h2 - 360) / 2;

        // The following codes refer to https://ja.wikipedia.org/wiki/%E8%89%B2%E5%B7%AE#CIEDE2000 .
        double T = 1.0 - 0.17 * System.Math.Cos(Mathf.Deg2Rad * (heyshH - 30.0)) + 0.24 * System.Math.Cos(Mathf.Deg2Rad * (2.0 * heyshH)) + 0.32 * System.Math.Cos(Mathf.Deg2Rad * (3.0 * heyshH + 6.0)) - 0.20 * System.Math.Cos(Mathf.Deg2Rad * (4.0 * heyshH - 63.0));
        double ex = (heyshH - 275.0) / 25.0;
        ex *= ex;
        // deltaTheta peaks at 30 degrees for a mean hue of 275 and falls off on either side.
        double deltaTheta = 30 * System.Math.Exp(-ex);

        temp = heyshC * heyshC * heyshC;
        double pow25_7_2 = temp * temp * heyshC; // To calculate heyshC^7
        double RC = 2.0 * System.Math.Sqrt(pow25_7_2 / (pow25_7_2 + 6103515625.0)); // 6103515625 = 25^7
        double RT = -1 * System.Math.Sin(Mathf.Deg2Rad * (2.0 * deltaTheta)) * RC;

        double tempLambdaL = (lambdaL - 50) * (lambdaL - 50);
        double SL = 1 + 0.015 * tempLambdaL / System.Math.Sqrt(20 + tempLambdaL);
        double SC = 1 + 0.045 * heyshC;
        double SH = 1 + 0.015 * heyshC * T;
        // The lightness, chroma and hue terms are combined, and RT couples the chroma and hue
        // differences.
        return System.Math.Sqrt(System.Math.Pow(deltaL / (SL * kL), 2) + System.Math.Pow(deltaC / (SC * kC), 2) + System.Math.Pow(deltaH / (SH * kH), 2) + RT * (deltaC / (SC * kC)) * (deltaH / (SH * kH)));
    }

    public Texture2D MakeMosaic(Texture2D origin, int num, bool isSaveMode = false)
    {
        int maxValue = 50;
        Color32[] originPixels = origin.GetPixels32();

        // Clear Mosaic
        for (; origin.width % num != 0; num--)
        {

        }
        // The loop above first lowers num until it divides the width, so width 100 with num 30
        // gives num 25 and a cell size of 4.
        int size = (int)Mathf.Floor(origin.width / num);

        // Fills num*num pixels from the bottom num*size rows; a taller origin's upper rows are left out.
        Texture2D res = new Texture2D(num, num, TextureFormat.RGBA32, false);
        Color32[] pixels = new Color32[num * num];
        int count = 0;
        for (int i = 0; i < originPixels.Length && count < pixels.Length; i++)
        {
            // A pixel is kept only if it is the bottom-left corner of its size×size cell, giving
            // one unaveraged sample per cell. With width 100 and size 4, index 404 is kept and
            // index 405 is skipped.
            if (i == GetCorner(i, size, num))
            {
                Color32 color = originPixels[i];
                count = count + 1;
                pixels[count - 1] = color;
            }
        }

        // In save mode the image is passed to TextureColorsReducer with a limit of 50 colors, and
        // the filter mode is not set here.
        if (isSaveMode)
        {
            res.SetPixels32(pixels);
            res.Apply();
            Texture2D final = TextureColorsReducer.Process(res, maxValue);
            return final;
        }
        else
        {
            res.SetPixels32(pixels);
            res.Apply();
            res.filterMode = FilterMode.Point;
            return res;
        }
    }

    Color MakeMosaicColor(Color32[] colorful, int index, int size, int num)
    {
        int count = 0;
        float r = 0.0f, g = 0.0f, b = 0.0f;
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                Color32 color = colorful[index + (i * num) * size + j];
                r = r + color.r;
                g = g + color.g;
                b = b + color.b;
                count = count + 1;
            }
        }
        Color32 res = new Color32((byte)(r / count), (byte)(g / count), (byte)(b / count), 255);
        return res;
    }
    bool isSameColor(Color c1, Color c2)
    {
        return c1.r == c2.r && c1.g == c2.g && c1.b == c2.b && c1.a == c2.a;
    }

    Color32 ChangeToSafeColor(Color32 color, int factor)
    {
        byte r = (byte)(Mathf.Round(color.r / factor) * factor); // red
        byte g = (byte)(Mathf.Round(color.g / factor) * factor); // green
        byte b = (byte)(Mathf.Round(color.b / factor) * factor); // blue
        byte a = color.a; // alpha
        return new Color32(r, g, b, a);
    }

    double FixSizeIndex(int index, double size)
    {
        //修正Index
        return ((int)(index / size) * size);
    }

    /// <summary>
    /// Snaps the column down to a multiple of size and the row down to a multiple of size, using
    /// size*num as the row length. It returns the flat index of the cell's first pixel.
    /// </summary>
    int GetCorner(double index, double size, double num)
    {
        //判斷Corner
        double sizeCell = (size * num);
        double result = ((int)(index / size) * size);
        result = FixSizeIndex((int)(result / sizeCell), size) * sizeCell + result % sizeCell;
        return (int)result;
    }
    /// <summary>
    /// Holds one pair of palette indices and their color difference, so the pair list can be
    /// sorted.
    /// </summary>
    private class ColorDiff : System.IComparable<ColorDiff>
    {
        public int index1, index2;
        public double diff;
        public ColorDiff(int idx1, int idx2, double df)
        {
            index1 = idx1;
            index2 = idx2;
            diff = df;
        }
        public int CompareTo(ColorDiff obj)
        {
            // Ascending diff order is all the merge loop relies on.
            return diff.CompareTo(obj.diff);
        }
    }
}
