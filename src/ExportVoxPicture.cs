/*
 * Loads voxel models, stands each on a ground plane and renders a still image of it to a PNG.
 * Setting isStart starts a batch: Update clears the flag so the coroutine starts only once, and
 * LoadVoxRoutine loads each file in filePath, then calls AddPlane and CaptureStillImg.
 * LoadSingleVox loads one model and keeps its name so TakeAPhoto can shoot it later. Both paths
 * read the sizes of the last loaded model from voxModel.vox.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ExportVoxPicture : MonoBehaviour
{
	public Transform objPools;
	public MVVoxModel voxModel;

	public GameObject planeObject;
	public string filePath;
	public string exportPath;
	public bool isStart;
	string voxName = string.Empty;
	string singleVoxName = string.Empty;

	float initialDistance;

	void Start ()
	{



	}

	void Update ()
	{
		if (isStart)
		{
			isStart = false;
			
			StartCoroutine(LoadVoxRoutine(filePath));
		}
	}

	public IEnumerator LoadVoxRoutine (string filePath)
	{
		if (Directory.Exists (filePath)) {
			var files = Directory.GetFiles (filePath);
			for (int i = 0; i < files.Length; i++)
			{
				var file = files [i];
				if(file.EndsWith(".meta"))
				{
					continue;
				}

				// Maps the asset path to the name LoadVOXFile takes. For example, with filePath
				// "Res", the file "Res\castle.vox.bytes" becomes "Model\castle.vox".
				var modelPath = file.Replace(filePath, "Model").Replace(".bytes", string.Empty);
				Debug.Log(" --" + modelPath);

				yield return StartCoroutine (voxModel.LoadVOXFile (modelPath));

				AddPlane ();
				yield return StartCoroutine(CaptureStillImg(Path.GetFileNameWithoutExtension(file)));
			}
		}

		Debug.Log(" --finish");
		// Runs even when filePath is not a directory, so loaded models are cleared after every
		// batch.
		MVImporter.Instance.ClearData(objPools);
	}

	public void LoadSingleVox(string fileName)
	{
		MVImporter.Instance.ClearData(objPools);
		singleVoxName = fileName;

		StartCoroutine(Load(fileName));
	}

	public IEnumerator Load(string fileName)
	{
		yield return StartCoroutine (voxModel.LoadVOXFile ("Model\\" + fileName));
		
		AddPlane ();
	}

	public void TakeAPhoto(string pos)
	{
		var strPos = pos.Split(',');
		var x = int.Parse(strPos[0]);
		var y = int.Parse(strPos[1]);
		
		// Strips two extensions, so "castle.vox.bytes" gives "castle". x sets the camera pitch and
		// y sets the model yaw.
		StartCoroutine(CaptureStillImg(Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(singleVoxName)), x, y));
	}
	
	IEnumerator CaptureStillImg(string name, float x = 28, float y = 40)
	{
		Debug.Log(" --take a photo!!!");
		CaptureStillImage.instance.fileName = string.Empty;
		CaptureStillImage.instance.gameObject.SetActive(true);
		var sizeX = voxModel.vox.sizeX;
		var sizeY = voxModel.vox.sizeY;
		var sizeZ = voxModel.vox.sizeZ;

		var pow_X = sizeX * sizeX;
		var pow_Y = sizeY * sizeY;
		var pow_Z = sizeZ * sizeZ;
		
		// Worked example: sizes 10, 40, 10 give 4 * sqrt(1800) ≈ 169.7. sqrt_XZ is 14 and 40 >
		// 19.6, so the tall branch adds sqrt(1600 - 2 * (100 - 100)) = 40, giving ≈ 209.7. The
		// camera then sits 1.2 times that, ≈ 251.7, back from the model.
		initialDistance = 4 * Mathf.Sqrt(pow_X + pow_Y + pow_Z);
		
		var pow_Max = Mathf.Max(Mathf.Max(pow_X, pow_Y), pow_Z);
		var pow_OtherMax = Mathf.Max(Mathf.Min(pow_X, pow_Y), Mathf.Min(pow_Y, pow_Z));
		var pow_Min = Mathf.Min(Mathf.Min(pow_X, pow_Y), pow_Z);
		var sqrt_XZ = (int)Mathf.Sqrt(pow_X + pow_Z);
		
		Debug.Log(pow_X + "|" + pow_Y + "|" + pow_Z + "|" + sqrt_XZ);
		
		if(sizeY > 1.4f * sqrt_XZ)
		{
			// pow_Min never exceeds pow_OtherMax, so the value under the root is at least pow_Max.
			initialDistance += Mathf.Sqrt(pow_Max - 2 * (pow_Min - pow_OtherMax));
		}
		else
		{
			initialDistance += 5;
		}
		
		CaptureStillImage.instance.Camera.backgroundColor = new Color(1, 1, 1, 1);
		
		
		voxModel.transform.rotation = Quaternion.Euler(0, y, 0);
		CaptureStillImage.instance.Camera.fieldOfView = 20;
		CaptureStillImage.instance.transform.eulerAngles = new Vector3(x, 0, 0);
		var pos = voxModel.transform.position - initialDistance * 1.2f * CaptureStillImage.instance.transform.forward;
		CaptureStillImage.instance.transform.position = pos;
		
		Shader.SetGlobalFloat("_MixValue", 1);
		CaptureStillImage.instance.capturedImagedName = exportPath + "\\" + "G" + name + ".png";
		CaptureStillImage.instance.captureStillImage = true;
		yield return null;
		CaptureStillImage.instance.Camera.Render();
		CaptureStillImage.instance.gameObject.SetActive(false);

		yield return null;
		voxModel.transform.rotation = Quaternion.Euler(0, 0, 0);
	}

	void AddPlane()
	{
		var sizeX = voxModel.vox.sizeX;
		var sizeY = voxModel.vox.sizeY;
		var sizeZ = voxModel.vox.sizeZ;
		
		// After parenting, the world position is set, not the local one. The plane sits 0.01 below
		// y = -sizeY/2, and its scale grows by 0.1 per voxel plus 0.2, so sizeX 20 gives 2.2.
		var tempPos = new Vector3(0, -(float)sizeY / 2 - 0.01f, 0);
		var tempScale = new Vector3(sizeX * 0.1f + 0.2f, 1, sizeZ * 0.1f + 0.2f);
		
		planeObject.transform.SetParent (voxModel.transform);
		planeObject.transform.position = tempPos;
		planeObject.transform.localScale = tempScale;
		planeObject.transform.rotation = Quaternion.Euler (0, 0, 0);
		planeObject.transform.SetAsLastSibling();
		
	}
}
