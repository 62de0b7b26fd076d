using UnityEngine;

public class LookCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void SetEffect(int number, Color color, Transform mVoxel)
	{
		transform.position = mVoxel.position;
		transform.parent = mVoxel.parent;
		transform.rotation = mVoxel.rotation;
		transform.GetComponent<MeshRenderer>().material.SetFloat("_Number", number);
		transform.GetComponent<MeshRenderer>().material.SetColor("_CorrectColor", color);
	}
}
