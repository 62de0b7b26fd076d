/*
 * Subscription dialog. Start waits until the IAP manager is ready, then fills the weekly label
 * with the localized price. Each subscribe button starts a purchase and closes the dialog when the
 * purchase callback fires. The mask is shown before the dialog opens and hidden by the close
 * callback. After closing, the library's pay banner is removed if the user is now VIP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Purchasing;

public class UIPay : UIFloatDialog
{
    public GameObject mMask;

    public Text uiWeek;
    public Text uiMonth;
    public Text uiYear;

    public string weekDesc;
    public string monthDesc;
    public string yearDesc;

    /// <summary>
    /// Polls every half second, since the product price exists only once the IAP manager is ready.
    /// </summary>
    IEnumerator Start()
    {
        while (!Singleton<IAPManager>.Instance.ready)
        {
            yield return new WaitForSeconds(0.5f);
        }
        Product product = Singleton<IAPManager>.Instance.GetProductByID(IAPManager.weeklyGooglePlaySubscription);
        // weekDesc is a format string whose {0} takes the price; the month and year labels are not
        // filled here.
        uiWeek.text = string.Format(weekDesc, product.metadata.localizedPriceString);
    }

    public void OnSubscriptWeekly()
    {
        Singleton<AdSdk>.Instance.UmengOnEvent("payment_click");
        // The dialog closes whether the purchase succeeded or failed.
        Singleton<IAPManager>.Instance.BuyProductID(IAPManager.weeklyGooglePlaySubscription, delegate (bool result, string productId, string reson)
        {
            Debug.Log("OnSubscriptWeekly: " + result + ", productId: " + productId + ", ？？: " + reson);
            DoClose();
        });
    }

    public void OnSubscriptMonthly()
    {
        Singleton<IAPManager>.Instance.BuyProductID(IAPManager.monthlyGooglePlaySubscription, delegate (bool result, string productId, string reson)
        {
            Debug.Log("OnSubscriptMonthly: " + result + ", productId: " + productId + ", ？？: " + reson);
            DoClose();
        });
    }

    public void OnSubscriptYearly()
    {
        Singleton<IAPManager>.Instance.BuyProductID(IAPManager.yearlyGooglePlaySubscription, delegate (bool result, string productId, string reson)
        {
            Debug.Log("OnSubscriptYearly: " + result + ", productId: " + productId + ", ？？: " + reson);
            DoClose();
        });
    }

    public void RestorePurchases()
    {
        Singleton<IAPManager>.Instance.RestorePurchases();
    }

    protected override void BeforeShow()
    {
        mMask.gameObject.SetActive(true);


        // The mask is hidden by afterCloseCallback when the dialog closes.
        afterCloseCallback = delegate ()
        {
            mMask.gameObject.SetActive(false);
        };
    }

    protected override void AfterClose()
    {
        // Removes the pay banner only when the library is open and the purchase made the user VIP.
        if (UIControl.gUIControl.uiLibrary.gameObject.activeSelf && Singleton<IAPManager>.Instance.IsVIP())
        {
            UIControl.gUIControl.uiLibrary.CleanPayBanner();
        }
    }


}
