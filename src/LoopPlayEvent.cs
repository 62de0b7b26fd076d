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
		GameObject effect2 = Instantiate(UIBulb);
		effect2.transform.parent = UILibrary.uiLibrary.transform.parent;
		effect2.transform.localScale = Vector3.one;
		effect2.transform.GetChild(0).GetComponent<Animation>().Play();

		Destroy(effect2, 1.5f);
	}
}
