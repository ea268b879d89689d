/*
 * Runs Android in-app purchases for the game: it loads the product list from the game server, asks
 * the store about those product IDs, starts store purchases, sends each receipt (signed data plus
 * signature) to the server so stones are credited, then consumes the store purchase. Store results
 * arrive as GoogleIABManager events, subscribed in OnEnable, which forward to whatever callback
 * fields the latest store request stored. Server results arrive through the WWWManager delegate
 * methods, which clear whenSuccess, whenFailed and whenCompleted before calling the saved copy.
 * Each new request overwrites the callbacks of the one before it, so requests of one kind should
 * not overlap. Receipts the server has credited are queued in listPurchase and consumed one at a
 * time by the SendConsumePurchase coroutine, and the product list is cached for one minute per age
 * type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// *注記：課金、ガチャページで利用するデータをキャッシュしています！
/// </summary>
public class PurchaseManager : MonoBehaviour, WWWManagerDelegate, WWWOperationDelegate
{
	private const string TAG = "PurchaseManager";

	//
	// (Android)launch の licenseKeyを置いています。
	//
	private static readonly string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    //
    // Singlton method
    //
    private static PurchaseManager instance;
    /// <summary>
    /// Lazily resolves the singleton: a root object named ManagerCollection in the scene, else one
    /// built from the Resources prefab, else a new empty GameObject; it then reuses a
    /// PurchaseManager already on that object or adds one, which in turn runs OnEnable and later
    /// Start.
    /// </summary>
    public static PurchaseManager Instance {
        get {
            if (null == instance) {
                // The leading slash makes Find match only a root-level object.
                GameObject go = GameObject.Find("/ManagerCollection");
                if (null == go)
                {
                    //勝手にロードする
                    UnityEngine.Object obj = Resources.Load("ManagerCollection");
                    if (obj)
                    {
                        go = Instantiate(obj) as GameObject;
                    }

                    if (null == go)
                    {
                        go = new GameObject("ManagerCollection");
                    }


                }
                if (go)
                {
                    // Assignment inside the condition relies on Unity's object-to-bool conversion,
                    // so a missing component falls through to AddComponent.
                    if ((instance = go.GetComponent<PurchaseManager>()))
                    {
                        // cool!
                    }
                    else
                    {
                        instance = go.AddComponent<PurchaseManager>();
                    }
                }
            }
            return instance;
        }
    }

    // Android
    private bool AndroidSupported;

    ////////////////////////////////////////////////////////////
    // For Purchase
    private string purchaseProductId;
    /// <summary>
    /// One slot per store event, each filled by the request that expects that event and replaced by
    /// the next such request.
    /// </summary>
    private Action whenBillingSupported;
    private Action<string> whenBillingNotSupported;
    private Action<List<GooglePurchase>, List<GoogleSkuInfo>> whenInventorySucceeded;
    private Action<string> whenInventoryFailed;
    private Action<GooglePurchase> whenPurchaseSucceeded;
    private Action<string> whenPurchaseFailed;
    private Action<GooglePurchase> whenConsumePurchaseSucceeded;
    private Action<string> whenConsumePurchaseFailed;
    private MonoBehaviour mParent;

    /// <summary>
    /// Server callbacks: WWWSuccess runs whenSuccess, which usually installs whenCompleted;
    /// Complete then runs whenCompleted on success or whenFailed on error.
    /// </summary>
    private Action<WWWOperation> whenSuccess;
    private Action<WWW_ERROR_CODE> whenFailed;
    private Action whenCompleted;

    /// <summary>
    /// Holds one cached list result together with its age type and expiry time; see
    /// RequestPurchaseGetList.
    /// </summary>
    private WWWCacheRecord<GameUtility.AgeType> cacheRequestPurchaseGetList = new WWWCacheRecord<GameUtility.AgeType>();

    // for Android
    private bool androidDetailLogging = true;
    private bool androidAutoVerifySignatures = true;

    // Product ID のリスト
    private Dictionary<string, PurchaseModel> productList;

    // Product ID の順序保存リスト
    private List<string> productIdList;
    /// <summary>
    /// Guard that lets only one SendConsumePurchase loop run; later starts exit at once while it is
    /// true.
    /// </summary>
    private bool IsSendConsumePurchase { get; set; }
    /// <summary>
    /// Set after each consumeProduct call and cleared by consumePurchaseSucceededEvent; the consume
    /// loop waits frame by frame while it is true.
    /// </summary>
    private bool IsConsumeWaitingReply { get; set; }

    /// <returns>null if product is not found.</returns>
    public PurchaseModel GetProduct(string productId)
    {
        if (null == productList) return null;
        if (!productList.ContainsKey(productId)) return null;
        PurchaseModel model = productList[productId];
        if (0 == model.price) return null;
    
        return model;
    }

	/// <summary>
	/// Uses the same three checks as GetProduct, as a bool.
	/// </summary>
	public bool IsProductValid(string productId)
    {
        if (null == productList) return false;
        if (!productList.ContainsKey(productId)) return false;
        PurchaseModel model = productList[productId];
        if (0 == model.price) return false;

        return true;
    }

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// The logging and signature flags are set before GoogleIAB.init is reached through
    /// InitAndroid; both callbacks are null there, so the billing result only sets
    /// AndroidSupported.
    /// </summary>
    void Initialize()
    {
        GoogleIAB.enableLogging(androidDetailLogging);
        GoogleIAB.setAutoVerifySignatures(androidAutoVerifySignatures);

        // 購入可能かどうかを判定
        InitAndroid(null, null);
    }


    #region Event

    /// <summary>
    /// OnDisable removes exactly these handlers, so disabling and re-enabling the component does
    /// not subscribe them twice.
    /// </summary>
    void OnEnable()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
    }

    void OnDisable()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
    }

    void OnApplicationPause(bool pause)
    {
        if (! pause) {
            if (AndroidSupported) {
                PrintLog("BriterenAccountManager : OnApplicationPause");
            }
        }
    }

    // billing is available.
    public void billingSupportedEvent()
    {
		// Lets later StartPurchase calls skip store initialisation.
		AndroidSupported = true;
        PrintLog("billingSupportedEvent: ");
        if (whenBillingSupported != null) {
            whenBillingSupported();
        } else {
            PrintLog("whenBillingSupported == null");
        }
    }
    
    public void billingNotSupportedEvent(string error)
    {
		AndroidSupported = false;
        PrintLog("billingNotSupportedEvent: " + error);
        if (whenBillingNotSupported != null) {
            whenBillingNotSupported(error);
        } else {
            PrintLog("whenBillingNotSupported == null");
        }
    }

    /// <summary>
    /// CheckIncompletePurchaseAndroid treats the purchases list as receipts still to be sent to the
    /// server and consumed, and reads the skus list for display prices.
    /// </summary>
    public void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        PrintLog("queryInventorySucceededEvent");
        if (whenInventorySucceeded != null) {
            whenInventorySucceeded(purchases, skus);
        } else {
            PrintLog("whenInventorySucceeded == null");
        }
    }
    
    public void queryInventoryFailedEvent( string error)
    {
        PrintLog("queryInventoryFailedEvent: " + error);
        if (whenInventoryFailed != null) {
            whenInventoryFailed(error);
        } else {
            PrintLog("whenInventoryFailed == null");
        }
    }

    /// <summary>
    /// Only logs; the purchase itself is handled through purchaseSucceededEvent.
    /// </summary>
    public void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        PrintLog("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }

    // Purchase product
    public void purchaseSucceededEvent(GooglePurchase purchase)
    {
        PrintLog("purchaseSucceededEvent: " + purchase);
        if (whenPurchaseSucceeded != null) {
            whenPurchaseSucceeded(purchase);
        } else {
            PrintLog("whenPurchaseSucceeded == null");
        }
    }

    public void purchaseFailedEvent(string error)
    {
        PrintLog("purchaseFailedEvent: " + error);
        if (whenPurchaseFailed != null) {
            whenPurchaseFailed(error);
        } else {
            PrintLog("whenPurchaseFailed == null");
        }
    }

    public void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        // Removing the consumed entry and then clearing the wait flag lets SendConsumePurchase
        // move on to the next queued purchase at its next end-of-frame check.
        RemovePurchaseList(purchase);

        IsConsumeWaitingReply = false;
        PrintLog("consumePurchaseSucceededEvent: " + purchase);
        if (whenConsumePurchaseSucceeded != null) {
            whenConsumePurchaseSucceeded(purchase);
        } else {
            PrintLog("whenConsumePurchaseSucceeded == null");
        }
    }

    /// <summary>
    /// IsConsumeWaitingReply stays true here, so SendConsumePurchase keeps waiting until
    /// StopConsumePurchase stops it.
    /// </summary>
    public void consumePurchaseFailedEvent(string error)
    {
        PrintLog("consumePurchaseFailedEvent: " + error);
        if (whenConsumePurchaseFailed != null) {
            whenConsumePurchaseFailed(error);
        } else {
            PrintLog("whenConsumePurchaseFailed == null");
        }
    }

   

    #endregion

    #region Purchase method

    /// <summary>
    /// Android の初期化の有無を確認する
    /// </summary>
    /// <param name="whenBillingSupported"> デバイスが課金に対応しており、初期化と送信までほぼ成功しているはず</param>
    /// <param name="whenBillingNotSupported">　デバイスか課金に対応していないことがわかったときの対応 </param>
    private void InitAndroid(Action _whenBillingSupported, Action<string> _whenBillingNotSupported)
    {
        AndroidSupported = false;
        PrintLog("init ");
        whenBillingSupported = _whenBillingSupported;
        whenBillingNotSupported = _whenBillingNotSupported;
        GoogleIAB.init(PUBLIC_KEY);
    }

 

    /// <summary>
    /// Android　課金に必要なインベントリを問い合わせる
    /// </summary>
    /// <param name="productIds">必要なインベントリのProductIDのリストから</param>
    /// <param name="_whenSuccess">成功</param>
    /// <param name="_whenFailed">問合せ失敗</param>
    private void RequestQueryInventory(string[] productIds, Action<List<GooglePurchase>, List<GoogleSkuInfo>> _whenSuccess, Action<string> _whenFailed)
    {
        // Stopping consumption first empties the consume queue and stops its loop; if the query
        // succeeds, the receipts it returns are queued again after the server credits them.
        PrintLog("queryInventory: ");
        // Stop Transaction Checking Purchase
        StopConsumePurchase();           
        whenInventorySucceeded = _whenSuccess;
        whenInventoryFailed = _whenFailed;
        GoogleIAB.queryInventory(productIds);
    }

    /// <summary>
    /// Android Purchase MstonePackコードを
    /// </summary>
    private void StartPurchase(string productId, Action<GooglePurchase> _whenPurchaseSucceeded, Action<string> _whenPurchaseFailed)
    {
        // すでにInitが呼ばれていた場合こちらを優先して処理する
        Action done = delegate ()
        {
            purchaseProductId = productId;
            whenPurchaseSucceeded = _whenPurchaseSucceeded;
            whenPurchaseFailed  = _whenPurchaseFailed;
            // Unity's Invoke calls a method by name and only with no parameters, so this runs the
            // parameterless StartPurchase overload after half a second; a second call within that
            // delay overwrites purchaseProductId before it is read.
            Invoke("StartPurchase", 0.5f);
        };
        if (AndroidSupported)
        {
            done();
            return;
        }
        InitAndroid(done, _whenPurchaseFailed);
    }

    /// <summary>
    /// Android Purchase MstonePackコードを決済するために必要な処理を
    /// </summary>
    private void StartPurchase()
    {
        PrintLog("purchaseProduct: ");
        // Buys whatever product ID was stored last; the outcome arrives as purchaseSucceededEvent
        // or purchaseFailedEvent.
        GoogleIAB.purchaseProduct(purchaseProductId);
    }

    /// <summary>
    /// 消費済みの決済待ちを停止する
    /// </summary>
    private void StopConsumePurchase()
    {
        // Stopping by name works because the coroutine is started with StartCoroutine by the same
        // name; the flags are reset because a stopped coroutine never reaches its own reset at the
        // end.
        AllRemovePurchaseList();
        StopCoroutine("SendConsumePurchase");
        IsSendConsumePurchase = false;
        IsConsumeWaitingReply = false;
    }

    private bool IsSendReceiptProcess { get; set; }

    /// <summary>
    /// Android課金を消す。
    /// ここで削除することいよって消滅時の再開をさせない
    /// </summary>
    /// <param name="_whenConsumePurchaseSucceeded"></param>
    /// <param name="_whenConsumePurchaseFailed"></param>
    private void RequestConsumePurchase(Action<GooglePurchase> _whenConsumePurchaseSucceeded, Action<string> _whenConsumePurchaseFailed)
    {
        // Each call starts the coroutine, but while a loop is already running the new one exits at
        // its guard, so queued items are still consumed in order by the existing loop.
        whenConsumePurchaseSucceeded = _whenConsumePurchaseSucceeded;
        whenConsumePurchaseFailed = _whenConsumePurchaseFailed;
        StartCoroutine("SendConsumePurchase");
        return;
    }

    /// <summary>
    /// Takes the first queued purchase, consumes it by product ID and waits until the success event
    /// removes it; for a queue [a, b] it consumes a, waits, then b, and stops once the queue is
    /// empty.
    /// </summary>
    private IEnumerator SendConsumePurchase()
    {
        if (IsSendConsumePurchase) yield break;
        PrintLog("SendConsumePurchase() start!");
        IsSendConsumePurchase = true;
        while (true) {
            GooglePurchase info = GetFirstPurchaseInfo();
            if (null == info) break;
            PrintLog("consumeProduct " + info.productId);
            GoogleIAB.consumeProduct(info.productId);
            IsConsumeWaitingReply = true;
            while (IsConsumeWaitingReply) {
                yield return new WaitForEndOfFrame();
            }
        }
        IsSendConsumePurchase = false;
        PrintLog("SendConsumePurchase() end!");
    }

    public struct AndroidProducts
    {
        public string price;
        public char currency_symbol;
        public bool isJPN;
    }
  
    private void JewelPass(GooglePurchase purchase, bool nowPurchase)
    {
        // Returns early unless the purchase is in the Purchased state and has a product ID; past
        // that it only logs.
        if (purchase.purchaseState != GooglePurchase.GooglePurchaseState.Purchased) return;

        if (string.IsNullOrEmpty(purchase.productId)) return;
        PrintLog("product id" + purchase.productId);
    }

    private void AllRemovePurchaseList()
    {
        listPurchase.Clear();
    }

    /// <summary>
    /// De-duplicates by product ID: queuing two receipts for the same product ID keeps only the
    /// first, so that ID is consumed once.
    /// </summary>
    private void AddPurchaseList(GooglePurchase purchase)
    {
        foreach (var item in listPurchase)
        {
            if (item.productId.CompareTo(purchase.productId) == 0){
                return;
            }
        }
        PrintLog(" GooglePurchase " + purchase);
        listPurchase.Add(purchase);
    }

    private GooglePurchase GetFirstPurchaseInfo()
    {
        if (listPurchase.Count > 0)
        {
            return listPurchase[0];
        }
        return null;
    }

    /// <summary>
    /// Removes only the first entry with a matching product ID; the break is needed because
    /// changing a List during foreach makes the next iteration throw.
    /// </summary>
    private void RemovePurchaseList(GooglePurchase purchase)
    {
        foreach (var item in listPurchase)
        {
            if (item.productId.CompareTo(purchase.productId) == 0)
            {
                listPurchase.Remove(item);
                break;
            }
        }
    }

    private List<GooglePurchase> listPurchase = new List<GooglePurchase>();

    /// <summary>
    /// 課金が完了してサーバ情報を認証するために必要な処理
    /// </summary>
    /// <param name="whenPurchaseCompleted"></param>
    /// <param name="whenApiFailed"></param>
    /// <param name="_whenFailed"></param>
    public void CheckIncompletePurchaseAndroid(System.Action<List<PurchaseMstoneResultModel>> whenPurchaseCompleted, System.Action<WWW_ERROR_CODE> whenApiFailed, System.Action<string> _whenFailed)
    {
        InitializeInventoryIfNeeded(
            delegate () {
                // productIdList is non-null here because InitializeInventoryIfNeeded runs this
                // only after the list request has succeeded.
                RequestQueryInventory(productIdList.ToArray(),
            delegate (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
                // A store SKU whose ID is unknown, or whose model has price 0, only produces a log
                // line.
                foreach (GoogleSkuInfo info in skus) {
                    var model = GetProduct(info.productId);
                    if (null != model) {
                        model.priceName = info.price;
                    } else {
                        PrintLog("product not found:" + info.productId);
                    }
                }

                //未完了の課金情報があるときの挙動を格納していく場所
                if (0 < purchases.Count) {
                    // With no receipts left, whenPurchaseCompleted gets null rather than an empty
                    // list.
                    RequestPurchases(purchases, whenPurchaseCompleted, whenApiFailed);
                } else {
                    // Incomplete purchaseのないときはnullで反応する。
                    if (whenPurchaseCompleted != null) whenPurchaseCompleted(null);
                }
            }
            , _whenFailed);
        },
        whenApiFailed, null);
    }

    /// <param name="purchase"></param>
    /// <param name="_whenSuccess"></param>
    /// <param name="_whenFailed"></param>
    private void RequestPurchase(GooglePurchase purchase, Action<PurchaseMstoneResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed)
    {
        PurchaseMstoneRequestParams parameters = new PurchaseMstoneRequestParams();
        parameters.signature = purchase.signature;
        parameters.signed_data = purchase.originalJson;


        RequestPurchaseMstone(parameters, delegate (PurchaseMstoneResultModel res) {
            AddPurchaseList(purchase);
            RequestConsumePurchase(null, null);
            if (null != _whenSuccess) _whenSuccess(res);
        }, _whenFailed);

    }

    /// <summary>
    /// 複数の購入情報があるときに利用
    /// </summary>
    /// <param name="purchases"></param>
    /// <param name="_whenCompleted"></param>
    /// <param name="_whenFailed"></param>
    private void RequestPurchases(List<GooglePurchase> purchases, Action<List<PurchaseMstoneResultModel>> _whenCompleted, Action<WWW_ERROR_CODE> _whenFailed)
    {
        List<PurchaseMstoneResultModel> successed_list = new List<PurchaseMstoneResultModel>();

        whenSuccess = delegate (WWWOperation op) {
            WWWPurchaseMstoneOperation completed_operartion = (WWWPurchaseMstoneOperation)op;
            PurchaseMstoneResultModel res = (PurchaseMstoneResultModel)completed_operartion.GetVals();

            UserManager.Instance.SetStone(res.mstone);

            successed_list.Add(res);
            foreach (GooglePurchase purchase in purchases) {
                // Receipts are matched to operations by signature, read back from the completed
                // operation's request parameters.
                if (purchase.signature == completed_operartion.GetParams().signature) {
        
                    AddPurchaseList(purchase);
                    RequestConsumePurchase(null, null);
                    break;
                }
            }

            // whenCompleted is installed only inside the success handler, so Complete passes
            // successed_list to the caller only after a success has set it.
            whenCompleted = delegate () {
                if (null != _whenCompleted) _whenCompleted(successed_list);
            };
        };

        whenFailed = delegate (WWW_ERROR_CODE errorCode) {
            if (null != _whenFailed) _whenFailed(errorCode);
        };

        WWWManager m = WWWManager.Instance;
        m.Clear();


        foreach (GooglePurchase purchase in purchases) {
            PurchaseMstoneRequestParams parameters = new PurchaseMstoneRequestParams();
            parameters.signed_data = purchase.originalJson;
            parameters.signature = purchase.signature;

            var op = WWWManager.GetOperation<WWWPurchaseMstoneOperation>(this);
            op.SetParams(parameters);


            // When WWWManager is already loading the operation is added to its queue; otherwise it
            // is set as the operation.
            if (m.IsLoading) {
                m.AddOperation(op);
            } else {
                m.SetOperation(op);
            }
        }
        m.StartOperations(this);

    }
    #endregion
    #region billing command

    /// <summary>
    /// 
    /// Android課金情報が取得できているかをAndroidのみ確認するので常時OKを返すようにしておく
    /// </summary>
    /// <returns></returns>
    public bool CanMakePurchases()
    {
        return true;
    }


    /// <summary>
    /// 
    /// 購入に必要な処理を書いていく場所
    /// </summary>
    public void PurchaseMstone(string productId, System.Action<PurchaseMstoneResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> whenApiFailed, System.Action<string> _whenFailed, System.Action<string> whenCanceled, bool isRetry)
    {
        // A retry with a stored step resends the last store purchase's receipt to the server
        // without buying again; a retry with nothing stored falls through to a new store purchase.
        if (isRetry && null != purchaseMstoneProc)
        {
            purchaseMstoneProc();
            return;
        }


        // Cleared before buying, so a store purchase that fails leaves nothing for a later retry
        // to resend.
        purchaseMstoneProc = null;

        StartPurchase(productId, delegate (GooglePurchase purchase) {

            purchaseMstoneProc = () => {
                RequestPurchase(purchase, _whenSuccess, whenApiFailed);
            };

            purchaseMstoneProc();

        }, _whenFailed);
    }

    /// <summary>
    /// Closure over the last successful store purchase and its callbacks; replaced by each new
    /// non-retry call.
    /// </summary>
    private Action purchaseMstoneProc;
    #endregion

    #region Common handle

    /// <summary>
    /// Returns the cached list for the same age type unless ignoreCache is set or the entry has
    /// expired; with retry set it installs fresh callbacks and asks WWWManager to retry instead of
    /// building a new operation.
    /// </summary>
    public void RequestPurchaseGetList(GameUtility.AgeType ageType, System.Action<PurchaseGetListResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed,System.Action whenStartOperation, bool ignoreCache, bool retry)
    {
        //キャッシュチェック。課金ページに戻ったときなどのケースで無駄なAPI叩きを行わないようにするため
        if (!ignoreCache && cacheRequestPurchaseGetList.IsValid(ageType))
        {
            if (_whenSuccess != null)
            {
                PurchaseGetListResultModel values = cacheRequestPurchaseGetList.cache as PurchaseGetListResultModel;
                _whenSuccess(values);
            }
            return;
        }

        // The success stage only installs whenCompleted; the values are read, cached and handed
        // over when Complete reports success.
        System.Action<WWWOperation> success_internal = delegate (WWWOperation op) {
            whenCompleted = delegate () {
                if (_whenSuccess != null)
                {
                    PurchaseGetListResultModel values = (PurchaseGetListResultModel)op.GetVals();
                    // The entry expires one minute after the server time given by WWWManager.Now;
                    // the cache is filled only inside the _whenSuccess check, so a call without it
                    // leaves the cache unchanged.
                    cacheRequestPurchaseGetList.Set(ageType,values, WWWManager.Instance.Now.AddMinutes(1));
                    _whenSuccess(values);
                }
            };
        };

        whenSuccess = success_internal;
        whenFailed = delegate (WWW_ERROR_CODE errorCode) {
            if (_whenFailed != null) _whenFailed(errorCode);
        };

        WWWManager m = WWWManager.Instance;
        if (retry)
        {
            if (whenStartOperation != null) whenStartOperation();
            m.Retry(this);
            return;
        }
        var o = WWWManager.GetOperation<WWWPurchaseGetListOperation>(this);

   

 

        o.SetParams(ageType);
        m.SetOperation(o);
        if (whenStartOperation != null) whenStartOperation();

        m.StartOperations(this);
    }

    public void ClearCacheList()
    {
        cacheRequestPurchaseGetList.Clear();
    }


    /// <param name="pareamters"></param>
    /// <param name="_whenSuccess"></param>
    /// <param name="_whenFailed"></param>
    private void RequestPurchaseMstone(PurchaseMstoneRequestParams parameters, System.Action<PurchaseMstoneResultModel> _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed)
    {
        whenSuccess = delegate (WWWOperation op) {
            PurchaseMstoneResultModel res = (PurchaseMstoneResultModel)op.GetVals();

            UserManager.Instance.SetStone(res.mstone);

            // Logic end
            whenCompleted = delegate () {
                if (null != _whenSuccess) _whenSuccess(res);
            };
        };

        whenFailed = delegate (WWW_ERROR_CODE errorCode) {
            if (null != _whenFailed) _whenFailed(errorCode);
        };

        WWWManager m = WWWManager.Instance;
        m.Clear();

        var o = WWWManager.GetOperation<WWWPurchaseMstoneOperation>(this);
        o.SetParams(parameters);
        m.SetOperation(o);
        m.StartOperations(this);
    }


    /// <summary>
    /// 購入情報のチェックを行います。 アプレット起動時に最初に確認するケース
    /// </summary>
    /// <param name="whenPurchaseCompleted"></param>
    /// <param name="whenApiFailed"></param>
    /// <param name="_whenFailed"></param>
    public void CheckIncompletePurchase(System.Action<List<PurchaseMstoneResultModel>> whenPurchaseCompleted, System.Action<WWW_ERROR_CODE> whenApiFailed, System.Action<string> _whenFailed)
    {
        CheckIncompletePurchaseAndroid(whenPurchaseCompleted, whenApiFailed, _whenFailed);
    }
    #endregion

    #region
    
    /// <summary>
    /// 初期化
    /// </summary>
    private void RequestInitInventory(Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenIncompletePurchaseFound)
    {
        // Both collections are created before the request returns; a failure drops them again, so
        // HasInventoryInitialized reports false and the next call asks again.
        productIdList = new List<string>();
        productList = new Dictionary<string, PurchaseModel>();

        // Always bypasses the cache and never retries. Dictionary.Add throws on a repeated key,
        // whereas AddProductId simply skips a repeated ID.
        RequestPurchaseGetList(GameUtility.AgeType.Over20, res => {
            foreach (PurchaseModel model in res.purchases)
            {
                AddProductId(model.key);
                productList.Add(model.key, model);
            }       ;

            if (_whenSuccess != null) _whenSuccess();


        }, error => {
            productIdList = null;
            productList = null;
            if (_whenFailed != null) _whenFailed(error);
        }, null, true, false);    
    }

    /// <summary>
    /// インベントリが取得できているか
    /// </summary>
    public bool HasInventoryInitialized()
    {
        return null != productIdList;
    }


    /// <summary>
    ///  インベントリが取得できていなければ取得する
    /// </summary>
    public void InitializeInventoryIfNeeded(Action whenEnd, Action<WWW_ERROR_CODE> whenApiFailed, Action whenIncompletePurchaseFound = null)
    {
        // Already loaded means whenEnd runs at once; otherwise it runs once the server list has
        // been loaded.
        if (HasInventoryInitialized())
        {
            if (null != whenEnd) whenEnd();
            return;
        }
        RequestInitInventory(whenEnd, whenApiFailed, whenIncompletePurchaseFound);
    }
    
    /// <summary>
    /// 未完了の決済が残ってしまった状態
    /// </summary>
    public bool HasIncompletePurchase
    {
        get {
            return true;
        }
    }

    /// <summary>
    /// Returns true when the ID was added and false when it was already present.
    /// </summary>
    private bool AddProductId(string productId)
    {
        if (! productIdList.Contains(productId)) {
            productIdList.Add(productId);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Android 課金リクエスト先となるProductIDの位置を検索する用
    /// </summary>
    /// <returns>The product identifier.</returns>
    /// <param name="index">Index.</param>
    public string GetProductId(int index) {
        // Returns null when the list is not loaded or the index is past the end; for example, with
        // 3 IDs index 3 returns null. A negative index is not checked, so the List indexer throws.
        if (null == productIdList) return null;
        if (productIdList.Count <= index) return null;

        return productIdList[index];
    }

    #endregion

    #region WWW Handle
    /// <param name="rCode"></param>
    /// <param name="errorCode"></param>
    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
    {
        if (WWW_RESULT.Success == rCode)
        {

            if (null != whenCompleted)
            {
                System.Action bak = whenCompleted;
                ClearCallback();
                bak();
            }
        }
        else {
            if (null != whenFailed)
            {
                System.Action<WWW_ERROR_CODE> bak = whenFailed;
                ClearCallback();
                bak(errorCode);
            }
        }
    }

    /// <summary>
    /// ClearCallback also drops whenFailed and whenCompleted, so the success handler has to install
    /// whenCompleted again, which the handlers in this class do.
    /// </summary>
    public void WWWSuccess(WWWOperation op)
    {
        if (null != whenSuccess)
        {
            System.Action<WWWOperation> bak = whenSuccess;
            ClearCallback();
            bak(op);
        }
    }
    /// <summary>
    /// Both are empty; failures reach the caller through Complete's error branch.
    /// </summary>
    public void WWWFailed(WWWOperation op) { }
    public void WWWCancel(WWWOperation op) { }


    private void ClearCallback()
    {
        whenSuccess = null;
        whenFailed = null;
        whenCompleted = null;
    }

    #endregion


    private void PrintLog(string str)
    {
    }
}
