/*
 * Caches textures by key on a singleton and offers two colour helpers. One lists the distinct
 * colours of a texture; the other turns a colour list into grey equivalents of the same length.
 */
using System.Collections.Generic;
using UnityEngine;

public class TexturePool : Singleton<TexturePool>
{
    Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

    public Texture2D GetTexture(string key)
    {
        Texture2D tex;
        // A texture destroyed after caching compares equal to null, so it reads as a miss though
        // its key stays in the table.
        if (textures.TryGetValue(key, out tex) && tex != null)
        {
            return tex;
        }
        return null;
    }

    public void AddTexture(string key, Texture2D tex)
    {
        textures[key] = tex;
    }

    // The distinct opaque colours of the texture, in the order they first appear.
    public List<Color> CollectTextureColors(Texture2D texture)
    {
        List<Color> colors = new List<Color>();
        HashSet<Color> seen = new HashSet<Color>();
        // GetPixels needs a readable texture; colours are deduplicated by exact component
        // equality, so two nearly equal shades both appear.
        Color[] pixels = texture.GetPixels();
        for (int i = 0; i < pixels.Length; i++)
        {
            // Any alpha above zero counts, so half-transparent pixels are kept as well.
            if (pixels[i].a != 0 && seen.Add(pixels[i]))
            {
                colors.Add(pixels[i]);
            }
        }
        return colors;
    }

    public List<Color> CollectBlackAndWhite(List<Color> colors)
    {
        List<Color> grays = new List<Color>();
        for (int i = 0; i < colors.Count; i++)
        {
            Color c = colors[i];
            // These are the Rec. 601 luma weights: pure red gives 0.299 and white gives 1.0, while
            // the input alpha is carried over unchanged.
            float gray = c.r * 0.299f + c.g * 0.587f + c.b * 0.114f;
            grays.Add(new Color(gray, gray, gray, c.a));
        }
        return grays;
    }
}
