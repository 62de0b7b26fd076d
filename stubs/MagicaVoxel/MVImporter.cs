// Stand-in for the MagicaVoxel importer (MVImporter): parses .vox (SIZE, XYZI, RGBA), or makes a model of a saved photo, and builds one "Voxel (x, y, z)" object per voxel.
// MagicaVoxel is z-up: a .vox voxel (x, y, z) becomes game voxel (x, z, y), so vox.sizeY is the height; each voxel's local
// position is (x - sizeX / 2 + 0.5, y - sizeY / 2 + 0.5, z - sizeZ / 2 + 0.5), the model's box centred on its object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class MVImporter
{
    static MVImporter sInstance;
    public static MVImporter Instance { get { return sInstance ?? (sInstance = new MVImporter()); } }

    public Material initMat;
    public GameObject voxelPrefab;
    public List<int> usedPallate = new List<int>();
    public int[] colorCountArray = new int[256];
    public Dictionary<string, GameObject> allVox = new Dictionary<string, GameObject>();
    public Dictionary<int, Material> allMat = new Dictionary<int, Material>();
    public Dictionary<int, Material> allColorMat = new Dictionary<int, Material>();

    public static string VoxelName(int x, int y, int z) { return string.Format("Voxel ({0}, {1}, {2})", x, y, z); }

    // Moves every built voxel into pool (inactive), destroys it and empties the tables.
    public void ClearData(Transform pool)
    {
        foreach (GameObject go in allVox.Values)
        {
            if (go == null) continue;
            go.SetActive(false);
            go.transform.SetParent(pool);
            Object.Destroy(go);
        }
        allVox.Clear();
        usedPallate.Clear();
        Array.Clear(colorCountArray, 0, colorCountArray.Length);
        allMat.Clear();
        allColorMat.Clear();
    }

    public static MVMainChunk Parse(byte[] data)
    {
        var main = new MVMainChunk();
        using (var br = new BinaryReader(new MemoryStream(data)))
        {
            if (data.Length < 8 || Encoding.ASCII.GetString(br.ReadBytes(4)) != "VOX ") throw new InvalidDataException("not a .vox file");
            br.ReadInt32();
            int sx = 0, sy = 0, sz = 0;
            List<byte[]> raw = null;
            while (br.BaseStream.Position + 12 <= data.Length)
            {
                string id = Encoding.ASCII.GetString(br.ReadBytes(4));
                int content = br.ReadInt32();
                int children = br.ReadInt32();
                if (id == "MAIN") { br.BaseStream.Position += content; continue; }
                long end = br.BaseStream.Position + content + children;
                if (id == "SIZE" && raw == null)
                {
                    sx = br.ReadInt32(); sy = br.ReadInt32(); sz = br.ReadInt32();
                }
                else if (id == "XYZI" && raw == null)
                {
                    int n = br.ReadInt32();
                    raw = new List<byte[]>(n);
                    for (int i = 0; i < n; i++) raw.Add(br.ReadBytes(4));
                }
                else if (id == "RGBA")
                {
                    for (int i = 0; i < 255; i++) main.palatte[i + 1] = ToColor(br.ReadUInt32());
                }
                br.BaseStream.Position = end;
            }
            main.sizeX = sx; main.sizeY = sz; main.sizeZ = sy;
            main.voxelChunk.voxels = new byte[sx, sz, sy];
            if (raw != null)
                foreach (byte[] v in raw)
                    if (v[0] < sx && v[1] < sy && v[2] < sz) main.voxelChunk.voxels[v[0], v[2], v[1]] = v[3];
        }
        return main;
    }

    // A photo as a model: one voxel per opaque pixel in a single layer facing the camera (x right, image rows upward, z = 0),
    // each colour of the photo a palette entry in the order first met (the saved mosaic has few colours).
    public static MVMainChunk FromPhoto(byte[] image)
    {
        var tex = new Texture2D(2, 2);
        tex.LoadImage(image);
        var main = new MVMainChunk { sizeX = tex.width, sizeY = tex.height, sizeZ = 1 };
        main.voxelChunk.voxels = new byte[tex.width, tex.height, 1];
        var index = new Dictionary<Color32, byte>();
        Color32[] pixels = tex.GetPixels32();
        for (int y = 0; y < tex.height; y++)
            for (int x = 0; x < tex.width; x++)
            {
                Color32 c = pixels[x + y * tex.width];
                if (c.a == 0) continue;
                c.a = 255;
                byte k;
                if (!index.TryGetValue(c, out k))
                {
                    index[c] = k = (byte)(index.Count + 1);
                    main.palatte[k] = c;
                }
                main.voxelChunk.voxels[x, y, 0] = k;
            }
        return main;
    }

    // Replaces model's voxel children with one object per voxel of model.vox and refills the tables.
    public void Build(MVVoxModel model)
    {
        Transform root = model.transform;
        var old = new List<GameObject>();
        for (int i = 0; i < root.childCount; i++)
            if (root.GetChild(i).GetComponent<MVVoxModelVoxel>() != null) old.Add(root.GetChild(i).gameObject);
        foreach (GameObject go in old) { go.SetActive(false); go.transform.SetParent(null); Object.Destroy(go); }
        allVox.Clear(); usedPallate.Clear(); allMat.Clear(); allColorMat.Clear();
        Array.Clear(colorCountArray, 0, colorCountArray.Length);

        MVMainChunk vox = model.vox;
        byte[,,] cells = vox.voxelChunk.voxels;
        for (int x = 0; x < vox.sizeX; x++)
            for (int y = 0; y < vox.sizeY; y++)
                for (int z = 0; z < vox.sizeZ; z++)
                    colorCountArray[cells[x, y, z]]++;
        colorCountArray[0] = 0;
        for (int c = 1; c < 256; c++)
        {
            if (colorCountArray[c] == 0) continue;
            int k = usedPallate.Count;
            usedPallate.Add(c);
            var mix = new Material(Shader.Find("self/MixTexture")) { name = "Mix" + c };
            mix.SetColor("_Color", vox.palatte[c]);
            mix.SetFloat("_Select", 0);
            mix.SetFloat("_Number", k + 1);
            allMat[k] = mix;
            var plain = model.voxMaterial != null ? new Material(model.voxMaterial) : new Material(Shader.Find("Standard"));
            plain.name = "Color" + c;
            plain.color = vox.palatte[c];
            allColorMat[k] = plain;
        }

        Material start = initMat != null ? initMat : allMat.Count > 0 ? allMat[0] : null;
        for (int x = 0; x < vox.sizeX; x++)
            for (int y = 0; y < vox.sizeY; y++)
                for (int z = 0; z < vox.sizeZ; z++)
                {
                    byte c = cells[x, y, z];
                    if (c == 0) continue;
                    GameObject go = voxelPrefab != null ? Object.Instantiate(voxelPrefab) : new GameObject();
                    go.name = VoxelName(x, y, z);
                    go.layer = model.gameObject.layer;
                    go.transform.SetParent(root);
                    go.transform.localPosition = new Vector3(x - vox.sizeX / 2f + 0.5f, y - vox.sizeY / 2f + 0.5f, z - vox.sizeZ / 2f + 0.5f);
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    BoxCollider box = go.GetComponent<BoxCollider>();
                    if (box == null) box = go.AddComponent<BoxCollider>();
                    box.center = Vector3.zero;
                    box.size = Vector3.one;
                    Renderer ren = go.GetComponent<Renderer>();
                    if (ren == null) ren = go.AddComponent<MeshRenderer>();
                    ren.material = start;
                    MVVoxModelVoxel mv = go.GetComponent<MVVoxModelVoxel>();
                    if (mv == null) mv = go.AddComponent<MVVoxModelVoxel>();
                    mv.voxel = new MVVoxel((byte)x, (byte)y, (byte)z, c);
                    if (!go.activeSelf) go.SetActive(true);
                    allVox[go.name] = go;
                }
    }

    static Color ToColor(uint abgr)
    {
        return new Color((abgr & 0xff) / 255f, ((abgr >> 8) & 0xff) / 255f, ((abgr >> 16) & 0xff) / 255f, ((abgr >> 24) & 0xff) / 255f);
    }

    // MagicaVoxel's default palette: index 0 empty, 1-215 the 6x6x6 cube (red slowest, descending, black left out),
    // then ten-step ramps of red, green, blue and grey.
    public static Color[] DefaultPalette()
    {
        var p = new Color[256];
        p[0] = new Color(0, 0, 0, 0);
        int i = 1;
        for (int r = 5; r >= 0; r--)
            for (int g = 5; g >= 0; g--)
                for (int b = 5; b >= 0; b--)
                    if (r + g + b > 0) p[i++] = new Color(r * 0.2f, g * 0.2f, b * 0.2f, 1);
        int[] ramp = { 0xee, 0xdd, 0xbb, 0xaa, 0x88, 0x77, 0x55, 0x44, 0x22, 0x11 };
        for (int ch = 0; ch < 4; ch++)
            foreach (int v in ramp)
            {
                float f = v / 255f;
                p[i++] = ch == 0 ? new Color(f, 0, 0, 1) : ch == 1 ? new Color(0, f, 0, 1) : ch == 2 ? new Color(0, 0, f, 1) : new Color(f, f, f, 1);
            }
        return p;
    }
}
