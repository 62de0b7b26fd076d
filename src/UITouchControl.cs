/*
 * Component holding a settable reference to a game object, with no behaviour of its own.
 */
using UnityEngine;

public class UITouchControl : MonoBehaviour
{
	public GameObject mTouchControlObject { get; set; }
}
