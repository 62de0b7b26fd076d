/*
 * Creates an eraser button from a prefab that enlarges when selected and reports -1 to its
 * callback on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEraserButton : MonoBehaviour
{
    Callback<int> mOnClickCallback;
    
    public static UIEraserButton Create(Transform parent, bool selected, Callback<int> cb = null)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UIEraserButton")) as GameObject;
        obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UIEraserButton button = obj.GetComponent<UIEraserButton>();
        button.SetSelected(selected);
        button.mOnClickCallback = cb;
        return button;
    }

    public void SetSelected(bool selected)
    {
        // Selection is shown only by scaling to 110 percent.
        if(selected)
            transform.localScale = Vector3.one * 1.1f;
        else
            transform.localScale = Vector3.one;
    }

    public void OnClick()
    {
        if(mOnClickCallback != null)
            mOnClickCallback(-1);
    }

    public void ClearSelf()
    {
        // The button is hidden, not destroyed.
        this.gameObject.SetActive(false);
    }
}
