// Stand-in for UnityEngine's plain assets: TextAsset, AudioClip, AudioSource, AudioListener, Material, Shader, Font, Mesh.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] mBytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        public TextAsset(byte[] bytes) { mBytes = bytes ?? new byte[0]; name = ""; }
        public byte[] bytes => (byte[])mBytes.Clone();
        public string text
        {
            get
            {
                int skip = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(mBytes, skip, mBytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public class AudioClip : Object
    {
        public AudioClip() { name = ""; }
        public static AudioClip Blank(string name) => new AudioClip { name = name ?? "" };
        /// <summary>
        /// The length, the samples and the data are all empty in this stub, unlike Unity, where
        /// they come from the imported audio.
        /// </summary>
        public float length => 0f;
        public int samples => 0;
        public int channels => 1;
        public int frequency => 44100;
        public bool LoadAudioData() => true;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        /// <summary>
        /// Always false in this stub, and every Play, Stop and Pause method does nothing, unlike
        /// Unity, which plays the clip.
        /// </summary>
        public bool isPlaying => false;
        public void Play() { }
        public void Play(ulong delay) { }
        public void PlayDelayed(float delay) { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { }
        public void Pause() { }
        public void UnPause() { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> sFound = new Dictionary<string, Shader>();
        static readonly Dictionary<string, float> sFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Color> sColors = new Dictionary<string, Color>();
        static readonly Dictionary<string, Texture> sTextures = new Dictionary<string, Texture>();

        public Shader() { name = ""; }
        public bool isSupported => true;
        public int renderQueue => 2000;

        /// <summary>
        /// Any name other than null gives a shader here, created once and then reused, unlike
        /// Unity, which returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!sFound.TryGetValue(name, out s) || s == null) sFound[name] = s = new Shader { name = name };
            return s;
        }

        public static void SetGlobalFloat(string name, float value) { sFloats[name] = value; }
        public static float GetGlobalFloat(string name) { float v; return sFloats.TryGetValue(name, out v) ? v : 0f; }
        public static void SetGlobalInt(string name, int value) { sFloats[name] = value; }
        public static int GetGlobalInt(string name) => (int)GetGlobalFloat(name);
        public static void SetGlobalColor(string name, Color value) { sColors[name] = value; }
        public static Color GetGlobalColor(string name) { Color v; return sColors.TryGetValue(name, out v) ? v : Color.clear; }
        public static void SetGlobalTexture(string name, Texture value) { sTextures[name] = value; }
        public static Texture GetGlobalTexture(string name) { Texture v; return sTextures.TryGetValue(name, out v) ? v : null; }
        public static int PropertyToID(string name) => name == null ? 0 : name.GetHashCode();
    }

    public class Material : Object
    {
        Dictionary<string, float> mFloats = new Dictionary<string, float>();
        Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        HashSet<string> mKeywords = new HashSet<string>();
        int mOwner;

        void Own()
        {
            if (mOwner == m_InstanceID) return;
            mOwner = m_InstanceID;
            mFloats = new Dictionary<string, float>(mFloats); mColors = new Dictionary<string, Color>(mColors);
            mVectors = new Dictionary<string, Vector4>(mVectors); mTextures = new Dictionary<string, Texture>(mTextures);
            mKeywords = new HashSet<string>(mKeywords);
        }

        public Material() : this((Shader)null) { }
        public Material(Shader shader) { mOwner = m_InstanceID; this.shader = shader; name = ""; }
        public Material(Material source) : this(source.shader) { CopyPropertiesFromMaterial(source); name = source.name; }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public string[] shaderKeywords { get { return new List<string>(mKeywords).ToArray(); } set { Own(); mKeywords.Clear(); if (value != null) mKeywords.UnionWith(value); } }

        public void SetFloat(string name, float value) { Own(); mFloats[name] = value; }
        public float GetFloat(string name) { float v; return mFloats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInt(string name, int value) { Own(); mFloats[name] = value; }
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color value) { Own(); mColors[name] = value; }
        public Color GetColor(string name) { Color v; return mColors.TryGetValue(name, out v) ? v : (name == "_Color" ? Color.white : Color.clear); }
        public void SetVector(string name, Vector4 value) { Own(); mVectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return mVectors.TryGetValue(name, out v) ? v : Vector4.zero; }
        public void SetTexture(string name, Texture value) { Own(); mTextures[name] = value; }
        public Texture GetTexture(string name) { Texture v; return mTextures.TryGetValue(name, out v) ? v : null; }
        /// <summary>
        /// Here "_Color" and "_MainTex" always count, and any other name counts only once a value
        /// has been set for it, unlike Unity, which checks the properties the material's shader
        /// declares.
        /// </summary>
        public bool HasProperty(string name) => name == "_Color" || name == "_MainTex" || mFloats.ContainsKey(name) || mColors.ContainsKey(name) || mVectors.ContainsKey(name) || mTextures.ContainsKey(name);
        public void EnableKeyword(string k) { Own(); mKeywords.Add(k); }
        public void DisableKeyword(string k) { Own(); mKeywords.Remove(k); }
        public bool IsKeywordEnabled(string k) => mKeywords.Contains(k);
        public void CopyPropertiesFromMaterial(Material m)
        {
            if (m == null) return;
            Own();
            foreach (var p in m.mFloats) mFloats[p.Key] = p.Value;
            foreach (var p in m.mColors) mColors[p.Key] = p.Value;
            foreach (var p in m.mVectors) mVectors[p.Key] = p.Value;
            foreach (var p in m.mTextures) mTextures[p.Key] = p.Value;
            mKeywords.UnionWith(m.mKeywords);
            renderQueue = m.renderQueue; mainTextureOffset = m.mainTextureOffset; mainTextureScale = m.mainTextureScale;
        }
    }

    public class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name ?? ""; }
        public int fontSize => 14;
        public bool dynamic => true;
    }

    public class Mesh : Object
    {
        public Mesh() { name = ""; }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => vertices.Length;
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        /// <summary>
        /// Does nothing in this stub, so normals keep whatever was assigned, unlike Unity, which
        /// computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }
}
