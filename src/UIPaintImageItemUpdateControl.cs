/*
 * Each frame checks whether its cell lies in a vertical band around the visible area; inside it
 * shows the content and asks the picture item to load with a 0.6 second delay, outside it hides
 * the content and stops the item's update.
 */
using Beebyte.Obfuscator;
using UnityEngine;
using UnityEngine.UI;

[Skip]
public class UIPaintImageItemUpdateControl : MonoBehaviour
{
    public UIPaintImageItem mPaintImageItem;
    public GameObject mContent;
    public float mHeight;
    public float mSpace;

    RectTransform mRectTransform;
    RectTransform mParentRectTransform;

    void Start()
    {
        mRectTransform = transform.GetComponent<RectTransform>();
        mParentRectTransform = transform.parent.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (ShowState())
        {
            ShowContent(true);
            mPaintImageItem.StartUpdate(0.6f);
        }
        else
        {
            ShowContent(false);
            mPaintImageItem.StopUpdate();
        }
    }

    bool ShowState()
    {
        // Adds the parent's scroll offset to the cell's own position. With mHeight 300 and mSpace
        // 20 the cell is shown while this is between -1770 and 300.
        float screenPosition = mRectTransform.anchoredPosition.y + mParentRectTransform.anchoredPosition.y;

        if (screenPosition < mHeight && screenPosition > (-(5.5f * mHeight + 6.0f * mSpace)))
        {
            return true;
        }

        return false;
    }

    void ShowContent(bool show)
    {
        // Calls SetActive only when the state changes.
        if ((show && mContent.activeSelf) || (!show && !mContent.activeSelf))
        {
            return;
        }
        else
        {
            mContent.SetActive(show);
        }
    }
}
