/*
 * Builds dialogs from prefabs and shows or hides them by switching their GameObject on and off.
 * Before showing or hiding, it steps through the `anims` array, playing an "in" clip on each entry
 * from first to last when showing and an "out" clip from last to first when closing. One-shot
 * callbacks and virtual hooks run around each transition. After a close finishes, the son dialog
 * is shown, or else the parent. `JumpTo` closes this dialog and then shows a given target.
 * Registered float son dialogs block `DoClose`, which the Android back key triggers. Helper
 * coroutines play a single clip and call back after the clip's length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class UIDialog : XMGameObject {
    /// <summary>
    /// Order matters: show plays entries from index 0 upward and close plays them from the last
    /// index down; null entries are skipped.
    /// </summary>
    public Animation[] anims;
    /// <summary>
    /// Set by `DoJumpTo` and consumed once by `DoCloseToJump`, which clears it after invoking it.
    /// </summary>
    protected Callback JumpToCallback;

    /// <summary>
    /// The prefab path is "Prefabs/" plus `prefabName`, or plus T's type name when `prefabName` is
    /// empty; for example, `Create&lt;ShopDialog&gt;(parent)` loads "Prefabs/ShopDialog". T must be
    /// a component on the prefab root, otherwise the result is null.
    /// </summary>
    public static T Create<T>(Transform parent, string prefabName = "")
    {
        string theName = !string.IsNullOrEmpty(prefabName) ? prefabName : typeof(T).Name;
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/" + theName));
        // `SetParent` keeps the world transform by default, so the local position and scale are
        // reset afterwards to sit at the parent's origin at unit scale.
        go.transform.SetParent(parent);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        // A zero `sizeDelta` sizes the rect to exactly the area its anchors span, so with
        // stretched anchors the dialog fills its parent.
        go.GetComponent<RectTransform>().sizeDelta = new Vector2 (0, 0);

        return go.GetComponent<T>();
    }

    /// <summary>
    /// `parentDialog` and `sonDialog` are linked by `SetSonDialog` and read in `DoAfterClose` to
    /// decide which dialog reappears after this one closes.
    /// </summary>
    protected UIDialog parentDialog;
    protected UIDialog sonDialog;
    protected List<UIFloatDialog> floatSonDialog = new List<UIFloatDialog>();
    public bool GetDialogActiveSelf()
    {
        return this.gameObject.activeSelf;
    }

    public Callback beforeShowCallback { get; set; }
    public Callback afterShowCallback { get; set; }

    public Callback beforeCloseCallback { get; set; }
    public Callback afterCloseCallback { get; set; }

    public Callback afterJumpToCallback { get; set; }

    /// <summary>
    /// Links both directions; `son` must be non-null. `Show` clears `sonDialog` again, so set the
    /// son after showing.
    /// </summary>
    public void SetSonDialog(UIDialog son)
    {
        sonDialog = son;
        sonDialog.parentDialog = this;
    }

    /// <summary>
    /// Registers both directions. There is no duplicate check, so signing in the same float dialog
    /// twice adds it twice, and each sign-out removes only one occurrence.
    /// </summary>
    public virtual void SignInFloatSonDialog(UIFloatDialog floatson)
    {
        floatson.SignInFloatParentDialog(this);
        floatSonDialog.Add(floatson);
    }

    public virtual void SignOutFloatSonDialog(UIFloatDialog floatson)
    {
        if (floatSonDialog.Contains(floatson))
        {
            floatSonDialog.Remove(floatson);
        }
    }
    /// <summary>
    /// Returns the live list itself, so callers that change it change this dialog's state.
    /// </summary>
    public List<UIFloatDialog> GetFloatSonDialog()
    {
        return floatSonDialog;
    }
    public void ClearFloatSonDialog()
    {
        floatSonDialog.Clear();
    }
    public bool IsShow()
    {
        return this.gameObject.activeSelf;
    }


    /// <summary>
    /// The base version records this dialog as the current top dialog on the shared `UIControl`
    /// instance; overrides can change how show establishes that relation.
    /// </summary>
    public virtual void MakeRelationship()
    {
        UIControl.gUIControl.mCurrentTopDialog = this;
    }

    public virtual void Show(bool playAnim = true)
    {
        // The GameObject is activated first because Unity cannot start coroutines on an inactive
        // object, and everything below starts coroutines.
        this.gameObject.SetActive(true);
        sonDialog = null;
        floatSonDialog.Clear();
        MakeRelationship();

        // The first part of the coroutine runs inside `StartCoroutine`, so `beforeShowCallback`
        // fires now; `BeforeShow` runs a frame later, after the first animation has already
        // started.
        StartCoroutine(DoBeforeShow());
        if (playAnim && anims != null && anims.Length > 0) {

            OneByOneShowAnim (0);

        }else{
            StartCoroutine (DoAfterShow());
        }
    }

    /// <summary>
    /// Starts the first non-null entry at or after `currentIndex` and passes the following index
    /// on. For example, with [A, null, B], A plays, index 1 is skipped, B plays with next index 3,
    /// and then `DoAfterShow` runs. A trailing null entry ends the chain directly.
    /// </summary>
    public void OneByOneShowAnim(int currentIndex)
    {
        for (int i = currentIndex; i < anims.Length; i++)
        {
            if (anims [i] == null) {
                if (i == anims.Length - 1) {
                    StartCoroutine (DoAfterShow ());
                }
                continue;
            }
            Animation anim = anims [i];
            int index = i + 1;
            StartCoroutine (DoOneByOneShowAnim (anim,index));
            break;
        }
    }

    /// <summary>
    /// Plays the first state whose name contains "in", which is a case-sensitive substring match.
    /// If no state matches, the wait is zero and the chain moves straight on.
    /// </summary>
    IEnumerator DoOneByOneShowAnim (Animation anim, int nextIndex)
    {
        float theLength = 0f;
        foreach (AnimationState item in anim)
        {
            if (item.name.Contains ("in")) {
                // Rewinding to time 0 at speed 1 makes the clip take exactly its `length`, which
                // is the wait used below.
                anim [item.name].time = 0f;
                anim [item.name].speed = 1f;
                theLength = anim.GetClip (item.name).length;
                anim.Play (item.name);
                break;
            }
        }
        yield return new WaitForSeconds (theLength);

        if (nextIndex < this.anims.Length) {
            this.OneByOneShowAnim (nextIndex);

        } else {
            this.StartCoroutine (this.DoAfterShow ());
        }
    }

    /// <summary>
    /// Each callback is cleared after it runs, so it fires on one show only and must be set again
    /// before the next `Show`.
    /// </summary>
    protected IEnumerator DoBeforeShow ()
    {
        if (beforeShowCallback != null) {
            beforeShowCallback.Invoke ();
            beforeShowCallback = null;
        }
        yield return null;

        BeforeShow ();
    }

    protected IEnumerator DoAfterShow ()
    {
        if (afterShowCallback != null) {
            afterShowCallback.Invoke ();
            afterShowCallback = null;
        }
        yield return null;

        AfterShow();
    }

    protected virtual void BeforeShow(){}
    protected virtual void AfterShow(){}

    /// <summary>
    /// An already hidden dialog returns at once. Unlike show, the before-close work runs
    /// synchronously before any animation.
    /// </summary>
    public virtual void Close(bool playAnim = true)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        DoBeforeClose ();

        if (playAnim && anims != null && anims.Length > 0) {
            OneByOneCloseAnim (anims.Length - 1);
        }else{
            DoAfterClose ();
        }
    }

    /// <summary>
    /// Mirror of `OneByOneShowAnim`, walking from `currentIndex` down to 0. A null entry at index 0
    /// ends the chain with `DoAfterClose`.
    /// </summary>
    public void OneByOneCloseAnim(int currentIndex)
    {
        for (int i = currentIndex; i >= 0; i--)
        {
            if (anims [i] == null) {
                if (i == 0) {
                    DoAfterClose ();
                }
                continue;
            }
            Animation anim = anims [i];
            int index = i - 1;
            StartCoroutine (DoOneByOneCloseAnim (anim,index));
            break;
        }
    }
    IEnumerator DoOneByOneCloseAnim (Animation anim, int nextIndex)
    {
        float theLength = 0f;
        foreach (AnimationState item in anim)
        {
            // Matches any state name containing "out"; the first match in enumeration order is the
            // one played.
            if (item.name.Contains ("out")) {
                anim [item.name].time = 0f;
                anim [item.name].speed = 1f;
                theLength = anim.GetClip (item.name).length;
                anim.Play (item.name);
                break;
            }
        }
        yield return new WaitForSeconds (theLength);
        if (nextIndex >= 0) {
            this.OneByOneCloseAnim (nextIndex);

        }else{
            this.DoAfterClose ();
        }
    }

    protected virtual void DoBeforeClose()
    {
        if (beforeCloseCallback != null) {
            beforeCloseCallback.Invoke ();
            beforeCloseCallback = null;
        }
        BeforeClose ();
    }

    /// <summary>
    /// The son takes priority over the parent: if both are set, only the son is shown. The other
    /// dialog is shown before this one hides, and deactivation comes last because it stops any
    /// coroutines still running on this object.
    /// </summary>
    protected virtual void DoAfterClose()
    {
        if (this.sonDialog != null) {
            this.sonDialog.Show();
        } else if(this.parentDialog != null) {
            this.parentDialog.Show();
        }

        if (afterCloseCallback != null) {
            afterCloseCallback.Invoke ();
            afterCloseCallback = null;
        }

        AfterClose ();
        this.gameObject.SetActive (false);
    }

    protected virtual void BeforeClose(){}

    protected virtual void AfterClose()
    {
    }

    /// <summary>
    /// Closing is refused while any float son dialog is registered, so those must sign out first.
    /// </summary>
    public virtual void DoClose()
    {
        if (floatSonDialog.Count != 0)
        {
            return;
        }

        Close();
    }

    void LateUpdate()
    {
        // LateUpdate runs on every active dialog, so a single Escape press on Android asks each
        // open dialog to close.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            DoClose();
        }
    }



    public void JumpTo(UIDialog targetdialog)
    {
        DoJumpTo (targetdialog);
    }
		

    /// <summary>
    /// The closure captures `targetdialog` and shows it once the close animation ends.
    /// </summary>
    public virtual void DoJumpTo(UIDialog targetdialog)
    {
        JumpToCallback = delegate {
            targetdialog.Show();
        };
        CloseToJump(true);
    }

    /// <summary>
    /// Unlike `Close`, this skips the active check, the before-close callback, and the son or
    /// parent reshow.
    /// </summary>
    public virtual void CloseToJump(bool playAnim)
    {

        if (playAnim && anims != null && anims.Length > 0) {
            OneByOneCloseToJumpAnim (anims.Length - 1);
        }else{

            DoCloseToJump ();
        }
    }

    public void OneByOneCloseToJumpAnim(int currentIndex)
    {
        // Same walk as `OneByOneCloseAnim`, but guards against a null `anims` array because this
        // method is public and callable directly.
        if (anims != null) {
            for (int i = currentIndex; i >= 0; i--)
            {
                if (anims [i] == null) {
                    if (i == 0) {
                        DoCloseToJump ();
                    }
                    continue;
                }
                Animation anim = anims [i];
                int index = i - 1;
                StartCoroutine (DoOneByOneCloseToJumpAnim (anim, index));
                break;
            }
        }
    }
    IEnumerator DoOneByOneCloseToJumpAnim (Animation anim, int nextIndex)
    {
        float theLength = 0f;
        foreach (AnimationState item in anim)
        {
            if (item.name.Contains ("out")) {
                anim [item.name].time = 0f;
                anim [item.name].speed = 1f;
                theLength = anim.GetClip (item.name).length;
                anim.Play (item.name);
                break;
            }
        }
        yield return new WaitForSeconds (theLength);
        if (nextIndex >= 0) {
            this.OneByOneCloseToJumpAnim (nextIndex);

        }else{
            this.DoCloseToJump ();
        }
    }
    /// <summary>
    /// The jump target is shown before `afterJumpToCallback` runs and before this dialog is
    /// deactivated.
    /// </summary>
    public virtual void DoCloseToJump()
    {
        if (JumpToCallback != null) {
            JumpToCallback.Invoke ();
            JumpToCallback = null;
        }

        if (afterJumpToCallback != null) {
            afterJumpToCallback.Invoke ();
            afterJumpToCallback = null;
        }

        AfterClose ();
        this.gameObject.SetActive (false);
    }


    //播放动画的公共方法
    IEnumerator WaitAnimation (IEnumerator cb = null)
    {
        // Yielding an `IEnumerator` makes Unity run it as a nested coroutine, so this wrapper
        // finishes when the inner one does.
        yield return cb;
    }

    protected virtual void PlayShowAnimation(Animation anim, Callback afterPlay = null)
    {
        StartCoroutine (DoPlayShowAnimation (anim,afterPlay));
    }

    IEnumerator DoPlayShowAnimation (Animation anim, Callback afterPlay = null)
    {
        float theLength = 0f;
        foreach (AnimationState item in anim)
        {
            if (item.name.Contains ("in")) {
                anim [item.name].time = 0f;
                anim [item.name].speed = 1f;
                theLength = anim.GetClip (item.name).length;
                anim.Play (item.name);
                break;
            }
        }
        yield return new WaitForSeconds (theLength);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }
    }


    protected virtual void PlayHideAnimation(Animation anim, Callback afterPlay = null, bool isWait = false)
    {
        // Both branches start the hide coroutine immediately; `isWait` only wraps it in
        // `WaitAnimation`, and the caller is not blocked either way.
        if (isWait) {
            StartCoroutine (WaitAnimation (DoPlayHideAnimation (anim, afterPlay)));
        } else {
            StartCoroutine (DoPlayHideAnimation (anim, afterPlay));
        }
    }

    IEnumerator DoPlayHideAnimation (Animation anim, Callback afterPlay = null)
    {
        float theLength = 0f;
        foreach (AnimationState item in anim)
        {
            if (item.name.Contains ("out")) {
                anim [item.name].time = 0f;
                anim [item.name].speed = 1f;
                theLength = anim.GetClip (item.name).length;
                anim.Play (item.name);
                break;
            }
        }
        yield return new WaitForSeconds (theLength);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }

    }

    //自定义播放animation
    public virtual void PlayAnimation(Animation anim, Callback afterPlay = null)
    {
        StartCoroutine (DoPlayAnimation (anim, afterPlay));
    }

    /// <summary>
    /// Uses the component's default clip, so `anim.clip` must be set.
    /// </summary>
    IEnumerator DoPlayAnimation (Animation anim, Callback afterPlay = null)
    {
        float theLength = 0f;
        anim [anim.clip.name].time = 0f;
        anim [anim.clip.name].speed =  1f;
        theLength = anim.GetClip (anim.clip.name).length;
        anim.Play (anim.clip.name);
        yield return new WaitForSeconds (theLength);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }
    }

    public virtual void PlayAnimationByName(Animation anim, string name, Callback afterPlay = null)
    {
        StartCoroutine (DoPlayAnimationByName (anim, name, afterPlay));
    }

    /// <summary>
    /// `name` must be the name of an existing state on `anim`; the callback fires after that clip's
    /// length.
    /// </summary>
    IEnumerator DoPlayAnimationByName (Animation anim, string name, Callback afterPlay = null)
    {
        float theLength = 0f;
        anim [name].time = 0f;
        anim [name].speed =  1f;
        theLength = anim.GetClip (name).length;
        anim.Play (name);
        yield return new WaitForSeconds (theLength);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }
    }

    /// <summary>
    /// Rewinds and stops the state without yielding, so `afterPlay` runs synchronously before this
    /// returns.
    /// </summary>
    public virtual void ResetAnimationByName(Animation anim, string name, Callback afterPlay = null)
    {
        float theLength = 0f;
        anim [name].time = 0f;
        anim [name].speed =  1f;
        theLength = anim.GetClip (name).length;
        anim.Stop (name);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }
    }

    public virtual void PlayAnimationByIndex(Animation anim, int index, Callback afterPlay = null)
    {
        StartCoroutine (DoPlayAnimationByIndex (anim, index, afterPlay));
    }

    /// <summary>
    /// `index` counts states from 0 in enumeration order; for example, index 2 selects the third
    /// state. The loop visits all states without breaking.
    /// </summary>
    IEnumerator DoPlayAnimationByIndex (Animation anim, int index, Callback afterPlay = null)
    {

        float theLength = 0f;
        int count = 0;
        string needPlayAnimationName = string.Empty;
        foreach (AnimationState item in anim)
        {
            if (count == index) {
                needPlayAnimationName = item.name;
            }
            count++;
        }

        anim [needPlayAnimationName].time = 0f;
        anim [needPlayAnimationName].speed =  1f;
        theLength = anim.GetClip (needPlayAnimationName).length;
        anim.Play (needPlayAnimationName);
        yield return new WaitForSeconds (theLength);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }
    }

    public virtual void PlayAnimationByClip(Animation anim, AnimationClip clip, Callback afterPlay = null)
    {
        StartCoroutine (DoPlayAnimationByClip (anim, clip, afterPlay));
    }

    /// <summary>
    /// No break, so if several states use the same clip, the last one enumerated is played.
    /// </summary>
    IEnumerator DoPlayAnimationByClip (Animation anim, AnimationClip clip, Callback afterPlay = null)
    {
        string needPlayAnimationName = string.Empty;
        foreach (AnimationState item in anim)
        {
            if (item.clip == clip) {
                needPlayAnimationName = item.name;
            }
        }
        float theLength = 0f;
        anim [needPlayAnimationName].time = 0f;
        anim [needPlayAnimationName].speed =  1f;
        theLength = anim.GetClip (needPlayAnimationName).length;
        anim.Play (needPlayAnimationName);
        yield return new WaitForSeconds (theLength);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }
    }

    public virtual void PlayFristAnimation(Animation anim, AnimationClip[] clips, Callback afterPlay = null)
    {
        StartCoroutine (DoPlayFristAnimation (anim, clips, afterPlay));
    }

    /// <summary>
    /// `clips` must be non-empty, and the first clip's name must match a state on `anim`.
    /// </summary>
    IEnumerator DoPlayFristAnimation (Animation anim, AnimationClip[] clips, Callback afterPlay = null)
    {
        string needPlayAnimationName = string.Empty;
        needPlayAnimationName = clips [0].name;
        float theLength = 0f;
        anim [needPlayAnimationName].time = 0f;
        anim [needPlayAnimationName].speed =  1f;
        theLength = anim.GetClip (needPlayAnimationName).length;
        anim.Play (needPlayAnimationName);
        yield return new WaitForSeconds (theLength);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }
    }

    public virtual void PlayLastAnimation(Animation anim, AnimationClip[] clips, Callback afterPlay = null)
    {
        StartCoroutine (DoPlayLastAnimation (anim, clips, afterPlay));
    }

    /// <summary>
    /// With clips [A, B, C], the state named after C is played.
    /// </summary>
    IEnumerator DoPlayLastAnimation (Animation anim, AnimationClip[] clips, Callback afterPlay = null)
    {
        string needPlayAnimationName = string.Empty;
        needPlayAnimationName = clips [clips.Length - 1].name;
        float theLength = 0f;
        anim [needPlayAnimationName].time = 0f;
        anim [needPlayAnimationName].speed =  1f;
        theLength = anim.GetClip (needPlayAnimationName).length;
        anim.Play (needPlayAnimationName);
        yield return new WaitForSeconds (theLength);

        if (afterPlay != null) {
            afterPlay.Invoke ();
        }
    }

    /// <summary>
    /// Counts the states on the component by enumerating them.
    /// </summary>
    public virtual int GetAnimationClipsLength(Animation anim)
    {
        int count = 0;
        foreach (AnimationState item in anim)
        {
            count++;
        }
        return count;
    }

}
