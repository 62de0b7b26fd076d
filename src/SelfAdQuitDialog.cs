/*
 * Quit dialog showing one ad picture. The close and more buttons only close it, while the exit
 * button closes it and then calls AdSdk.SentToBack. ShowQuitDialog hides uiChild, loads the SetAd
 * picture from a local file in a coroutine, then reveals uiChild and shows the dialog. Closing
 * runs the stored callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SelfAdQuitDialog : UIFloatDialog
{
    public RawImage uiAdImage;

    public Button uiCloseBtn;

    protected Callback closeCb;
    protected SelfAdUnit adUnit;
    public Button uiExitBtn;
    public Button uiMoreBtn;

    public GameObject uiChild;

    protected System.Collections.Generic.List<string> appTagName = new System.Collections.Generic.List<string>();

    void Awake()
    {
        appTagName = new System.Collections.Generic.List<string>();
        this.uiCloseBtn.onClick.AddListener(this.onCancelBtn);
        this.uiExitBtn.onClick.AddListener(this.OnExitBtn);
        this.uiMoreBtn.onClick.AddListener (this.onCancelBtn);
    }

    void OnExitBtn()
    {
        this.Close(true);

        Singleton<AdSdk>.Instance.SentToBack();
    }

    void onCancelBtn()
    {
        this.Close(true);
    }

    public void OnAdClick()
    {
        if (adUnit != null)
            Application.OpenURL(adUnit.url);
    }

    /// <summary>
    /// Must be called before ShowQuitDialog, because the coroutine reads adUnit as soon as it
    /// starts.
    /// </summary>
    public void SetAd(SelfAdUnit adUnit)
    {
        Debug.Log("SetAd adUnit = " + adUnit.assetName);
        this.adUnit = adUnit;
    }

    public void ShowQuitDialog(Callback cb)
    {
        this.closeCb = cb;
        this.uiChild.SetActive(false);

        StartCoroutine(DoSetTexture());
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
            // A failed load leaves the previous texture, and the dialog still opens.
            Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (texture != null)
            {
                this.uiAdImage.texture = texture;
            } 
            www.Dispose();
        }

        // Also reached when no ad was set, so the dialog can open without a new picture.
        this.OnSetTextureFinish();
    }

    protected void OnSetTextureFinish()
    {
        this.uiChild.SetActive(true);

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
