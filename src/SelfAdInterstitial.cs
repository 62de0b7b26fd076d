/*
 * Dialog that shows one ad picture loaded from a local file. Callers call SetAd, then
 * ShowAdInterstitial, which hides the image, tag and close button, loads the texture in a
 * coroutine and then shows the dialog. Closing runs the stored callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelfAdInterstitial : UIFloatDialog
{
    public RawImage uiAdImage;

    public Image uiAdTag;

    public Button uiCloseBtn;

    protected Callback closeCb;

    protected SelfAdUnit adUnit;

    protected List<string> appTagName = new List<string>();

    private void Awake()
    {
        Init();
    }

    protected void Init()
    {
        appTagName = new List<string>();
        appTagName.Add("ad_tip_hot");
        appTagName.Add("ad_tip_new");
        appTagName.Add("ad_tip_free");
        uiCloseBtn.onClick.AddListener(() => {
            this.Close(true);
        });
    }

    public void ShowAdInterstitial(Callback closeCb)
    {
        this.closeCb = closeCb;

        this.uiAdImage.gameObject.SetActive(false);
        this.uiAdTag.gameObject.SetActive(false);
        this.uiCloseBtn.gameObject.SetActive(false);

        StartCoroutine(DoSetTexture());
    }

    public void OnAdClick()
    {
        if (adUnit != null)
            Application.OpenURL(adUnit.url);
    }

    public void SetAd(SelfAdUnit adUnit)
    {
        Debug.Log("SetAd adUnit = " + adUnit.assetName);
        this.adUnit = adUnit;
    }

    protected IEnumerator DoSetTexture()
    {
        if (this.adUnit != null)
        {
            string _picture = this.adUnit.texutre;

            if (!_picture.Contains("file:///"))
                _picture = "file:///" + _picture;

            WWW www = new WWW(_picture);

            while (!www.isDone)
            {
                yield return null;
            }
            Debug.Log("OnSetTexture www.error = " + www.error);
            // On a load error the image keeps its previous texture, but the dialog is still shown.
            Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (texture != null)
            {
                this.uiAdImage.texture = texture;
            } 
            www.Dispose();
        }

        // Runs even when adUnit is null, so the dialog opens with whatever texture the image
        // already had.
        this.OnSetTextureFinish();
    }


    protected void OnSetTextureFinish()
    {
        // uiAdTag is not re-enabled here, so it stays hidden after ShowAdInterstitial.
        this.uiAdImage.gameObject.SetActive(true);
        this.uiCloseBtn.gameObject.SetActive(true);

        this.Show(true);
    }

    protected override void AfterClose()
    {
        if (closeCb != null)
        {
            closeCb();
        }
    }
}
