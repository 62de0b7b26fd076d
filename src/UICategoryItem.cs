/*
 * Creates category tabs from a prefab and keeps every created tab in one static list, so selection
 * and lookup work across all tabs. Selecting a tab recolors it, shows its underline and slides the
 * shared parent strip so the tab sits near the center, clamped to the strip's ends; the other tabs
 * are reset. A click applies the selection before invoking the tab's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICategoryItem : MonoBehaviour
{
    public Text mTitle;
    public Callback<UICategoryItem> onClickCallback;
    public RectTransform mLine;
    /// <summary>
    /// Shared by all tabs; position in this list is the index used for lookup and centering.
    /// </summary>
    public static List<UICategoryItem> childItems = new List<UICategoryItem>();

    public RectTransform mParent { get; private set; }

    public string categoryName { get; private set; }

    public static UICategoryItem Create(RectTransform parent, string name, Callback<UICategoryItem> cb)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UICategoryItem")) as GameObject;
        obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UICategoryItem item = obj.GetComponent<UICategoryItem>();
        item.onClickCallback = cb;
        item.categoryName = name;
        item.mTitle.text = name.ToUpper();
        item.mParent = parent;
        item.mLine.gameObject.SetActive(false);
        childItems.Add(item);
        return item;
    }

    public static string GetNameByIndex(int index)
    {
        string name = string.Empty;
        // An index past the end returns the empty string.
        if (index < childItems.Count)
        {
            name = childItems[index].categoryName;
        }
        return name;
    }

    public static void SetCurrentItem(UICategoryItem item)
    {
        // All tabs are cleared first so exactly the given tab ends up highlighted.
        for (int i = 0; i < childItems.Count; i++)
        {
            childItems[i].SetCurrent(false);
            childItems[i].mLine.gameObject.SetActive(false);
        }
        item.SetCurrent(true);
        item.mLine.gameObject.SetActive(true);
    }

    public static UICategoryItem GetItemByName(string categoryName)
    {
        UICategoryItem item = null;
        for (int i = 0; i < childItems.Count; i++)
        {
            if (childItems[i].categoryName == categoryName)
            {
                item = childItems[i];
                break;
            }
        }
        return item;
    }

    private IEnumerator MoveToCenter()
    {
        Vector3 pos = mParent.localPosition;
        int index = GetIndex();
        float startX = pos.x;
        // Each tab is spaced 150 units apart; e.g. index 3 with 10 tabs gives endX 285 - 450 =
        // -165, minX -(1500 - 600) = -900, and clamping to [-900, 0] keeps -165.
        float endX = (100 + 185) - index * (100 + 50);
        float minX = -(childItems.Count * (100 + 50) - 100 - 500);
        endX = Mathf.Max(Mathf.Min(endX, 0), minX);
        // Interpolation starts at the halfway point and reaches endX after six frames.
        for (int i = 5; i <= 10; i ++)
        {
            pos.x = Mathf.Lerp(startX, endX, i * 0.1f);
            mParent.localPosition = pos;
            yield return new WaitForEndOfFrame();
        }
    }

    public int GetIndex()
    {
        int index = 0;
        // Returns 0 when no tab has this name.
        for (int i = 0; i < childItems.Count; i++)
        {
            if (childItems[i].categoryName == categoryName)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    public void SetCurrent(bool isCurrent)
    {
        if (isCurrent)
        {
            mTitle.color = new Color32(0, 204, 102, 255);
            // Only the selected tab starts the centering animation.
            StartCoroutine(MoveToCenter());
        }
        else
        {
            mTitle.color = Color.black;
        }
    }

    public void OnClick()
    {
        SetCurrentItem(this);
        if (onClickCallback != null)
        {
            onClickCallback(this);
        }
    }
}
