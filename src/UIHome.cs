/*
 * Builds the home screen from gallery tiles: a "New" tile when new pictures exist, then one tile
 * per category. Each tile gets the first sprite from the UIGallery sprites whose name contains its
 * label, and then creates its own paint items. Clicking a tile opens the level dialog as a child
 * and closes home. Clicking a paint item goes through the loading screen into the 3D game. DoClose
 * never closes home itself: it returns while floating children are open and otherwise shows the
 * quit ad.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class UIHome : UIDialog
{
    public VerticalScrollControl mVerticalScroll;

    public Transform mParent;
    private Sprite[] mGalleryIcons;
    private List<UIGalleryItem> mGallerys = new List<UIGalleryItem>();
    private List<UIPaintImageItem> mPaintItems = new List<UIPaintImageItem>();

    protected override void BeforeShow()
    {

    }

    void Awake()
    {
    }

    void Start()
    {
        // The sprites must be loaded before CreateItems, which matches tile icons against their
        // names.
        mGalleryIcons = Resources.LoadAll<Sprite>("UIGallery");
        CreateItems();
        InitedItems();
    }

    void CreateItems()
    {
        List<DataPics> newPics = DataManager.Instance.GetNewPics();
        // The "New" tile is created only when at least one new picture exists; when it is, it
        // comes first in mGallerys.
        if (newPics.Count != 0)
        {
            UIGalleryItem galleryItem = UIGalleryItem.Create(mParent, "New", GalleryItemClick);
            galleryItem.SetVerticalScroll(mVerticalScroll);
            // Matching uses Contains, so a sprite named "NewYear" also matches "New". The first
            // match in load order wins, and with no match the tile keeps whatever icon it already
            // has.
            for (int j = 0; j < mGalleryIcons.Length; j++)
            {
                if (mGalleryIcons[j].name.Contains("New"))
                {
                    galleryItem.SetIcon(mGalleryIcons[j]);
                    break;
                }
            }
            mGallerys.Add(galleryItem);
        }

        List<DataCategory> categories = DataManager.Instance.GetCategory();
        for (int i = 0; i < categories.Count; i++)
        {
            UIGalleryItem galleryItem = UIGalleryItem.Create(mParent, categories[i].name, GalleryItemClick);
            galleryItem.SetVerticalScroll(mVerticalScroll);
            for (int j = 0; j < mGalleryIcons.Length; j++)
            {
                if (mGalleryIcons[j].name.Contains(categories[i].name))
                {
                    galleryItem.SetIcon(mGalleryIcons[j]);
                    break;
                }
            }
            mGallerys.Add(galleryItem);
        }
    }

    void InitedItems()
    {
        // Tiles must exist before this runs; each tile builds its own items, and they are gathered
        // into mPaintItems.
        for (int i = 0; i < mGallerys.Count; i++)
        {
            List<UIPaintImageItem> items = mGallerys[i].CreateItems(PaintItemClick);
            mPaintItems.AddRange(items);
        }
    }

    private void GalleryItemClick()
    {
        SetSonDialog(UIControl.gUIControl.uiLevel);
        this.Close();
    }
    private void PaintItemClick()
    {
        UIControl.gUIControl.Loading(() =>
        {
            // The 3D game object is activated before PreStartGame runs, and this dialog's
            // StartCoroutine drives that routine. When the routine finishes, the game becomes the
            // child dialog, then home and the loading screen close.
            UIControl.gUIControl.ui3DGame.gameObject.SetActive(true);
            StartCoroutine(UIControl.gUIControl.ui3DGame.PreStartGame(() =>
            {
                SetSonDialog(UIControl.gUIControl.ui3DGame);
                this.Close();
                UIControl.gUIControl.uiLoading.Close();
            }));
        });
    }

    public void ShowMyWorks()
    {
        JumpTo(UIControl.gUIControl.uiMyWorks);
    }

    public void ShowImport()
    {
        JumpTo(UIControl.gUIControl.uiImport);
    }

    public void ShowOption()
    {
        JumpTo(UIControl.gUIControl.uiOption);
    }

    public override void DoClose()
    {
        // The back or close action is ignored while any floating child dialog is open.
        if (floatSonDialog.Count > 0)
        {
            return;
        }
        AdSdk.Instance.ShowQuit();
    }
}
