/*
 * Keeps the player's booster count as a lazily created singleton, persisted under "boosterStock"
 * in uFuga purchase storage. Purchases go through PurchaseManager, whose callbacks update the
 * count, set the "boosters" flag and raise onPurchaseFinished or onPurchaseFailed. The value
 * INFINITE marks unlimited boosters, so every method that changes the count skips it.
 */
using UnityEngine;
using Beltalix;
using uFuga = Beltalix.uFuga;

public class BoosterStoreManager 
{
    // VARIABLES
    private static BoosterStoreManager _instance = null;

    public const int INFINITE = 2147483647; //equals 2^31 -1 which is the biggest number a 32bit integer can store

    public const int BOOSTERS_IN_PACK = 50;
    public const string PID_BOOSTERPACK = "boosterpack";
    public const string PID_INFINITE = "infiniteboosters";

    /// <summary>
    /// Holds either a finite count or INFINITE. Each change to a finite count is saved at once.
    /// </summary>
    private int _stock;

    // CONSTRUCTOR
    private BoosterStoreManager()
    {
        //get current stock stored locally
        if (!uFuga.Storage.purchases.Has("boosterStock"))
        {
            _stock = 10; //new user has a start stock of 10 boosters
        }
        else {
            _stock = uFuga.Storage.purchases.GetInt("boosterStock");
        }

        //unlock/store infinite boosters if purchase has been made
        if (PurchaseManager.Instance.HasPurchased(PID_INFINITE))
        {
            // An infinite purchase overrides any saved count, including a new player's starting
            // 10.
            _stock = INFINITE;
            uFuga.Storage.purchases.Set("boosters", true, true);
        }

        SaveStock();

        // This check comes after SaveStock, so the unlock-all INFINITE is held in memory only and
        // the saved count stays unchanged.
        bool unlockAll = uFuga.Storage.temporary.GetBool("UnlockAll");
        if (unlockAll)
        {
            _stock = INFINITE;
        }
    }
    
    // PROPERTIES
    public static BoosterStoreManager Instance 
    {
        get 
        {
            // The first access runs the constructor, which reads storage and queries
            // PurchaseManager.Instance.
            if (_instance == null) 
            {
                _instance = new BoosterStoreManager();
            }
            return _instance;
        }
    }

    


    private void SaveStock() //save to local storage
    {
        uFuga.Storage.purchases.Set("boosterStock", _stock, true);
    }

    /// <summary>
    /// Adds nothing once the stock is INFINITE, so a pack bought on top of unlimited boosters keeps
    /// the sentinel.
    /// </summary>
    private void AddStock(int pCount)
    {
        if (_stock != INFINITE)
        {
            _stock += pCount;
            SaveStock();
        }
    }

    public void TryPurchaseBoosterPack()
    {
        if (_stock == INFINITE)
        {
            Debug.LogWarning("Attempted to purchase booster pack when user already has infinite boosters");
            // Goes straight to the success path with an empty transaction id. AddStock ignores the
            // pack, but the flag is still set and listeners are still notified.
            OnFinished(PID_BOOSTERPACK, string.Empty);
        }
        else
        {
            Debug.Log("Attempting to buy a pack of boosters");
            PurchaseManager.Instance.Purchase(PID_BOOSTERPACK, 1, OnFinished, OnError);
        }
    }

    public void TryPurchaseInfiniteBoosters()
    {
        if (_stock == INFINITE)
        {
            Debug.LogWarning("Attempted to purchase infinite boosters when user already has infinite boosters");
            OnFinished(PID_INFINITE, string.Empty);
        }
        else
        {
            Debug.Log("Attempting to unlock infinite boosters");
            PurchaseManager.Instance.Purchase(PID_INFINITE, 1, OnFinished, OnError);
        }
    }

    public delegate void PurchaseFinishedHandler(string pId);

    public event PurchaseFinishedHandler onPurchaseFinished;

    private void OnFinished(string pId, string pTransactionId)
    {
        Debug.Log("Finished purchasing " + pId);

        // With a pack, a stock of 10 becomes 10 + 50 = 60 and is saved.
        if (pId == PID_BOOSTERPACK)
        { 
            AddStock(BOOSTERS_IN_PACK);
        }//end if pack
        else if (pId == PID_INFINITE)
        {
            _stock = INFINITE;
            SaveStock();
        }//end if infinite

        Debug.Log("ALL BOOSTERS HAS BEIN BOUGHT!");

        // Set for any finished id, not only the two known products.
        uFuga.Storage.purchases.Set("boosters", true, true);

        if (onPurchaseFinished != null)
        {
            onPurchaseFinished(pId);
        }
    }

    /// <summary>
    /// Makes the stock unlimited and saves it. The "boosters" flag is written only when
    /// savePurchase is true.
    /// </summary>
    public void RestoreInfinite(bool savePurchase)
    {
        _stock = INFINITE;
        SaveStock();
        if (savePurchase)
        {
            uFuga.Storage.purchases.Set("boosters", true, true);
        }
    }


    public delegate void PurchaseFailedHandler(bool pCanceled, string pId, string pMessage);

    public event PurchaseFailedHandler onPurchaseFailed;

    /// <summary>
    /// Only logs the failure and forwards it to listeners. The stock is left unchanged.
    /// </summary>
    private void OnError(bool pCanceled, string pId, string pMessage)
    {
        if (pCanceled)
        {
            Debug.Log("Canceled purchasing " + pMessage);
        }
        else
        {
            Debug.Log("Error purchasing " + pMessage);
        }

        if (onPurchaseFailed != null)
        {
            onPurchaseFailed(pCanceled, pId, pMessage);
        }
    }

    public void ExpendStock()
    {
        // A stock of 0 stays 0, and an INFINITE stock is never reduced.
        if (_stock > 0 && _stock != INFINITE)
        {
            _stock--;
            SaveStock();
        }
    }

    public int stock
    {
        get { return _stock; }
    }

    public void Update()
    {

    }

    /// <summary>
    /// Static, so it reads the stored flag without creating the instance or loading the stock.
    /// </summary>
    public static bool HasUnlocked()
    {
        return uFuga.Storage.purchases.GetBool("boosters");
    }


    public void AddToStock(int num)
    {
        if (_stock != INFINITE)
        {
            _stock += num;
            SaveStock();
        }
    }
}
