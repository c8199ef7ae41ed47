/*
 * Drives in-app purchases through UM_InAppService. Each enable connects to the store. On success
 * it registers a MyTransactionObserver and appends to a label the price of the product whose id
 * equals GameSaver.Instance.ChaptersBoughtSave, and on failure it shows the error text. Purchase
 * and restore requests only queue work with the client. Their results reach MyTransactionObserver,
 * which passes purchased or restored product ids to GameSaver.SaveID and finishes every
 * transaction except deferred ones.
 */
using UnityEngine;
using SA.CrossPlatform.InApp;
using UnityEngine.UI;
using SA.Foundation.Templates;
using TMPro;
using Kochava;

public class InAppPurchaseController : MonoBehaviour 
{
    public Text ConnectionErrorText;
    public TextMeshProUGUI AllChaptersCurrencyDisplayText;

    /// <summary>
    /// Connects on every enable, so each enable registers a new observer and may append the price
    /// again.
    /// </summary>
    private void OnEnable()
    {
        ConnectToServer();
    }

    public void PrintProducts()
    {
        foreach (var product in UM_InAppService.Client.Products)
        {
            Debug.Log("product.Id: " + product.Id);
            Debug.Log("product.Price: " + product.Price);
            Debug.Log("product.PriceInMicros: " + product.PriceInMicros);
            Debug.Log("product.Title: " + product.Title);
            Debug.Log("product.Description: " + product.Description);
            Debug.Log("product.PriceCurrencyCode: " + product.PriceCurrencyCode);
            Debug.Log("product.Icon: " + product.Icon);
            Debug.Log("product.Type: " + product.Type);
            Debug.Log("product.IsActive: " + product.IsActive.ToString());
        }
    }

    public void ConnectToServer()
    {
        // The lambda runs when the client reports the connection result, not during this call.
        UM_InAppService.Client.Connect(connectionResult => 
        {
            if(connectionResult.IsSucceeded)
            {
                Debug.Log("Connection succesful: " + connectionResult.IsSucceeded);
                var observer = new MyTransactionObserver();
                UM_InAppService.Client.SetTransactionObserver(observer);
                foreach (var product in UM_InAppService.Client.Products)
                {
                    Debug.Log(product.Id);
                    Debug.Log(product.Price);
                    Debug.Log(product.PriceCurrencyCode);
                    // Only the product matching the saved chapters id is shown. The return stops
                    // at the first match.
                    if(product.Id == GameSaver.Instance.ChaptersBoughtSave)
                    {
                        // += appends to the label's existing text rather than replacing it.
                        AllChaptersCurrencyDisplayText.text += product.Price + " " + product.PriceCurrencyCode;
                        return;
                    }
                }

            }
            else
            {
                Debug.Log("Connection failed: " + connectionResult.Error.FullMessage);
                // Shows the store's error message to the player.
                ConnectionErrorText.text = connectionResult.Error.FullMessage;
            }
            
        });
    }

    public void PaymentRequest()
    {
        string productId = "your.product.id1.here";
        UM_InAppService.Client.AddPayment(productId);
    }

    public void BuyAllChapters()
    {
        // Uses the same id whose price was displayed after connecting.
        string productId = GameSaver.Instance.ChaptersBoughtSave;
        UM_InAppService.Client.AddPayment(productId);
    }

    public void RestorePurchases()
    {
        // Restored products come back through the observer as Restored transactions.
        UM_InAppService.Client.RestoreCompletedTransactions();
    }
}

//Observer class defined
public class MyTransactionObserver : UM_iTransactionObserver
{
    /// <summary>
    /// Purchased and Restored both unlock the product before finishing. Failed is finished without
    /// an unlock. Deferred is left open, so a later update can still arrive for it.
    /// </summary>
    public void OnTransactionUpdated(UM_iTransaction transaction)
    {
        switch (transaction.State)
        {
            case UM_TransactionState.Purchased:
                Debug.Log("Purchased: " + transaction.ProductId);
                // Sends a Kochava purchase event with a constant price, named after the saved
                // chapters id rather than the transaction's product.
                Kochava.Tracker.SendEvent(new Kochava.Event(Kochava.EventType.Purchase) { price = 2.99f, name = GameSaver.Instance.ChaptersBoughtSave });
                UnlockProduct(transaction);
                // Finishing comes after UnlockProduct so the unlock is saved before the store
                // closes the transaction.
                UM_InAppService.Client.FinishTransaction(transaction);
                break;

            case UM_TransactionState.Restored:
                Debug.Log("Restored: " + transaction.ProductId);
                UnlockProduct(transaction);
                UM_InAppService.Client.FinishTransaction(transaction);
                break;
            case UM_TransactionState.Deferred:
                Debug.Log("Deferred: " + transaction.ProductId);
                break;
            case UM_TransactionState.Failed:
                Debug.Log("Failed: " + transaction.ProductId);
                UM_InAppService.Client.FinishTransaction(transaction);
                break;
        }
    }

    void PrintTransactionInfo(UM_iTransaction transaction)
    {
        Debug.Log("transaction.Id: " + transaction.Id);
        Debug.Log("transaction.State: " + transaction.State);
        Debug.Log("transaction.ProductId: " + transaction.ProductId);
        Debug.Log("transaction.Timestamp: " + transaction.Timestamp);
    }

    //Store product id for the future usage, to show to usert hat his product can be accessed now
    void UnlockProduct(UM_iTransaction transaction)
    {
        Debug.Log("Unlocked: " + transaction.ProductId);
        // The save itself is handled by GameSaver.
        GameSaver.SaveID(transaction.ProductId);
    }

    public void OnRestoreTransactionsComplete(SA_Result result)
    {
        
    }
}
