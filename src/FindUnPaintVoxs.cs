/*
 * Checks whether every voxel of a loaded model can be seen from outside by sweeping a camera
 * around the target and raycasting toward each voxel. Each object hit first along a ray is
 * recorded in allVoxs, which carries state through one FindVoxel run and is cleared at its end.
 * Recorded voxels are then deactivated, and a shortfall against MVImporter.Instance.allVox is
 * logged as an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FindUnPaintVoxs : MonoBehaviour
{
	public Transform mCamera;
	public Transform mTarget;

	private float angleX_A = 0;
	private float angleX_B = 90;
	private float angleX_C = 180;
	private float angleX_D = 270;
	private float angleY_A = 0;
	private float angleY_B = 0;

	private RaycastHit raycastHit = new RaycastHit();
	private bool isEnd = false;
	private float startTime;

	List<GameObject> allVoxs = new List<GameObject>();
	
	// Use this for initialization
	void Start ()
	{
		
	}

	public IEnumerator FindVoxel(MVVoxModel voxModel, string voxName)
	{
		startTime = Time.realtimeSinceStartup;
		Debug.Log("StartTime : " + startTime);
		isEnd = false;

		var sizeX = voxModel.vox.sizeX;
		var sizeY = voxModel.vox.sizeY;
		var sizeZ = voxModel.vox.sizeZ;

		var initialDistance = 4 * Mathf.Sqrt(sizeX * sizeX + sizeY * sizeY + sizeZ * sizeZ);

		mCamera.position = Vector3.zero;
		mCamera.eulerAngles = Vector3.zero;

		var angleX = 0f;
		var angleOffset = 0f;
		var step = 0;

		// Yaw order is 0, 90, 180, 270, then 1, 91, 181, 271, and so on. angleOffset grows only
		// after the fourth quadrant, so all 360 one-degree yaws are tried, one per frame.
		while (angleOffset < 90 && !isEnd)
		{
			switch (step)
			{
				case 0:
					angleX = angleX_A + angleOffset;
					step = 1;
					break;
				case 1:
					angleX = angleX_B + angleOffset;
					step = 2;
					break;
				case 2:
					angleX = angleX_C + angleOffset;
					step = 3;
					break;
				case 3:
					angleX = angleX_D + angleOffset;
					step = 0;
					break;
				default:
					break;
			}

			var tempAngleY = 90f;
			// Each yaw sweeps pitch from 90 down to -90 in one-degree steps (181 views), with the
			// camera four diagonals from the target.
			while (tempAngleY >= -90f)
			{
				if (isEnd)
				{
					break;
				}

				mCamera.rotation = Quaternion.Euler(tempAngleY, angleX, 0);

				mTarget.rotation = Quaternion.Euler(0, 0, 0);

				mCamera.position = mTarget.position - mCamera.forward * initialDistance;
				foreach(var curVox in MVImporter.Instance.allVox)
				{
					if(allVoxs.Contains(curVox.Value))
						continue;
					var direction = curVox.Value.transform.position - mCamera.position;

					// The first collider struck is what is visible along the ray, so it may differ
					// from the voxel aimed at.
					if(Physics.Raycast(mCamera.position, direction, out raycastHit))
					{
						var hitVox = raycastHit.collider.gameObject;
						if(!allVoxs.Contains(hitVox))
						{
							allVoxs.Add(hitVox);

							if(allVoxs.Count == MVImporter.Instance.allVox.Count)
							{
								isEnd = true;
								Debug.Log(voxName + " | Finish | VoxCount : " + allVoxs.Count + " | EndTime : " + (Time.realtimeSinceStartup - startTime));
								// This only leaves the foreach; isEnd then stops both outer loops.
								break;
							}
						}
					}
				}
				tempAngleY--;
			}
				
			if(step == 0)
			{
				angleOffset++;
			}
			yield return null;
		}
			
		for(var i=0; i<allVoxs.Count; i++)
		{
			allVoxs[i].SetActive(false);
		}

		if(allVoxs.Count < MVImporter.Instance.allVox.Count)
		{
			Debug.LogError("This is vox is unfail : " + voxName + ", failVoxsCount : " + (MVImporter.Instance.allVox.Count - allVoxs.Count));
		}

		Debug.Log(voxName + " | Finish | VoxCount : " + allVoxs.Count);
		allVoxs.Clear();
	}
}
