// Stand-in for the MagicaVoxel importer's MVVoxModel and MVVoxModelVoxel components (load a .vox from Resources and build its voxels).
using System.Collections;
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
        if (asset == null)
        {
            Debug.LogError("MVVoxModel: no .vox at Resources/" + p);
            vox = new MVMainChunk();
            MVImporter.Instance.Build(this);
            yield break;
        }
        vox = MVImporter.Parse(asset.bytes);
        MVImporter.Instance.Build(this);
        yield return null;
    }
}

public class MVVoxModelVoxel : MonoBehaviour
{
    public MVVoxel voxel;
}
