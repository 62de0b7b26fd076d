using UnityEngine;

public class UIFloatDialog : UIDialog
{
    protected UIDialog floatParentDialog;
    bool destroyOnClose;

    public void SignInFloatParentDialog(UIDialog parent)
    {
        floatParentDialog = parent;
    }

    public override void MakeRelationship()
    {
        // A float dialog lies over the top dialog, which stays on top and can't close meanwhile.
        SignOutFloatParentDialog();
        UIDialog top = UIControl.gUIControl != null ? UIControl.gUIControl.mCurrentTopDialog : null;
        if (top != null && top != this)
        {
            top.SignInFloatSonDialog(this);
        }
    }

    protected void SignOutFloatParentDialog()
    {
        if (floatParentDialog != null)
        {
            floatParentDialog.SignOutFloatSonDialog(this);
            floatParentDialog = null;
        }
    }

    protected override void DoAfterClose()
    {
        destroyOnClose = true;
        base.DoAfterClose();
        Destroy(gameObject);
    }

    // A closed dialog signs out when destroyed (at the frame's end), so the back key that closed it
    // doesn't close its parent in the same frame; one that only hides signs out at once.
    protected virtual void OnDisable()
    {
        if (!destroyOnClose)
        {
            SignOutFloatParentDialog();
        }
    }

    protected virtual void OnDestroy()
    {
        SignOutFloatParentDialog();
    }
}
