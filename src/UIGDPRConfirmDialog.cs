/*
 * Shows a one-time consent dialog that records agreement or refusal through DataGDPRConfirm and
 * then closes. Showing it clears the first-show flag, and closing it destroys its game object, so
 * each instance is used once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGDPRConfirmDialog : UIDialog
{
    public Button mDisagreeBtn;
    public Button mAgreeBtn;

    private void Awake()
    {
        mDisagreeBtn.onClick.AddListener(ClickDisagree);
        mAgreeBtn.onClick.AddListener(ClickAgree);
    }

    protected override void AfterShow()
    {
        base.AfterShow();
        Singleton<DataGDPRConfirm>.Instance.SetGDPRFirstShow(false);
    }
    
    protected override void AfterClose()
    {
        base.AfterClose();
        // The dialog object is destroyed after closing, so it must be created anew to show again.
        Destroy(gameObject);
    }

    private void ClickDisagree()
    {
        Singleton<DataGDPRConfirm>.Instance.SetGDPRAgreeState(false);
        Close(true);
    }
    
    private void ClickAgree()
    {
        Singleton<DataGDPRConfirm>.Instance.SetGDPRAgreeState(true);
        Close(true);
    }

    private void Update()
    {

    }
}
