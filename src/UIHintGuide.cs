/*
 * Shows a floating hint with animation clips and two choices: watch an ad or cancel. The mask is
 * turned on before the dialog appears and turned off by either button. Watching an ad calls the
 * watchAd callback from the after-close callback.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIHintGuide : UIFloatDialog
    {
        public GameObject mMask;
        public Animation mAnimations;
        public AnimationClip[] mClips;

        public Callback watchAd;

        void Start()
        {
        }

        protected override void BeforeShow()
        {
            // Clip 0 is set before showing and clip 1 is played after showing, and ClickCancel
            // reads clip 2, so mClips needs at least three entries.
            mAnimations.clip = mClips[0];
            mMask.gameObject.SetActive(true);
        }

        protected override void AfterShow()
        {
            mAnimations.clip = mClips[1];
            PlayAnimation(mAnimations, null);
        }

        protected override void DoAfterClose()
        {
            base.DoAfterClose();
        }

        public void ClickWatch()
        {
            // The callback is assigned before DoClose so the close sequence can run it; watchAd
            // must be set before this button is used.
            afterCloseCallback = () =>
            {
                mMask.gameObject.SetActive(false);
                watchAd();
            };
            DoClose();
        }
        public void ClickCancel()
        {
            Debug.Log("ClickCancel");
            mAnimations.clip = mClips[2];
            mMask.gameObject.SetActive(false);
            DoClose();
        }
    }
