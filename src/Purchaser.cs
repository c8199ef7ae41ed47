using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Implements the Unity IAP store listener; purchase results arrive through the callbacks below.
/// </summary>
public class Purchaser : MonoBehaviour , IStoreListener
{
    public GameObject LoadingObject;

    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    /// <summary>
    /// Static, so one store connection is shared by every Purchaser and survives scene loads.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public Text PurchaseAllChaptersText;

    void Start()
    {
        // Only the first instance starts initialization; later ones reuse the static controller.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // One non-consumable product, whose ID is also the key later passed to GameSaver.SaveID.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(GameSaver.Instance.ChaptersBoughtSave, ProductType.NonConsumable);

        // Asynchronous; the result arrives in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Both are set together in OnInitialized, so either being null means not ready.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyNonConsumableAllChapters()
    {
        BuyProductID(GameSaver.Instance.ChaptersBoughtSave);
    }
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                // The loading overlay is shown only when a purchase really starts; ProcessPurchase
                // or OnPurchaseFailed hides it.
                LoadingObject.SetActive(true);
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    /// <summary>
    /// Each guard returns silently, leaving the text as it was.
    /// </summary>
    void SetPriceText(IStoreController controller, int productIndex, Text text)
    {
        // No text to set!
        if (text == null)
        {
            return;
        }

        // Controller or products not set up
        if (controller == null || controller.products == null || controller.products.all == null)
        {
            return;
        }

        // Not enough products
        if (controller.products.all.Length <= productIndex)
        {
            return;
        }

        text.text = controller.products.all[productIndex].metadata.localizedPriceString;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Index 0 is the only product added in InitializePurchasing.
        SetPriceText(controller, 0, PurchaseAllChaptersText);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The all chapters product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, GameSaver.Instance.ChaptersBoughtSave, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Must be saved before returning Complete, because the store will not deliver this
            // purchase again.
            GameSaver.SaveID(GameSaver.Instance.ChaptersBoughtSave);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Also runs for restored or unrecognized products, when the overlay may never have been
        // shown.
        LoadingObject.SetActive(false);

        // Return a flag indicating wither this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        LoadingObject.SetActive(false);
    }
}
