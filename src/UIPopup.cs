/*
 * A simple dialog that shows a mask while open and closes when OK is clicked.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class UIPopup : UIFloatDialog
{
    public GameObject mMask;

    protected override void BeforeShow()
    {
        mMask.gameObject.SetActive(true);


        // The mask shown when the dialog opens is hidden again once it closes.
        afterCloseCallback = delegate ()
        {
            mMask.gameObject.SetActive(false);
        };
    }

    public void ClickOK()
    {
        DoClose();
    }
}
