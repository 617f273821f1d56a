/*
 * Runs Android in-app purchases by pairing the GoogleIAB store plugin with game-server requests
 * sent through WWWManager. A purchase goes through three steps: the server verifies the item, the
 * store sells it (after billing is confirmed and a 0.5 second delay), and the server grants it
 * from the signed store data. The product is then queued and consumed one at a time by a coroutine
 * that waits for each consume event. Store results arrive through GoogleIABManager events and go
 * to callback fields that each request overwrites. Server results arrive through the WWW delegate
 * methods, which fire a single shared set of callbacks and then clear it, so a new server request
 * replaces the handlers of any earlier one. Purchases that were bought but never consumed come
 * from an inventory query, and ResumeIncompletePurchase sends them to the server again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// 課金管理
/// </summary>
public class PurchaseManager : SingletonMonoBehaviour, WWWOperationDelegate,WWWManagerDelegate {

	//-------------------------------------------------
	// Private Class
	//-------------------------------------------------

	private	enum	ANDROID_BILLING_RESPONSE : int
	{
		BILLING_RESPONSE_RESULT_OK						= 0,	//Success
		BILLING_RESPONSE_RESULT_USER_CANCELED			= 1,	//User pressed back or canceled a dialog
		BILLING_RESPONSE_RESULT_SERVICE_UNAVAILABLE		= 2,	//Network connection is down
		BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE		= 3,	//Billing API version is not supported for the type requested
		BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE		= 4,	//Requested product is not available for purchase
		BILLING_RESPONSE_RESULT_DEVELOPER_ERROR			= 5,	//Invalid arguments provided to the API
		BILLING_RESPONSE_RESULT_ERROR					= 6,	//Fatal error during the API action
		/// <summary>
		/// PurchaseCommon checks the store failure code against this value and queues an
		/// already-owned product for consumption.
		/// </summary>
		BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED		= 7,	//Failure to purchase since item is already owned
		BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED			= 8,	//Failure to consume since item is not owned
	}

	private enum ANDROID_INIT_RESPONSE : int
	{
		/// <summary>
		/// billingNotSupportedEvent passes this same value, -1, as the code, because that event
		/// carries only a message.
		/// </summary>
		INIT_RESPONSE_RESULT_NOT_SUPPORTED				= -1,	// Failure to init since Internet or google play connect
	}

	//-------------------------------------------------
	// Constant
	//-------------------------------------------------

	private const string TAG = "PurchaseManager";

	private const string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	/// <summary>
	/// PurchaseMstone passes 0, and RequestVerifyItem picks the package verify operation only for
	/// other ids.
	/// </summary>
	private const int INVALID_PACKAGE_ITEM_ID = 0;


	//-------------------------------------------------
	// Static Value
	//-------------------------------------------------

	private static PurchaseManager	instance;
	
	
	//-------------------------------------------------
	// Public Static
	//-------------------------------------------------

	//シングルトンインスタンス
	public static PurchaseManager Instance{
		get{ 
			
			// The manager is looked up on first access and cached until OnDestroy clears it.
			if(instance == null) {
				instance = GetManager<PurchaseManager>(false);
			}
			
			return instance; 
		}
		
	}

	public PurchaseManager()
	{

	}

	//破棄チェック
	protected override void OnDestroy () {
		
		// Clearing the cache makes the next Instance access look the manager up again instead of
		// returning the destroyed one.
		instance = null;
	}



	//-------------------------------------------------
	// Private Value (Android)
	//-------------------------------------------------
	bool	androidDetailLogging = false;
	private const bool androidAutoVerifySignatures = true;
	
	private const bool DebugInventoryLogAndroidEnabled = false;


	/// <summary>
	/// Set by the billing supported and not-supported events and reset by InitAndroid; while it is
	/// true, InitAndroidIfNeeded skips a new init.
	/// </summary>
	private bool			AndroidSupported = false;

	/// <summary>
	/// Carries the product from the StartPurchase overload with arguments to the parameterless
	/// overload that Invoke runs after the delay.
	/// </summary>
	private string			purchaseProductId;

	/// <summary>
	/// Store-side callbacks, one slot per GoogleIAB event; each request overwrites its slot, and
	/// the matching handler calls the slot only if it is set.
	/// </summary>
	private System.Action	whenBillingSupported;
	private System.Action<string,int>	whenBillingNotSupported;
	private System.Action<List<GooglePurchase>, List<GoogleSkuInfo>>	whenInventorySucceeded;
	private System.Action<string>	whenInventoryFailed;
	private System.Action<GooglePurchase>	whenPurchaseSucceeded;
	private System.Action<string,int>	whenPurchaseFailed;
	private System.Action<GooglePurchase>	whenConsumePurchaseSucceeded;
	private System.Action<string>	whenConsumePurchaseFailed;

	/// <summary>
	/// Set to null by RequestQueryInventory until the inventory arrives. Holds only purchases in
	/// the Purchased state, and an entry is dropped once its product is queued for consumption.
	/// </summary>
	private List<GooglePurchase>	incompletePurchases;	// google から受け取った未完了のpurchase

	private bool hasPromocode = false;
	private bool _hasPointRewardExchanged = false;

	/// <summary>
	/// Filled only from queryInventorySucceededEvent, and nothing ever removes entries, so it
	/// builds up across queries.
	/// </summary>
	Dictionary<string,GoogleSkuInfo> androidProductMap = new Dictionary<string, GoogleSkuInfo>();

	/// <summary>
	/// 消費処理を送信中か
	/// </summary>
	/// <value><c>true</c> if is sending consume purchase; otherwise, <c>false</c>.</value>
	private bool IsSendConsumePurchase
	{
		// True while the SendConsumePurchase loop is running; a second start of the coroutine
		// exits at once.
		get;
		set;
	}

	/// <summary>
	/// 消費完了の返信を待っているか
	/// </summary>
	/// <value><c>true</c> if is consume waiting reply; otherwise, <c>false</c>.</value>
	private bool IsConsumeWaitingReply
	{
		// Set after each consumeProduct call and cleared by consumePurchaseSucceededEvent or
		// StopConsumePurchase; the coroutine waits one frame at a time while it is true.
		get;
		set;
	}


	/// <summary>
	/// ストアから取得したプロダクトかどうか
	/// </summary>
	/// <value><c>true</c> if is valid product; otherwise, <c>false</c>.</value>
	public bool IsValidProduct( string productId )
	{
		if( androidProductMap == null ){
			return false;
		}

		// Only products returned by an inventory query are known here.
		return androidProductMap.ContainsKey( productId );
	}

	/// <summary>
	/// プロダクト価格取得
	/// </summary>
	public string	GetProductPrice( string productId, int defaultPrice )
	{
		// Returns the store's price string for a product that has been queried, or an empty string
		// if no inventory query returned it.
		GoogleSkuInfo output = null;
		if( androidProductMap.TryGetValue( productId, out output ) ){
			return output.price;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// プロモ買おうかとかituneがプロモとったかどうかは、ここにストアする
	/// </summary>
	/// <value><c>true</c> if has promocode; otherwise, <c>false</c>.</value>
	public bool HasPromocode
	{
		// The server success handlers set this to true when the result model flags a promo code;
		// callers reset it through the setter.
		get
		{
			return hasPromocode;
		}

		set{
			hasPromocode = value;
		}
	}

	/// <summary>
	/// ポイント景品を購入して受け取ったか
	/// </summary>
	public bool hasPointRewardExchanged
	{
		// The server success handlers set this to true when the result reports promo points mail;
		// only ClearPointRewardExchanged resets it.
		get{
			return _hasPointRewardExchanged;
		}
	}
	public void ClearPointRewardExchanged()
	{
		_hasPointRewardExchanged = false;
	}
	

	//-------------------------------------------------
	// Private Method
	//-------------------------------------------------

	private void Start()
	{
		Initialize();
	}

	private void Initialize()
	{
		// Logging and signature checking are set up before GoogleIAB.init. This init passes no
		// callbacks, so its billingSupportedEvent only sets AndroidSupported.
		GoogleIAB.enableLogging( androidDetailLogging );
		GoogleIAB.setAutoVerifySignatures( androidAutoVerifySignatures );
		InitAndroid( null, null );
	}

	/// <summary>
	/// Subscribes to GoogleIABManager's static events while enabled; OnDisable removes the same
	/// handlers so a disabled manager is no longer called.
	/// </summary>
	void OnEnable()
	{
		// Listen to all events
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
		// Remove all event handlers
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

	private bool HasIncompletePurchaseAndroid
	{
		get {
			
			if( incompletePurchases == null ){
				return false;
			}
			// True only after an inventory query found at least one Purchased item that has not
			// yet been queued for consumption.
			return 0 < incompletePurchases.Count;
		}
	}

	//------------------------------------------------------------------
	// Event
	//------------------------------------------------------------------
	
	// Listen to billing events
	public void billingSupportedEvent()
	{
		// Invokes the callback that the last InitAndroid stored, which stays in place until the
		// next InitAndroid replaces it.
		AndroidSupported = true;
		PrintLog( "billingSupportedEvent: ");

		if( whenBillingSupported != null ){
			whenBillingSupported();
		}else{
			PrintLog( "whenBillingSupported == null");
		}
	}

	public void billingNotSupportedEvent( string error )
	{
		AndroidSupported = false;
		PrintLog( "billingNotSupportedEvent: " + error );

		if( whenBillingNotSupported != null ){
			whenBillingNotSupported( error, -1 );
		}else{
			PrintLog( "whenBillingNotSupported == null");
		}
	}
	
	public void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		PrintLog("queryInventorySucceededEvent");
		PrintLog(" purchases " + purchases.Count);

		// Adds only SKUs not seen yet; when a productId repeats, the earlier entry is kept.
		foreach ( GoogleSkuInfo info in skus) {
			if( !androidProductMap.ContainsKey( info.productId )){
				androidProductMap.Add( info.productId, info );
			}
		}

		//購入済みで未消費のpurchaseを保持
		incompletePurchases = new List<GooglePurchase>();
		foreach( GooglePurchase item in purchases ){
			// Example: a query that returns three purchases, two of them Purchased, leaves two
			// entries here, while whenInventorySucceeded still receives all three.
			if( item.purchaseState == GooglePurchase.GooglePurchaseState.Purchased){
				incompletePurchases.Add( item );
			}
		}

		if( whenInventorySucceeded != null ){
			whenInventorySucceeded( purchases, skus );
		}else{
			PrintLog("whenInventorySucceeded == null");
		}
	}
	
	public void queryInventoryFailedEvent( string error )
	{
		PrintLog( "queryInventoryFailedEvent: " + error );

		if( whenInventoryFailed != null ){
			whenInventoryFailed( error );
		}else{
			PrintLog( "whenInventoryFailed == null");
		}
	}

	/// <summary>
	/// Only logs the data; nothing else in this class reacts to this event.
	/// </summary>
	public void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature  )
	{
		PrintLog( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	public void purchaseSucceededEvent( GooglePurchase purchase )
	{
		PrintLog( "purchaseSucceededEvent: " + purchase );
		
		if( whenPurchaseSucceeded != null ){
			whenPurchaseSucceeded( purchase );
		}else{
			PrintLog("whenPurchaseSucceeded == null");
		}
	}
	
	public void purchaseFailedEvent( string error, int code )
	{
		PrintLog("purchaseFailedEvent: " + error);

		if( whenPurchaseFailed != null ){
			whenPurchaseFailed( error, code );
		}else{
			PrintLog( "whenPurchaseFailed == null");
		}
	}
	
	
	public void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		// Removes the product from the consume queue and clears the wait flag, which lets
		// SendConsumePurchase go on to the next queued product.
		RemoveConsumingPurchase(purchase.productId);
		IsConsumeWaitingReply = false;
		
		PrintLog( "consumePurchaseSucceededEvent: " + purchase );
		
		if( whenConsumePurchaseSucceeded != null ){
			whenConsumePurchaseSucceeded( purchase );
		}else{
			PrintLog( "whenConsumePurchaseSucceeded == null" );
		}
	}
	
	public void consumePurchaseFailedEvent( string error )
	{
		PrintLog( "consumePurchaseFailedEvent: " + error );
		
		if( whenConsumePurchaseFailed != null ){
			whenConsumePurchaseFailed( error );
		}else{
			PrintLog( "whenConsumePurchaseFailed == null" );
		}
	}

	
	//------------------------------------------------------------------
	// 課金可能確認
	//------------------------------------------------------------------

	//課金可能確認
	private void InitAndroid
		(
		 System.Action _whenBillingSupported,
		 System.Action<string,int> _whenBillingNotSupported){

		// Support is reset so that InitAndroidIfNeeded runs init again until billingSupportedEvent
		// confirms support. The callbacks are stored before init because the result comes back
		// later through the events.
		AndroidSupported = false;
		PrintLog( "init ");

		whenBillingSupported = _whenBillingSupported;
		whenBillingNotSupported = _whenBillingNotSupported;

		GoogleIAB.init( PUBLIC_KEY );
	}

	//課金可能確認
	private void InitAndroidIfNeeded
		(
		 System.Action _whenBillingSupported,
		 System.Action<string,int> _whenBillingNotSupported)
	{
		// When billing is already known to work, the success callback runs at once, before this
		// method returns; otherwise a new init stores both callbacks for the event.
		if( AndroidSupported ){
			if( _whenBillingSupported != null ){
				_whenBillingSupported();
			}
			return;
		}
		
		InitAndroid( _whenBillingSupported, _whenBillingNotSupported );
	}	

	//------------------------------------------------------------------
	// 購入開始
	//------------------------------------------------------------------
	//購入開始（UIでの選択などはこの前で終わっている想定）
	private void StartPurchase
	( string productId
	 , System.Action<GooglePurchase>
	 _whenPurchaseSucceeded
	 , System.Action<string,int> _whenPurchaseFailed ){
		
		
		// The purchase fields are set only after billing is confirmed. If billing is unavailable,
		// the caller's purchase-failure callback gets the init error with code -1.
		InitAndroidIfNeeded(()=>{
			
			purchaseProductId = productId;
			
			whenPurchaseSucceeded = _whenPurchaseSucceeded;
			whenPurchaseFailed = _whenPurchaseFailed;
			
			// Invoke schedules the method named StartPurchase 0.5 seconds later; the parameterless
			// overload reads purchaseProductId, which is set above.
			Invoke( "StartPurchase", 0.5f );
			
			
		}, _whenPurchaseFailed );
	}

	
	//購入開始（UIでの選択などはこの前で終わっている想定）
	
	private void StartPurchase(){
		
		PrintLog( "purchaseProduct: ");
		// The store result comes back later through purchaseSucceededEvent or purchaseFailedEvent.
		GoogleIAB.purchaseProduct( purchaseProductId );
	}

	//------------------------------------------------------------------
	// 消費
	//------------------------------------------------------------------
	//消費停止
	private void StopConsumePurchase(){
		// Stopping by string name matches, because RequestConsumePurchase starts the coroutine by
		// the same name. Both flags are reset so the next run starts from an empty queue.
		RemoveAllConsumingPurchases();
		StopCoroutine( "SendConsumePurchase" );
		IsSendConsumePurchase = false;
		IsConsumeWaitingReply = false;

	}
	
	//消費開始
	private void RequestConsumePurchase
	(
		 System.Action<GooglePurchase> _whenConsumePurchaseSucceeded,
		 System.Action<string> _whenConsumePurchaseFailed
	){
		
		// Each caller in this file passes null here, so consume results only reach the event
		// handlers' logging.
		whenConsumePurchaseSucceeded = _whenConsumePurchaseSucceeded;
		whenConsumePurchaseFailed = _whenConsumePurchaseFailed;
		
		// Starting again during a run does no harm: the new coroutine sees IsSendConsumePurchase
		// and exits, and the running loop picks up newly queued products because it reads the head
		// of the queue each time.
		StartCoroutine( "SendConsumePurchase" );
	}

	//ストアに購入の消費を行う
	IEnumerator SendConsumePurchase()
	{
		//コルーチン稼動中は処理しない
		if( IsSendConsumePurchase ){
			yield break;
		}
		
		
		PrintLog( "SendConsumePurchase() start!");
		
		//送信中フラグをONにする
		IsSendConsumePurchase = true;
		
		//１件づつ処理する
		while( true ){
			
			//一つ取り出す
			var productId = GetFirstConsumingPurchase();
			// The loop ends when the queue is empty. Only consumePurchaseSucceededEvent removes
			// the head entry, so a product stays at the head until its consume succeeds.
			if( string.IsNullOrEmpty( productId ) ){
				break;
			}
			
			//消費開始
			PrintLog( "consumeProduct " + productId );
			GoogleIAB.consumeProduct( productId );
			
			//返信待ち開始
			IsConsumeWaitingReply = true;
			
			//返信待ち中は待機
			while( IsConsumeWaitingReply ){
				// Checks once per frame until the consume success event or StopConsumePurchase
				// clears the flag.
				yield return new WaitForEndOfFrame();
			}
		}
		
		//送信中フラグをOFFにする
		IsSendConsumePurchase = false;
		PrintLog( "SendConsumePurchase() end!");
	}


	//------------------------------------------------------------------
	// 消費中Purchase
	//------------------------------------------------------------------
	List<string> consumingPurchases = new List<string>();

	//すべてのPurchaseをクリアする
	private void RemoveAllConsumingPurchases(){
		
		consumingPurchases.Clear();
	}

	//消費中Purchaseに加える
	private void AddConsumingPurchase( string productId ){
		
		// A product id that is already queued is ignored, so a product queued twice is consumed
		// once.
		foreach( var purchaseId  in consumingPurchases ){
			if( purchaseId.CompareTo( productId ) == 0 ){
				return;
			}
		}
		
		consumingPurchases.Add( productId );

		// A queued product leaves the incomplete list, so HasIncompletePurchase stops counting it.
		RemoveIncompletePurchase( productId );
	}

	//消費中Purchaseから最初のPurchaseを取り出す
	private string GetFirstConsumingPurchase(){
		if( consumingPurchases.Count > 0 ){
			// Only reads the head; the entry stays in place until the consume success event
			// removes it.
			return consumingPurchases[0];
		}
		return null;
	}

	//消費中Purchaseから指定のPurchaseを削除する
	private void RemoveConsumingPurchase( string productId ){
		
		// Removes the first match only; breaking right after RemoveAt stops the foreach from going
		// on over a changed list, which would throw.
		int index = 0;
		foreach( var purchaseId  in consumingPurchases ){
			if( purchaseId.CompareTo( productId ) == 0 ){
				consumingPurchases.RemoveAt( index );
				break;
			}
			++index;
		}
	}


	//------------------------------------------------------------------
	// 未消費Purchase
	//------------------------------------------------------------------
	
	// google から未完了Purchaseの問い合わせを要求
	public void CheckIncompletePurchaseAndroid( System.Action onCompleted, System.Action<string> _whenFailed ){
		
		// Queries every product id in MasterManager's purchase list. The success callback ignores
		// its arguments because queryInventorySucceededEvent has already refilled
		// incompletePurchases and the product map. onCompleted is called without a null check.
		RequestQueryInventory(MasterManager.Instance.PurchaseList, (purchases, skus )=>{
			
			onCompleted();
		}, _whenFailed );
	}

	// google から残り購入を要求
	private void RequestQueryInventory
	(
	 string[] productIds,
	 System.Action<List<GooglePurchase>, List<GoogleSkuInfo>>	_whenSuccess,
	 System.Action<string>	_whenFailed
	) 
	{
		// Any consume run is stopped first. With incompletePurchases set to null,
		// HasIncompletePurchase reads false until the new inventory arrives.
		StopConsumePurchase();

		incompletePurchases = null;

		whenInventorySucceeded = _whenSuccess;
		whenInventoryFailed = _whenFailed;

		{
			GoogleIAB.queryInventory(productIds);
		}

	}
	
	
	//未消費Purchaseから対象を削除
	private void RemoveIncompletePurchase( string productId )
	{
		if( incompletePurchases == null ){
			return;
		}
		
		// Removes only the first purchase with this product id; returning right after Remove keeps
		// the foreach from going on over the changed list.
		foreach( GooglePurchase item in incompletePurchases ){
			if( item.productId == productId ){
				incompletePurchases.Remove( item );
				return;
			}
		}
	}

	/// <summary>
	/// Lets the server response handlers map an operation back to its store product through the
	/// signature they sent. Returns false when no inventory is loaded or nothing matches.
	/// </summary>
	private bool FindProductIdBySignature(string signature, out string productId)
	{
		if (incompletePurchases == null) 
		{
			productId = null;
			return false;
		}
		foreach( GooglePurchase item in incompletePurchases )
		{
			if(item.signature == signature)
			{
				productId = item.productId;
				return true;
			}
		}

		productId = null;
		return false;
	}
	//------------------------------------------------------------------
	// サーバーへリクエスト
	//------------------------------------------------------------------

	//未処理の購入項目を再度サーバーへ送る処理
	private void ResumeIncompletePurchaseAndroid( System.Action<List<PurchaseMstoneResultModel>> _whenCompleted , System.Action<WWW_ERROR_CODE> _whenFailed )
	{
		// When nothing is pending, completion is reported with a null list, so callers must accept
		// null as the empty result.
		var whenCompletedWithEmpty = new System.Action(()=>{
			if( _whenCompleted != null ){
				_whenCompleted(null);
			}
		});

		if( HasIncompletePurchase == false ){
			whenCompletedWithEmpty();
			return;
		}


		// Collects one result per server success; the closures below share the list and hand it
		// out when the batch completes.
		var successed_list = new List<PurchaseMstoneResultModel> ();

		// サーバーからの消費完了
		System.Action<WWWOperation> successProc = null;
		// Declared before it is assigned so the lambda can register itself again. WWWSuccess
		// clears the callbacks before each call, and this re-registration keeps the handler active
		// for the later operations in the batch.
		successProc = (op) =>
		{
			WWWPurchaseMstoneOperation ope = (WWWPurchaseMstoneOperation)op;
			var model = ope.GetVals<PurchaseMstoneResultModel>();
		
			// Each granted purchase updates the stone count and the promo flags, and clears the
			// purchase-list cache.
			UserManager.Instance.SetStone( model.mstone );

			if( model.IsPromocode )
			{
				hasPromocode = true;
			}

			if( model.IsPromoPointsMailReceived )
			{
				_hasPointRewardExchanged = true;
			}

			cacheRequestPurchaseGetList.Clear ();
		
			successed_list.Add( model );

			string ProductId;
			// Consumption is queued only if the signature still matches a pending store purchase.
			if(FindProductIdBySignature( ope.GetParams ().signature, out ProductId))
			{
				AddConsumingPurchase( ProductId );
				RequestConsumePurchase( null ,null);
			}
			else
			{
			}
		
		
			whenSuccess = successProc;
			// whenCompleted is replaced on every success, so when Complete reports the batch as
			// done, it hands out every model collected so far.
			whenCompleted = ()=>{
				if( _whenCompleted != null ){
					_whenCompleted(successed_list);
				}
			};

		};

		whenSuccess = successProc;
		
		// サーバーからの消費失敗
		whenFailed = (op, errorCode)=>
		{

			// For already-done, invalid-point-state and purchase-limit errors, the matching store
			// purchase is still queued for consumption; _whenFailed then runs for every error.
			if(errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone || errorCode == WWW_ERROR_CODE.PurchasePointInvalidState)
			{
				// op is the operation last reported through WWWFailed, which Complete captures
				// before it clears the callbacks.
				WWWPurchaseMstoneOperation ope = (WWWPurchaseMstoneOperation)op;

				string ProductId;
				if(FindProductIdBySignature( ope.GetParams ().signature, out ProductId))
				{
					AddConsumingPurchase( ProductId );
					RequestConsumePurchase( null ,null);
				}
				else
				{
				}
			}
			else if( PurchaseUtility.ErrorCode.IsPurchaseLimitOver( errorCode ) )
			{
				WWWPurchaseMstoneOperation ope = (WWWPurchaseMstoneOperation)op;

				string ProductId;
				if(FindProductIdBySignature( ope.GetParams ().signature, out ProductId))
				{
					AddConsumingPurchase( ProductId );
					RequestConsumePurchase( null ,null);
				}
				else
				{
				}
			}

			if( _whenFailed != null ){
				_whenFailed( errorCode );
			}
			
		};

		//サーバーにリクエスト

		var manager = WWWManager.Instance;

		//初期化
		manager.Clear ();
		
		// Builds one server operation per pending purchase, carrying the store's original JSON and
		// signature. Each is added with AddOperation while the manager reports loading, and set
		// with SetOperation otherwise.
		foreach( var purchase in incompletePurchases )
		{
			var request = new PurchaseMstoneRequestParams();
			request.signed_data = purchase.originalJson;
			request.signature = purchase.signature;
			// The point-exchange flag comes from the master data for the product that this
			// signature maps to.
			request.forPointExchange = isPointRewardItem( purchase.signature );
			
			var operation = WWWManager.GetOperation<WWWPurchaseMstoneOperation>( this, this );
			operation.SetParams( request );
			
			if( manager.IsLoading ){
				manager.AddOperation( operation );
			}else{
				manager.SetOperation( operation );
			}
		}

		manager.StartOperations (this);

	}

	/// <summary>
	/// Returns false when the signature is unknown or no inventory has been loaded.
	/// </summary>
	private bool isPointRewardItem( string signature )
	{
		string productId;

		if( FindProductIdBySignature( signature, out productId ) ) {

			bool ret = MasterManager.Instance.IsPointRewardPurchase( productId );

			return ret;

		}

		return false;
	}

	//アイテム購入リクエストしてからコンシューム化する
	private void RequestPurchaseAndroid
		(GooglePurchase purchase ,
		 System.Action<PurchaseMstoneResultModel> _whenSuccess,
		 System.Action<WWW_ERROR_CODE> _whenFailed)
	{
		

		// Same request shape as the resume path, built from the store purchase that was just
		// returned.
		var request = new PurchaseMstoneRequestParams();
		request.signature = purchase.signature;
		request.signed_data = purchase.originalJson;
		request.forPointExchange = isPointRewardItem( purchase.signature );

		RequestPurchaseMstone( request, (res)=>{

			// Consumption is queued only after the server accepts the purchase, so if the request
			// fails, the purchase stays unconsumed and an inventory query can find it for the
			// resume path.
			AddConsumingPurchase( purchase.productId );
			RequestConsumePurchase( null ,null);

			if( _whenSuccess != null ){

				_whenSuccess(res);

			}

		} , (error)=>{

			// Already-done and limit-over errors also queue consumption here; unlike the resume
			// path, the invalid-point-state error does not.
			if( error == WWW_ERROR_CODE.PurchaseAlreadyDone ){
				AddConsumingPurchase( purchase.productId );
				RequestConsumePurchase( null ,null);
			}
			else if( PurchaseUtility.ErrorCode.IsPurchaseLimitOver( error ) ){
				AddConsumingPurchase( purchase.productId );
				RequestConsumePurchase( null ,null);
			}
			
			if( _whenFailed != null ){
				
				_whenFailed(error);

			}

		} );



	}

#region PUBLIC METHODS

	public bool CanMakePurchases()
	{
		return true;
	}

	// 購入プロセス一式 mstone種
	public void PurchaseMstone( 
	                           string productId, 
	                           System.Action<PurchaseMstoneResultModel> _whenSuccess,
	                           System.Action<WWW_ERROR_CODE> whenApiFailed,
	                           System.Action<string> _whenFailed,
							   System.Action<string> whenCanceled,
							   bool isRetry
							)
	{
		// INVALID_PACKAGE_ITEM_ID makes RequestVerifyItem use the plain item verify operation.
		PurchaseCommon( productId, INVALID_PACKAGE_ITEM_ID, _whenSuccess, whenApiFailed, _whenFailed, whenCanceled, isRetry );
	}

	
	// 購入プロセス一式 パッケージ種
	public void PurchasePackage( 
	                           string productId, 
							   int itemId,
	                           System.Action<PurchaseMstoneResultModel> _whenSuccess,
	                           System.Action<WWW_ERROR_CODE> whenApiFailed,
	                           System.Action<string> _whenFailed,
							   System.Action<string> whenCanceled,
							   bool isRetry
							)
	{
		PurchaseCommon( productId, itemId, _whenSuccess, whenApiFailed, _whenFailed, whenCanceled, isRetry );
	}


	//購入処理共通
	private void PurchaseCommon( 
	                           string productId, 
							   int packageItemId, 
	                           System.Action<PurchaseMstoneResultModel> _whenSuccess,
	                           System.Action<WWW_ERROR_CODE> whenApiFailed,
	                           System.Action<string> _whenFailed,
							   System.Action<string> whenCanceled,
							   bool isRetry
							)
	{
		// A retry with a stored grant step sends that server request again, so the store purchase
		// is not started again; otherwise the whole flow runs.
		if (isRetry) {
			if (requestPurchaseProc != null) {
				requestPurchaseProc.Invoke ();
				return;
			}	
		}
		// Cleared before verification, so a retry after a failed verify or store step starts over
		// instead of sending an older purchase again.
		requestPurchaseProc = null;

		// Order: server verify, then store purchase, then server grant; each step starts only from
		// the previous step's success callback. When isRetry is set with no stored grant step,
		// RequestVerifyItem retries the manager's last operation.
		RequestVerifyItem(
			productId,
			packageItemId,
			()=>{
			
				StartPurchase( productId, 
					(purchase)=>{

					// Stored so that a retry after a server failure sends this purchase's signed
					// data again without a new store purchase.
					requestPurchaseProc = () =>
					{
						RequestPurchaseAndroid( purchase, _whenSuccess ,(error)=>
						{
							// whenApiFailed is called here without a null check, so callers must
							// supply it.
							whenApiFailed( error );
						});
					};
					
					requestPurchaseProc.Invoke ();

				}, 
				(error,code)=>{
				
					// Code 7 (already owned) queues the product for consumption, and the failure
					// is still reported to the caller.
					if( code == (int)ANDROID_BILLING_RESPONSE.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED ){
						AddConsumingPurchase( productId );
						RequestConsumePurchase( null , null );
					}

					if( _whenFailed != null ){
						_whenFailed( error );
					}
				}
			);
		
		}, whenApiFailed, isRetry );
	}

	public void RequestPurchaseGetList
	(
		GameUtility.AgeType ageType,
		System.Action<PurchaseGetListResultModel> _whenSuccess, 
		System.Action<WWW_ERROR_CODE> _whenFailed,
		System.Action            whenStartOperation,
		bool ignoreCache, bool retry
	 )
	{

		// A cached list for the same age type goes back synchronously unless ignoreCache is set.
		if (!ignoreCache && cacheRequestPurchaseGetList.IsValid ( ageType )) {
			if (_whenSuccess != null) {
				var cache = this.cacheRequestPurchaseGetList.cache;
				_whenSuccess (cache);
			}
			return;
		}

		System.Action<WWWOperation> successCallback = (WWWOperation  op) =>{
			

			// The model is read and cached only when Complete fires, and only if a success
			// callback exists.
			whenCompleted = ()=>{
				
				if( _whenSuccess != null ){

					var model = op.GetVals<PurchaseGetListResultModel>();
					// Expiry is WWWManager's current time plus one minute; the purchase success
					// handlers clear this cache early.
					this.cacheRequestPurchaseGetList.Set ( ageType, model,WWWManager.Instance.Now.AddMinutes (1)); 

					_whenSuccess( model );
				}

			};

		};


		whenSuccess = (WWWOperation  op)=> { successCallback(op); };

		
		whenFailed = (op, errorCode)=> { 
			
			if( _whenFailed != null ){
				_whenFailed( errorCode );
			}
		};


		var manager = WWWManager.Instance;
		
		// A retry asks the manager to rerun its pending operation instead of building a new one.
		// The callbacks above are registered again first because Complete cleared them after the
		// failure.
		if (retry) {
			if (whenStartOperation != null) {
				whenStartOperation ();
			}
			manager.Retry (this);
		}
		else {
			var operation = WWWManager.GetOperation<WWWPurchaseGetListOperation> (this, this);
			
			
			operation.SetParams (ageType);
			{
				manager.SetOperation (operation);
				if (whenStartOperation != null) {
					whenStartOperation ();
				}
				manager.StartOperations (this);
			}
		}
	}


	// mstone の購入リクエスト送信
	private void RequestPurchaseMstone(
		PurchaseMstoneRequestParams parameters,
		System.Action<PurchaseMstoneResultModel> _whenSuccess,
		System.Action<WWW_ERROR_CODE> _whenFailed
		)
	{
		
		System.Action start = ()=>{
			
			// サーバーからの消費完了
			whenSuccess = (op) =>
			{
				// Per-operation success: updates the stone count, the promo flags and the cache,
				// but defers _whenSuccess to Complete, after the manager finishes.
				var model = op.GetVals<PurchaseMstoneResultModel>();
				UserManager.Instance.SetStone( model.mstone );

				if( model.IsPromocode )
				{
					hasPromocode = true;
				}

				if( model.IsPromoPointsMailReceived )
				{
					_hasPointRewardExchanged = true;
				}
				cacheRequestPurchaseGetList.Clear ();

				//更新時のために、消費完了確認を待ってから成功判定に移行させる
				whenCompleted = ()=>{
					
					if( _whenSuccess != null ){ 
						_whenSuccess( model );
					}

				};

			};
			
			// サーバーからの消費失敗
			whenFailed = (op, errorCode)=> { 

				if( _whenFailed != null ){
					_whenFailed( errorCode );
				}

				
			};
			
			//サーバーにリクエスト
			
			var manager = WWWManager.Instance;
			
			//初期化
			manager.Clear ();

			// The manager is cleared first, so this single operation is the only one set and
			// started.
			var operation = WWWManager.GetOperation<WWWPurchaseMstoneOperation>( this, this );
			operation.SetParams( parameters );
		
			manager.SetOperation( operation );
			manager.StartOperations( this );
		};


		start ();
		
	}

	//incomplete-Purchaseを調べる
	public void CheckIncompletePurchase( System.Action whenCompleted,  System.Action<WWW_ERROR_CODE> whenApiFailed, System.Action<string> _whenFailed ){
		
		
		// When billing is unavailable, the check counts as finished: whenCompleted runs, the error
		// is dropped, and HasIncompletePurchase keeps its previous value.
		InitAndroidIfNeeded(()=>{
			// android の消費リスト確認
			
			CheckIncompletePurchaseAndroid( whenCompleted, _whenFailed );
			
		},(str, code)=>{
			
			whenCompleted();
			
		});
		
		
	}

	//消費していないPurchaseが残っているかどうか
	public bool HasIncompletePurchase{
		get{ 
			return HasIncompletePurchaseAndroid;
		}
	}

	//消費していないPurchaseが残っていれば消費する
	public void ResumeIncompletePurchase(  System.Action<List<PurchaseMstoneResultModel>> _whenCompleted , System.Action<WWW_ERROR_CODE> _whenFailed ){
		ResumeIncompletePurchaseAndroid( _whenCompleted, _whenFailed );
	}

	// 購入品の正当性をサーバーで確認
	private void RequestVerifyItem( string productId, int packageItemId, System.Action _whenSuccess,  System.Action<WWW_ERROR_CODE> _whenFailed, bool retry = false )
	{
		var manager = WWWManager.Instance;
		
		// A successful verify only arms whenCompleted, so the next step starts when Complete
		// reports the operation as done.
		whenSuccess = (op)=>{
			
			if( _whenSuccess != null ){
				whenCompleted = _whenSuccess;
			}

		};
		
		if( _whenFailed != null ){
			
			whenFailed = (op, errorCode)=> { 
				
				_whenFailed( errorCode );
			};
		}
		
		// A retry reruns the manager's last operation, so the productId and packageItemId passed
		// now are not applied.
		if (retry) {
			manager.Retry (this);
			return;
		}
		
		WWWOperation operation = null;
		if( packageItemId != INVALID_PACKAGE_ITEM_ID ) {
			// Package verification first asserts that the master data marks the product as a
			// package purchase.
			GameUtility.Assert( MasterManager.Instance.IsPackagePurchase( productId ), TAG, "This is not package item:" + productId );
			var ope = WWWManager.GetOperation<WWWPackageVerifyItemOperation>( this, this );
			ope.SetParams( packageItemId, productId );
			operation = ope;
		} else {
			var ope = WWWManager.GetOperation<WWWPurchaseVerifyItemOperation>( this, this );
			ope.SetParams( productId );
			operation = ope;
		}
		
		manager.SetOperation( operation );
		manager.StartOperations( this );
	}
#endregion

#region WWW CALLBACK

	/// <summary>
	/// Called by the manager when its operations end. The callback is copied and all four fields
	/// are cleared before it runs, so the callback can register the next request's handlers without
	/// them being wiped.
	/// </summary>
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode )
	{
		if( rCode == WWW_RESULT.SUCCESS )
		{
			if( whenCompleted != null )
			{
				var callback = whenCompleted;
				ClearCallback();
				callback();
			}
			else
			{
			}
		}
		else
		{
			if( whenFailed != null )
			{
				var callback = whenFailed;
				// lastFailedOperation is read before ClearCallback sets it to null.
				var op = lastFailedOperation;
				ClearCallback();
				callback( op, errorCode );
			}
			else
			{
			}
		}
	}

	/// <summary>
	/// Called for each successful operation. The handler is cleared before it runs, so a handler
	/// that should see later operations must register itself again; whenEnd runs in every case.
	/// </summary>
	public void WWWSuccess(WWWOperation op, System.Action whenEnd)
	{
		if( whenSuccess != null )
		{
			var callback = whenSuccess;
			ClearCallback();
			callback( op );
		}

		if( whenEnd != null )
		{
			whenEnd();
		}
	}

	public void WWWFailed(WWWOperation op)
	{
		// Only records the operation; the failure callback runs later from Complete with this
		// operation.
		lastFailedOperation = op;
	}
	
	public void WWWCancel(WWWOperation op)
	{
	}

#endregion

#region WWW CALLBACK FUNCTIONS

	private void ClearCallback()
	{
		whenSuccess = null;
		whenFailed = null;
		whenCompleted = null;
		lastFailedOperation = null;
	}

	private void PrintLog(string str)
	{
	}

	/// <summary>
	/// Server-side callbacks for the single active WWWManager request chain; each request method
	/// overwrites them.
	/// </summary>
	private System.Action<WWWOperation> whenSuccess;
	private System.Action<WWWOperation, WWW_ERROR_CODE> whenFailed;
	private System.Action whenCompleted;
	/// <summary>
	/// Holds the server grant step of the last store purchase, which PurchaseCommon reruns on
	/// retry.
	/// </summary>
	private System.Action requestPurchaseProc;
	private WWWOperation lastFailedOperation;
	private WWWCacheRecord<PurchaseGetListResultModel, GameUtility.AgeType> cacheRequestPurchaseGetList = new WWWCacheRecord<PurchaseGetListResultModel, GameUtility.AgeType>();

	/// <summary>
	/// A null result model counts as having no promo code; IsPromoPoints below treats null the same
	/// way.
	/// </summary>
	public static bool IsPromocode( PurchaseMstoneResultModel model )
	{
		if( model == null ){
			return false;
		}
		return model.IsPromocode;
	}

	public static bool IsPromoPoints( PurchaseMstoneResultModel model )
	{
		if( model == null ){
			return false;
		}
		return model.IsPromoPointsMailReceived;
	}

#endregion

}
