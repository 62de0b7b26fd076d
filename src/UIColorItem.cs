/*
 * Creates a numbered color swatch from a prefab and reports its rank to a callback when used.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIColorItem : MonoBehaviour
{
    public Callback<int> cb;
    public Image image;
    public int rank;
    public Text text;

    public static UIColorItem Create(Transform parent, int rank, Color color, Callback<int> cb)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UIItemColor")) as GameObject;
        obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UIColorItem item = obj.GetComponent<UIColorItem>();
        item.rank = rank;
        // The rank is zero-based while the label shows it one-based, e.g. rank 0 shows "1".
        item.text.text = (rank + 1).ToString();
        item.image.color = color;
        item.cb = cb;
        return item;
    }

    public void UseIt()
    {
        if (cb != null)
        {
            cb(rank);
        }
    }
}
