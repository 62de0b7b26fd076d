/*
 * PlayAnima shows LoopEffect if it is assigned. PlayAnima2 spawns a UIBulb under the parent of
 * UILibrary.uiLibrary, plays its first child's animation and destroys it after 1.5 seconds.
 */
using UnityEngine;

public class LoopPlayEvent : MonoBehaviour
{
	public GameObject LoopEffect;
	public GameObject UIBulb;

	void PlayAnima()
	{
		if (LoopEffect != null)
		{
			LoopEffect.SetActive(true);
		}
	}

	void PlayAnima2()
	{
		GameObject bulb = Instantiate(UIBulb);
		bulb.transform.parent = UILibrary.uiLibrary.transform.parent;
		bulb.transform.localScale = Vector3.one;
		bulb.transform.GetChild(0).GetComponent<Animation>().Play();

		Destroy(bulb, 1.5f);
	}
}
