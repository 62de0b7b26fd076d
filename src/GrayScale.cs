/*
 * Camera image effect that draws each frame through a material built from GrayShader, passing
 * intensity as _Intensity.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class GrayScale : MonoBehaviour
{

    public Shader GrayShader;
    [Range(0, 1)]
    public float intensity = 0.5f;
    /// <summary>
    /// Because this field is static, all instances share one material, built from the GrayShader of
    /// whichever instance first reads the material property.
    /// </summary>
    static Material m_Material;

    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(GrayShader);
                m_Material.hideFlags = HideFlags.DontSave;
            }

            return m_Material;
        }
    }



    void Start()
    {
        // Disable if we don't support image effects
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
        }

        // Disable if the shader can't run on the users graphics card
        if (GrayShader == null || !material.shader.isSupported)
        {
            enabled = false;
        }
    }

    void Update()
    {
        intensity = Mathf.Clamp01(intensity);
        material.SetFloat("_Intensity", intensity);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, material);
    }


}
