/*
 * Wraps Unity IAP for two non-consumable premium unlocks and six consumable megacoin packs, and
 * acts as the store listener. Start initializes purchasing. OnInitialized stores the controller
 * and re-applies premium unlocks from receipts that pass the Google Play tangle validator. A Buy
 * method records a completion callback and starts a purchase. ProcessPurchase later validates the
 * receipt, logs the sale to PlayFab and Unity Analytics, grants the premium flag or adds megacoins
 * to saved settings, and then runs the callback once. The price getters return localized store
 * strings, or N/A before initialization.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Analytics;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;

public class PurchaseManager : SingletonPermanent<PurchaseManager>, IStoreListener
{
    private IStoreController m_StoreController;          // The Unity Purchasing system.
    private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Master switch: when it is false, ProcessPurchase still completes transactions but grants and
    /// logs nothing.
    /// </summary>
    public bool PURCHASEAVAILABLE = true;
    /// <summary>
    /// Gates the premium unlocks both at purchase time and when they are restored from receipts in
    /// OnInitialized; the megacoin packs ignore it. When it is false, premium purchases also skip
    /// their callback.
    /// </summary>
    public bool BADGESENABLED = true;

    /// <summary>
    /// Reflects the store's initialization outcome: true after OnInitialized, false after
    /// OnInitializeFailed.
    /// </summary>
    public bool purchaseAvailable;

    /// <summary>
    /// Completion action for the purchase in flight. Each Buy call overwrites it, and
    /// ProcessPurchase clears it after one run, so only the latest caller is notified.
    /// </summary>
    private System.Action _callback;

    /// <summary>
    /// Raised by every Buy method before the store request.
    /// </summary>
    public bool isPurchasing;

    //Product Names

    public string premiumIdleID = "premiumidle";
    /// <summary>
    /// Each ID must match a product registered in InitializePurchasing and a branch in
    /// ProcessPurchase. IDs are compared ordinally, so case matters.
    /// </summary>
    public string premiumLiveID = "premiumlive";
    public string megacoins1ID = "megacoins1";
    public string megacoins2ID = "megacoins2";
    public string megacoins3ID = "megacoins3";
    public string megacoins4ID = "megacoins4";
    public string megacoins5ID = "megacoins5";
    public string megacoins6ID = "megacoins6";

    //Mega Coin Amounts

    public int megacoins1Amount = 30;
    /// <summary>
    /// Amount credited per pack, paired by number with the matching ID; for example, megacoins3
    /// adds 180 to generalSettings.megaCash.
    /// </summary>
    public int megacoins2Amount = 90;
    public int megacoins3Amount = 180;
    public int megacoins4Amount = 400;
    public int megacoins5Amount = 900;
    public int megacoins6Amount = 2400;


    /// <summary>
    /// Leaves the controller null, so IsInitialized stays false; Buy calls then only log, and the
    /// price getters return N/A.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {

        purchaseAvailable = false;
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

    } 

    /// <summary>
    /// Returning Complete tells Unity IAP the transaction is finished, so it is not redelivered.
    /// This holds even when the receipt fails validation or the ID matches no branch.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        


        bool validPurchase = true; // Presume valid for platforms with no R.V.
        // Checks receipt signatures against the GooglePlayTangle data and the app identifier;
        // Validate throws IAPSecurityException on a bad receipt.
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), null, Application.identifier);
        {
            try
            {
                // On Google Play, result will have a single product Id.
                // On Apple stores, receipts contain multiple products.
                IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                // Only a security exception marks the receipt invalid; any other exception from
                // Validate propagates out of ProcessPurchase.
                validPurchase = false;
            }
        }
        Debug.Log("ORVEN: ProcessPurchase");
        // Logging runs before the product is matched, so an unknown ID is still reported but
        // grants nothing.
        if (PURCHASEAVAILABLE && validPurchase)
        {
            LogPurchaseEvent(args.purchasedProduct.definition.id);
            // The badge updates only when a GuiManager exists, while the GameManager flag is set
            // in any case. The callback runs only inside the BADGESENABLED branch.
            if (String.Equals(args.purchasedProduct.definition.id, premiumIdleID, StringComparison.Ordinal))
            {
                if (BADGESENABLED)
                {
                    if (GuiManager.instance != null)
                    {
                        GuiManager.Instance.SetPremiumIdle(true);
                    }
                    GameManager.Instance.SetPremiumIdle();
                    // The callback is cleared after one run, so the next grant cannot fire it
                    // again.
                    if (_callback != null)
                    {
                        _callback();
                        _callback = null;
                    }
                }
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, premiumLiveID, StringComparison.Ordinal))
            {
                // Premium live mirrors premium idle, calling SetPremiumLive on the GUI and on
                // GameManager.
                if (BADGESENABLED)
                {
                    if (GuiManager.instance != null)
                    {
                        GuiManager.Instance.SetPremiumLive(true);
                    }
                    GameManager.Instance.SetPremiumLive();
                    if (_callback != null)
                    {
                        _callback();
                        _callback = null;
                    }
                }
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }


            else if (String.Equals(args.purchasedProduct.definition.id, megacoins1ID, StringComparison.Ordinal))
            {
                // Adds 30 megacoins and saves the general settings at once. The callback sits
                // outside the SaveGameManager check, so it runs either way.
                if (SaveGameManager.instance != null)
                {
                    SaveGameManager.Instance.generalSettings.megaCash += megacoins1Amount;
                    SaveGameManager.Instance.SaveGeneralSettings();

                }
                if (_callback != null)
                {
                    _callback();
                    _callback = null;
                }
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, megacoins2ID, StringComparison.Ordinal))
            {
                // Each megacoin branch repeats the first with its own amount; megacoins2 adds 90.
                if (SaveGameManager.instance != null)
                {
                    SaveGameManager.Instance.generalSettings.megaCash += megacoins2Amount;
                    SaveGameManager.Instance.SaveGeneralSettings();

                }
                if (_callback != null)
                {
                    _callback();
                    _callback = null;
                }
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, megacoins3ID, StringComparison.Ordinal))
            {
                if (SaveGameManager.instance != null)
                {
                    SaveGameManager.Instance.generalSettings.megaCash += megacoins3Amount;
                    SaveGameManager.Instance.SaveGeneralSettings();

                }
                if (_callback != null)
                {
                    _callback();
                    _callback = null;
                }
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, megacoins4ID, StringComparison.Ordinal))
            {
                if (SaveGameManager.instance != null)
                {
                    SaveGameManager.Instance.generalSettings.megaCash += megacoins4Amount;
                    SaveGameManager.Instance.SaveGeneralSettings();

                }
                if (_callback != null)
                {
                    _callback();
                    _callback = null;
                }
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, megacoins5ID, StringComparison.Ordinal))
            {
                if (SaveGameManager.instance != null)
                {
                    SaveGameManager.Instance.generalSettings.megaCash += megacoins5Amount;
                    SaveGameManager.Instance.SaveGeneralSettings();

                }
                if (_callback != null)
                {
                    _callback();
                    _callback = null;
                }
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, megacoins6ID, StringComparison.Ordinal))
            {
                if (SaveGameManager.instance != null)
                {
                    SaveGameManager.Instance.generalSettings.megaCash += megacoins6Amount;
                    SaveGameManager.Instance.SaveGeneralSettings();

                }
                if (_callback != null)
                {
                    _callback();
                    _callback = null;
                }
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }

        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Sends the same seven fields to PlayFab (when logEventToPlayFab is on) and to Unity
    /// Analytics, but only when FloorManager, GameManager and SaveGameManager all exist. The
    /// megacoins field is the balance before this purchase is credited.
    /// </summary>
    private void LogPurchaseEvent(string id)
    {
        if (FloorManager.instance != null && GameManager.instance != null && SaveGameManager.instance != null)
        {
            if (PlayFabManager.Instance.logEventToPlayFab)
            {
                var _event = new WriteClientPlayerEventRequest()
                {
                    Body = new Dictionary<string, object>() {
                    { "floorNumber", FloorManager.Instance.allFloors.Count },
                    { "sessionCount", GameManager.Instance.sessionNumber },
                    { "userSegment", GameManager.Instance.userSegment },
                    { "megacoins", SaveGameManager.Instance.generalSettings.megaCash },
                    { "buildID", GameManager.Instance.buildID },
                    { "buildNumber", GameManager.Instance.buildNumber },
                    { "productID", id }
                },
                    EventName = "productPurchase"
                };
                // Fire and forget: the result only reaches the console and never affects the
                // purchase outcome.
                PlayFabClientAPI.WritePlayerEvent(_event,
                    (WriteEventResponse result) => {
                        Debug.Log("Success");
                    },
                    (PlayFabError error) => {
                        Debug.LogError(error.GenerateErrorReport());
                    });
            }
            // The Analytics event is sent whenever the three managers exist, regardless of the
            // PlayFab switch.
            Analytics.CustomEvent("productPurchase",
            new Dictionary<string, object>
            {
                    { "floorNumber", FloorManager.Instance.allFloors.Count },
                    { "sessionCount", GameManager.Instance.sessionNumber },
                    { "userSegment", GameManager.Instance.userSegment },
                    { "megacoins", SaveGameManager.Instance.generalSettings.megaCash },
                    { "buildID", GameManager.Instance.buildID },
                    { "buildNumber", GameManager.Instance.buildNumber },
                    { "productID", id }
            });
        }

    }


    /// <summary>
    /// Only logs the store-specific ID and the reason; _callback stays set until the next Buy
    /// overwrites it.
    /// </summary>
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
  
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

    }

    /// <summary>
    /// Restores the non-consumable unlocks: each premium product that has a receipt is validated
    /// and, on success, applied to the GUI badge and to GameManager.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        if (BADGESENABLED)
        {
            bool validPurchase = true; // Presume valid for platforms with no R.V.

            CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), null, Application.identifier);
            if (m_StoreController.products.WithID(premiumIdleID).hasReceipt)
            {
                try
                {
                    // The validated receipts are discarded; only whether Validate throws matters
                    // here.
                    IPurchaseReceipt[] result = validator.Validate(m_StoreController.products.WithID(premiumIdleID).receipt);
                }
                catch (IAPSecurityException)
                {
                    Debug.Log("Invalid receipt, not unlocking content");
                    validPurchase = false;
                }
                // On a valid receipt the unlock is applied as in ProcessPurchase, but _callback is
                // not invoked.
                if (validPurchase)
                {
                    if (GuiManager.instance != null)
                    {
                        GuiManager.Instance.SetPremiumIdle(true);
                    }
                    GameManager.Instance.SetPremiumIdle();
                }
            }
            if (m_StoreController.products.WithID(premiumLiveID).hasReceipt)
            {
                try
                {
                    IPurchaseReceipt[] result = validator.Validate(m_StoreController.products.WithID(premiumLiveID).receipt);
                }
                catch (IAPSecurityException)
                {
                    Debug.Log("Invalid receipt, not unlocking content");
                    validPurchase = false;
                }
                if (validPurchase)
                {
                    if (GuiManager.instance != null)
                    {
                        GuiManager.Instance.SetPremiumLive(true);
                    }
                    GameManager.Instance.SetPremiumLive();
                }
            }
        }
        // Set after the restoration step, even when BADGESENABLED skipped it.
        purchaseAvailable = true;

    }
    /// <summary>
    /// The IsInitialized guard in InitializePurchasing also blocks repeat initialization.
    /// </summary>
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }
    #region Prices

    /// <summary>
    /// Returns the store's localized price string. Before initialization, or for an unknown ID, the
    /// result stays N/A.
    /// </summary>
    public string GetLivePrice()
    {
        string localPrice = "N/A";
        if (IsInitialized())
        {
            // WithID returns null for an ID that is not in the configured catalog.
            if (m_StoreController.products.WithID(premiumLiveID) != null)
            {
                localPrice = m_StoreController.products.WithID(premiumLiveID).metadata.localizedPriceString;
            }
        }
        return localPrice;
    }
    public string GetIdlePrice()
    {
        string localPrice = "N/A";
        if (IsInitialized())
        {
            if (m_StoreController.products.WithID(premiumIdleID) != null)
            {
                localPrice = m_StoreController.products.WithID(premiumIdleID).metadata.localizedPriceString;
            }
        }
        return localPrice;
    }
    /// <summary>
    /// Each remaining getter follows the same pattern, differing only in the product ID.
    /// </summary>
    public string GetMega1Price()
    {
        string localPrice = "N/A";
        if (IsInitialized())
        {
            if (m_StoreController.products.WithID(megacoins1ID) != null)
            {
                localPrice = m_StoreController.products.WithID(megacoins1ID).metadata.localizedPriceString;
            }
        }
        return localPrice;
    }
    public string GetMega2Price()
    {
        string localPrice = "N/A";
        if (IsInitialized())
        {
            if (m_StoreController.products.WithID(megacoins2ID) != null)
            {
                localPrice = m_StoreController.products.WithID(megacoins2ID).metadata.localizedPriceString;
            }
        }
        return localPrice;
    }
    public string GetMega3Price()
    {
        string localPrice = "N/A";
        if (IsInitialized())
        {
            if (m_StoreController.products.WithID(megacoins3ID) != null)
            {
                localPrice = m_StoreController.products.WithID(megacoins3ID).metadata.localizedPriceString;
            }
        }
        return localPrice;
    }
    public string GetMega4Price()
    {
        string localPrice = "N/A";
        if (IsInitialized())
        {
            if (m_StoreController.products.WithID(megacoins4ID) != null)
            {
                localPrice = m_StoreController.products.WithID(megacoins4ID).metadata.localizedPriceString;
            }
        }
        return localPrice;
    }
    public string GetMega5Price()
    {
        string localPrice = "N/A";
        if (IsInitialized())
        {
            if (m_StoreController.products.WithID(megacoins5ID) != null)
            {
                localPrice = m_StoreController.products.WithID(megacoins5ID).metadata.localizedPriceString;
            }
        }
        return localPrice;
    }
    public string GetMega6Price()
    {
        string localPrice = "N/A";
        if (IsInitialized())
        {
            if (m_StoreController.products.WithID(megacoins6ID) != null)
            {
                localPrice = m_StoreController.products.WithID(megacoins6ID).metadata.localizedPriceString;
            }
        }
        return localPrice;
    }

    #endregion

    /// <summary>
    /// Registers all eight IDs with their product types and hands this object to
    /// UnityPurchasing.Initialize. The store answers asynchronously through OnInitialized or
    /// OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // StandardPurchasingModule selects the store for the current platform.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Non-consumable premium items come back through receipts in OnInitialized; consumable
        // megacoin packs can be bought repeatedly and are credited only in ProcessPurchase.
        builder.AddProduct(premiumIdleID, ProductType.NonConsumable);
        builder.AddProduct(premiumLiveID, ProductType.NonConsumable);


        builder.AddProduct(megacoins1ID, ProductType.Consumable);
        builder.AddProduct(megacoins2ID, ProductType.Consumable);
        builder.AddProduct(megacoins3ID, ProductType.Consumable);
        builder.AddProduct(megacoins4ID, ProductType.Consumable);
        builder.AddProduct(megacoins5ID, ProductType.Consumable);
        builder.AddProduct(megacoins6ID, ProductType.Consumable);


        UnityPurchasing.Initialize(this, builder);


    }

    /// <summary>
    /// Both references come from OnInitialized; they stay null until it runs, including after a
    /// failed initialization.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Stores the callback and raises isPurchasing before asking the store. The callback then waits
    /// in _callback until ProcessPurchase grants a product or a later Buy replaces it.
    /// </summary>
    public void BuyLive(System.Action pCallback)
    {
        isPurchasing = true;
        _callback = pCallback;
        BuyProductID(premiumLiveID);
    }
    public void BuyIdle(System.Action pCallback)
    {
        isPurchasing = true;
        _callback = pCallback;
        BuyProductID(premiumIdleID);
    }
    /// <summary>
    /// Megacoin pack N buys megacoinsNID; ProcessPurchase credits megacoinsNAmount.
    /// </summary>
    public void BuyMega1(System.Action pCallback)
    {
        isPurchasing = true;
        _callback = pCallback;

        BuyProductID(megacoins1ID);
    }
    public void BuyMega2(System.Action pCallback)
    {
        isPurchasing = true;
        _callback = pCallback;
        BuyProductID(megacoins2ID);
    }
    public void BuyMega3(System.Action pCallback)
    {
        isPurchasing = true;
        _callback = pCallback;
        BuyProductID(megacoins3ID);
    }
    public void BuyMega4(System.Action pCallback)
    {
        isPurchasing = true;
        _callback = pCallback;
        BuyProductID(megacoins4ID);
    }
    public void BuyMega5(System.Action pCallback)
    {
        isPurchasing = true;
        _callback = pCallback;
        BuyProductID(megacoins5ID);
    }
    public void BuyMega6(System.Action pCallback)
    {
        isPurchasing = true;
        _callback = pCallback;
        BuyProductID(megacoins6ID);
    }

    /// <summary>
    /// Purchases only when the store is initialized and the product exists and is
    /// availableToPurchase; otherwise it just logs. The result arrives later through
    /// ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // InitiatePurchase returns at once; the store UI and the result follow
                // asynchronously.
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
}
