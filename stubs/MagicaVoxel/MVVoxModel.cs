// Stand-in for the MagicaVoxel importer's MVVoxModel and MVVoxModelVoxel components (load a .vox from Resources, or a saved photo work, and build its voxels).
using System.Collections;
using System.IO;
using UnityEngine;

public class MVVoxModel : MonoBehaviour
{
    public MVMainChunk vox;
    public Material voxMaterial;

    // path: a Resources path such as "Model/6001" ('\\' and a .vox/.bytes ending are accepted). Builds everything on the first step, then yields one frame.
    public IEnumerator LoadVOXFile(string path)
    {
        string p = (path ?? "").Replace('\\', '/');
        if (p.EndsWith(".vox") || p.EndsWith(".bytes")) p = p.Substring(0, p.LastIndexOf('.'));
        TextAsset asset = Resources.Load<TextAsset>(p);
        string photo = asset == null ? SavedPhoto(Path.GetFileName(p)) : null;
        if (asset == null && photo == null)
        {
            Debug.LogError("MVVoxModel: no .vox at Resources/" + p);
            vox = new MVMainChunk();
            MVImporter.Instance.Build(this);
            yield break;
        }
        vox = asset != null ? MVImporter.Parse(asset.bytes) : MVImporter.FromPhoto(File.ReadAllBytes(photo));
        MVImporter.Instance.Build(this);
        yield return null;
    }

    // A photo work the game saved (UICamera.SavePhoto): <persistentDataPath>/<name>.png or .jpg, or null.
    static string SavedPhoto(string name)
    {
        foreach (string ext in new[] { ".png", ".jpg" })
        {
            string file = Path.Combine(Application.persistentDataPath, name + ext);
            if (name.Length > 0 && File.Exists(file)) return file;
        }
        return null;
    }
}

public class MVVoxModelVoxel : MonoBehaviour
{
    public MVVoxel voxel;
}
