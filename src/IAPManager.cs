/*
 * Wraps Unity IAP for three subscriptions. InitializePurchasing registers the weekly, monthly and
 * yearly products, and the store answers through the IStoreListener methods, which store the
 * controller and fire the saved init callback. BuyProductID keeps one pending purchase callback,
 * which ProcessPurchase or OnPurchaseFailed clears and then calls with the result. IsVIP is true
 * when any of the three products holds a receipt. RestorePurchases asks the Google Play extension
 * to restore transactions and logs the outcome.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : Singleton<IAPManager>, IStoreListener
{
    public static string weeklyGooglePlaySubscription = "vip.subscription.weekly";
    public static string monthlyGooglePlaySubscription = "vip.subscription.monthly";
    public static string yearlyGooglePlaySubscription = "vip.subscription.yearly";

    IStoreController storeController;
    IExtensionProvider storeExtensionProvider;
    Callback initedCallback;
    Callback<bool, string, string> purchaseCallback;

    public bool ready
    {
        get { return storeController != null && storeExtensionProvider != null; }
    }

    public void InitializePurchasing(Callback onInited)
    {
        initedCallback = onInited;
        // When already initialized, the callback runs at once instead of initializing again.
        if (ready)
        {
            OnInitedCallback();
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(weeklyGooglePlaySubscription, ProductType.Subscription);
        builder.AddProduct(monthlyGooglePlaySubscription, ProductType.Subscription);
        builder.AddProduct(yearlyGooglePlaySubscription, ProductType.Subscription);
        UnityPurchasing.Initialize(this, builder);
    }

    void OnInitedCallback()
    {
        // The callback runs once and is then cleared, so a later store reply with no new callback
        // does nothing.
        if (initedCallback != null)
        {
            initedCallback();
            initedCallback = null;
        }
    }

    public Product GetProductByID(string productId)
    {
        // Null before initialization, or when WithID finds no product with that ID.
        return ready ? storeController.products.WithID(productId) : null;
    }

    public bool IsVIP()
    {
        if (!ready)
        {
            return false;
        }
        foreach (Product product in storeController.products.all)
        {
            // Only a receipt on one of the three subscription IDs counts.
            if (product.hasReceipt && (product.definition.id == weeklyGooglePlaySubscription
                || product.definition.id == monthlyGooglePlaySubscription
                || product.definition.id == yearlyGooglePlaySubscription))
            {
                return true;
            }
        }
        return false;
    }

    public void BuyProductID(string productId, Callback<bool, string, string> callback)
    {
        Product product = GetProductByID(productId);
        if (product == null)
        {
            Debug.Log("IAPManager BuyProductID: not ready or no product " + productId);
            if (callback != null)
            {
                // The callback gets false with NotInitialized before the store is ready, or
                // ProductUnavailable when the ID is not in the catalogue.
                callback(false, productId, ready ? "ProductUnavailable" : "NotInitialized");
            }
            return;
        }
        // A new purchase replaces any callback still pending from an earlier one.
        purchaseCallback = callback;
        storeController.InitiatePurchase(product);
    }

    public void RestorePurchases()
    {
        if (!ready)
        {
            Debug.Log("IAPManager RestorePurchases: not initialized");
            return;
        }
        storeExtensionProvider.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions((bool result) =>
        {
            Debug.Log("IAPManager RestorePurchases result = " + result + ", vip = " + IsVIP());
        });
    }

    void FinishPurchase(bool result, string productId, string reason)
    {
        // The field is cleared before the call, so a purchase started inside the callback keeps
        // its own callback.
        Callback<bool, string, string> callback = purchaseCallback;
        purchaseCallback = null;
        if (callback != null)
        {
            callback(result, productId, reason);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAPManager OnInitialized");
        storeController = controller;
        storeExtensionProvider = extensions;
        OnInitedCallback();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // After a failed init, ready stays false and the saved init callback is not called.
        Debug.Log("IAPManager OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("IAPManager ProcessPurchase: " + args.purchasedProduct.definition.id);
        FinishPurchase(true, args.purchasedProduct.definition.id, string.Empty);
        // Complete tells the store this purchase is finished, so it is not delivered again as
        // pending.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("IAPManager OnPurchaseFailed: " + product.definition.id + ", " + failureReason);
        // The failure reason's enum name becomes the reason string.
        FinishPurchase(false, product.definition.id, failureReason.ToString());
    }
}
