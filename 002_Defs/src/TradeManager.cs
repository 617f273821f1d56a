/*
 * Fetches, caches and answers queries about two trade lists and a table of released dungeons, and
 * sends trade exchange requests, on top of WWWManager. Each Request method stores its handlers in
 * the shared whenSuccess/whenFailed fields, queues an operation with this object as its delegate,
 * and starts it. WWWManager then calls WWWSuccess, whose handler sets whenCompleted, and then
 * Complete, which runs whenCompleted or whenFailed. A new request replaces the handlers of any
 * earlier one. The Get wrappers add a retry dialog, and the query methods read only what the last
 * successful responses stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


// 交換所Manager
public class TradeManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	/// <summary>
	/// Picks which of the cached lists GetCurrentListItems searches: only normal, only bonus, or
	/// bonus first with normal as the fallback.
	/// </summary>
	public enum TradeListType
	{
		Normal,
		Bonus,
		All,
	}

	private const string TAG = "TradeManager";

	private static TradeManager	instance			= null;
	/// <summary>
	/// Looked up lazily through SingletonMonoBehaviour.GetManager on first access; OnDestroy resets
	/// the field so a later access looks it up again.
	/// </summary>
	static public   TradeManager Instance
	{
		get
		{
			if( instance == null )
			{
				instance = SingletonMonoBehaviour.GetManager<TradeManager>();
			}
			return instance;
		}
	}

	protected override void OnDestroy ()
	{
		instance = null;
	}

    /// <summary>
    /// Released dungeons keyed by id, refilled wholesale by RequestGetReleasedDungeons, merged one
    /// entry at a time by AddReleasedDungeon, and pruned of expired entries before each query.
    /// </summary>
    private Dictionary<int, ReleasedDungeonModel>   releaseDungeonDictionary    = new Dictionary<int, ReleasedDungeonModel>(UnityUtility.IntComparer);

    // キャッシュ
    private WWWCacheRecord<TradeGetListResultModel> tradeListItemCache          = new WWWCacheRecord<TradeGetListResultModel>();        // ふくびきの交換レート
    /// <summary>
    /// Both records hold a TradeGetListResultModel together with the earliest list EndAt;
    /// GetListItemsCache picks between them by the isDungeonList flag.
    /// </summary>
    private WWWCacheRecord<TradeGetListResultModel> releaseDungeonItemCache     = new WWWCacheRecord<TradeGetListResultModel>();        // 挑戦状PONTA半額クーポンの交換レート
	///コールバック関数 成功時/失敗時/終了時
	private Action<WWWOperation>            whenSuccess;
	private Action<WWW_ERROR_CODE>          whenFailed;
	/// <summary>
	/// Set only inside whenSuccess, after WWWSuccess has already cleared the fields, so it survives
	/// until Complete runs it.
	/// </summary>
	private Action                          whenCompleted;

    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        
    }

    // キャッシュの取得
    private WWWCacheRecord<TradeGetListResultModel> GetListItemsCache( bool isDungeonList )
    {
        // true selects the dungeon coupon cache and false the lottery cache, the same mapping
        // ExpireListItemCache uses.
        return isDungeonList ? releaseDungeonItemCache : tradeListItemCache;
    }

    // ふくびき所/挑戦状PONTA半額クーポンの交換の一覧取得
    public void RequestGetList( bool isDungeonList, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenStartOperation, bool ignoreCache, bool retry )
    {
        WWWCacheRecord<TradeGetListResultModel> cache = GetListItemsCache( isDungeonList );

        // A valid cached list ends the call at once; the success handler runs synchronously and no
        // start callback fires, because no operation is queued.
        if( !ignoreCache && cache.IsValid )
        {
            if( _whenSuccess != null )
            {
                _whenSuccess();
            }
            return;
        }

        // The parsing and caching are deferred into whenCompleted, so they run only when Complete
        // reports success, not as soon as the response arrives.
        whenSuccess = ( op ) =>
        {
            whenCompleted = () =>
            {
                // The cache stores the earliest EndAt over both arrays. Example: bonus lists
                // ending at 10:00 and 14:00 and a normal list ending at 12:00 store 10:00 with the
                // result.
                TradeGetListResultModel result      = op.GetVals<TradeGetListResultModel>();

                // 一番近いendAtを探す
                System.DateTime         endAt       = DateTime.MaxValue;
                TradeListModel[]        models      = result.bonus;
                if( models != null )
                {
                    for( int i = 0; i < models.Length; i++ )
                    {
                        DateTime dt = models[ i ].EndAt;
                        if( endAt > dt )
                        {
                            endAt = dt;
                        }
                    }
                }
                models = result.normal;
                if( models != null )
                {
                    for( int i = 0; i < models.Length; i++ )
                    {
                        DateTime dt = models[ i ].EndAt;
                        if( endAt > dt )
                        {
                            endAt = dt;
                        }
                    }
                }
                // MaxValue here means both arrays were null or empty, so the current server time
                // is stored instead.
                if( endAt == DateTime.MaxValue )
                {
                    endAt = WWWManager.Instance.Now;
                }
                cache.Set( result, endAt );
                if( _whenSuccess != null )
                {
                    _whenSuccess();
                }
            };
        };
        whenFailed = ( errorCode ) =>
        {
            if( _whenFailed != null )
            {
                _whenFailed( errorCode );
            }
        };

        WWWManager wwwManager = WWWManager.Instance;
        // A retry asks WWWManager to resend for this delegate without building a new operation, so
        // the parameters of the earlier operation are reused.
        if( retry )
        {
            if( whenStartOperation != null )
            {
                whenStartOperation();
            }
            wwwManager.Retry(this);
        }
        else
        {
            WWWGetTradeListOperation op = WWWManager.GetOperation<WWWGetTradeListOperation>( this, this );
            op.SetParams(isDungeonList);
            wwwManager.SetOperation(op);

            // The start callback runs after the operation is queued but before StartOperations, so
            // a loading dialog can be shown before any response comes back.
            if( whenStartOperation != null )
            {
                whenStartOperation();
            }
            wwwManager.StartOperations(this);
        }
    }

    // ふくびき所/挑戦状PONTA半額クーポンの交換の一覧取得 再試行処理ありバージョン
    public void GetTradeList( bool isDungeonList, Action whenEnd, Action whenFail, bool canFail, bool ignoreCache )
    {
        // attempt is declared before it is assigned so the lambda can call itself from the retry
        // button.
        Action<bool> attempt = null;
        attempt = ( retry ) =>
        {
            Instance.RequestGetList(
                isDungeonList,
                () =>
                {
                    if( whenEnd != null ){ whenEnd(); }
                },
                ( errorCode ) =>
                {
                    // The current dialog is hidden first so the retry dialog replaces it. With
                    // canFail the dialog also gets whenFail as a second choice; without it,
                    // retrying is the only option offered.
                    DialogManager.Instance.Hide( () =>
                    {
                        if( canFail )
                        {
                            DialogManager.Instance.ShowRetryDialog(
                                StringUtility.ERROR_COMMUNICATION_TITLE,
                                StringUtility.COMMUNICATION_RETRY,
                                errorCode,
                                () =>
                                {
                                        // Passing true sends the request through WWWManager.Retry.
                                        // When ignoreCache is false, a cache that has become valid
                                        // still ends the retry early.
                                        attempt( true );
                                },
                                whenFail,
                                true );
                        }
                        else
                        {
                            DialogManager.Instance.ShowRetryDialog(
                                StringUtility.ERROR_COMMUNICATION_TITLE,
                                StringUtility.COMMUNICATION_RETRY,
                                errorCode,
                                () =>{ attempt( true ); },
                                true );
                        }
                    });
                },
                () =>
                {
                    if( retry )
                    {
                        // Only retries show the loading dialog here; the caller of the first
                        // attempt is expected to handle its own.
                        DialogManager.Instance.ShowLoadingDialog( StringUtility.COMMUNICATING, false, false, false );
                    }
                },
                ignoreCache,
                retry );
        };
        attempt( false );
    }


    // ふくびき所/挑戦状PONTA半額クーポンの交換から現在一覧
    private TradeListModel GetCurrentListItems( TradeListModel[] models, DateTime now )
    {
        // Returns the first model whose items array is set and whose window contains now. Both
        // bounds are exclusive, so a model is not current at exactly BeginAt or exactly EndAt.
        if( models == null )
        {
            return null;
        }
        for( int i = 0; i < models.Length; i++ )
        {
            TradeListModel model = models[ i ];

            if( model.items == null )
            {
                continue;
            }

            if(   now > model.BeginAt
             &&   now < model.EndAt  )
            {
                return model;
            }
        }
        return null;
    }

    // ふくびき所/挑戦状PONTA半額クーポンの交換の現在一覧
    // isDungeonList : ダンジョン交換か
    // listType : ボーナス交換か、通常交換か
    public TradeListModel GetCurrentListItems( bool isDungeonList, TradeListType listType, DateTime now )
    {
        TradeListModel model = null;
        WWWCacheRecord<TradeGetListResultModel> cache = GetListItemsCache( isDungeonList );
	    // Reads the stored result directly without checking IsValid, so a list fetched earlier
	    // still answers after the cache has expired, and null before any fetch.
	    TradeGetListResultModel models = cache.cache;
        if( models != null )
        {
            if(   listType == TradeListType.All
              ||  listType == TradeListType.Bonus )
            {
                model = GetCurrentListItems( models.bonus, now );
            }
		    // With All, the normal list is searched only when no bonus list is current. Example: a
		    // current bonus list returns the bonus model even if a normal list is also open.
		    if(   ( listType == TradeListType.All && model == null )
			  ||    listType == TradeListType.Normal )
            {
                model = GetCurrentListItems( models.normal, now );
            }
        }
        return model;
	}

    // ふくびき所/挑戦状PONTA半額クーポンの交換の現在一覧の説明文字
    // isDungeonList : ダンジョン交換か
    // listType : ボーナス交換か、通常交換か
    public string GetCurrentListItemDescription( bool isDungeonList, TradeListType listType )
    {
        // Uses server time from WWWManager; an empty string means no list is current or nothing
        // has been cached.
        TradeListModel currentListItem  = GetCurrentListItems( isDungeonList, listType, WWWManager.Instance.Now );
        if( currentListItem == null )
        {
            return string.Empty;
        }
		// The fixed prefix is put in front of the list description unchanged.
		return string.Format( "^01{0}", currentListItem.description );
	}

    // ふくびき所/挑戦状PONTA半額クーポンの交換の現在一覧の残り時間（秒）
    // isDungeonList : ダンジョン交換か
    // listType : ボーナス交換か、通常交換か
	public string GetCurrentListItemsLimitedTimeString( bool isDungeonList, TradeListType listType )
	{
        TradeListModel currentListItem = GetCurrentListItems( isDungeonList, listType, WWWManager.Instance.Now );
        if( currentListItem == null )
        {
            return string.Empty;
        }
        // A list with EndAt equal to MaxValue gets no remaining-time text.
        if( currentListItem.EndAt == DateTime.MaxValue )
        {
            return string.Empty;
        }
		// The remaining time is measured from the local DateTime.Now to EndAt, and
		// GameUtility.GetTimeDiffSec formats it.
		return string.Format( "{0}{1}", StringUtility.TIME_REMAIN, GameUtility.GetTimeDiffSec( currentListItem.EndAt, DateTime.Now ) );
	}

    // 挑戦できるダンジョンレベルIDを取得APIをコール(開設されている時に見えるダンジョンの一覧)
    public void RequestGetReleasedDungeons( Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenStartOperation, bool retry )
    {
        whenSuccess = ( op ) =>
        {
            whenCompleted = () =>
            {
                // The table is emptied only when the success completes, so a failed request leaves
                // the previous entries in place.
                releaseDungeonDictionary.Clear();

                ReleasedDungeonModel[] rdm = op.GetVals<ReleasedDungeonModel[]>();
                if( rdm != null )
                {
                    for( int i = 0; i < rdm.Length; i++ )
                    {
                        ReleasedDungeonModel model = rdm[i];
                        // Dictionary.Add throws if the response repeats an id.
                        releaseDungeonDictionary.Add(model.id, model);
                    }
                }

                if( _whenSuccess != null )
                {
                    _whenSuccess();
                }
            };
        };
        whenFailed = ( errorCode ) =>
        {
            if( _whenFailed != null )
            {
                _whenFailed( errorCode );
            }
        };

        WWWManager wwwManager = WWWManager.Instance;
        if( retry )
        {
            if( whenStartOperation != null )
            {
                whenStartOperation();
            }
            wwwManager.Retry(this);
        }
        else
        {
            // This operation takes no parameters, unlike the trade list and exchange operations.
            WWWGetReleasedDungeonsOperation op = WWWManager.GetOperation<WWWGetReleasedDungeonsOperation>( this, this );
            wwwManager.SetOperation(op);

            if( whenStartOperation != null )
            {
                whenStartOperation();
            }
            wwwManager.StartOperations(this);
        }
    }

    // 挑戦できるダンジョンレベルIDを取得API  再試行処理ありバージョン
    public void GetReleasedDungeons( Action whenEnd, Action whenFail, bool canFail )
    {
        Action<bool> attempt = null;
        attempt = ( retry ) =>
        {
            // Follows the same retry-dialog flow as GetTradeList, with no cache to check.
            Instance.RequestGetReleasedDungeons(
                () =>
                {
                    if( whenEnd != null ){ whenEnd(); }
                },
                ( errorCode ) =>
                {
                    DialogManager.Instance.Hide( () =>
                    {
                        if( canFail )
                        {
                            DialogManager.Instance.ShowRetryDialog(
                                StringUtility.ERROR_COMMUNICATION_TITLE,
                                StringUtility.COMMUNICATION_RETRY,
                                errorCode,
                                () =>
                                {
                                        attempt( true );
                                },
                                whenFail,
                                true );
                        }
                        else
                        {
                            DialogManager.Instance.ShowRetryDialog(
                                StringUtility.ERROR_COMMUNICATION_TITLE,
                                StringUtility.COMMUNICATION_RETRY,
                                errorCode,
                                () =>{ attempt( true ); },
                                true );
                        }
                    });
                },
                () =>
                {
                    if( retry )
                    {
                        DialogManager.Instance.ShowLoadingDialog( StringUtility.COMMUNICATING, false, false, false );
                    }
                },
                retry );
        };
        attempt( false );
    }


    // 挑戦できる特殊ダンジョンの公開
    public void AddReleasedDungeon(ReleasedDungeonModel addDungeon)
    {
        DateTime now = WWWManager.Instance.Now;
        // Expired entries are dropped before merging, so an expired entry with the same id is
        // replaced by the new model rather than updated.
        RemovedExpiredReleasedDungeon(now);

        if (releaseDungeonDictionary.ContainsKey(addDungeon.id))
        {
            // An existing entry keeps its object and gets only the new beginAt and endAt, so
            // references already handed out see the new window.
            ReleasedDungeonModel  releaseDungeon = releaseDungeonDictionary[addDungeon.id];
            releaseDungeon.beginAt = addDungeon.beginAt;
            releaseDungeon.endAt = addDungeon.endAt;
        }
        else
        {
            releaseDungeonDictionary.Add(addDungeon.id, addDungeon);
        }
    }


    // 特殊ダンジョンを取得
    public ReleasedDungeonModel GetReleasedDungeon(int id)
    {
        // No expiry check is done here, so an entry outside its window is still returned until a
        // pruning call removes it.
        if( releaseDungeonDictionary.ContainsKey( id ) )
        {
            return releaseDungeonDictionary[id];
        }
        return null;
    }

    /// <summary>
    /// Reused between calls so that pruning creates a list only the first time something expires.
    /// </summary>
    List<int>   tempRemovedExpiredRDList = null;

    // 有効期限切れの挑戦できる特殊ダンジョン情報を削除
    private void RemovedExpiredReleasedDungeon(DateTime now)
    {
        if (releaseDungeonDictionary.Count == 0)
        {
            return;
        }

        // Cleared first so ids collected by an earlier call are not removed a second time.
        if (tempRemovedExpiredRDList != null)
        {
            tempRemovedExpiredRDList.Clear();
        }

        if (releaseDungeonDictionary != null)
        {
            var e = releaseDungeonDictionary.GetEnumerator();
            while (e.MoveNext())
            {
                // Keys are gathered during enumeration and removed afterwards, because changing a
                // Dictionary while enumerating it makes MoveNext throw. An entry with EndAt equal
                // to now is kept, but it does not count as open anywhere.
                if (e.Current.Value.EndAt < now)
                {
                    if (tempRemovedExpiredRDList == null)
                    {
                        tempRemovedExpiredRDList = new List<int>();
                    }
                    tempRemovedExpiredRDList.Add(e.Current.Key);
                }
            }
        }

        if (tempRemovedExpiredRDList != null)
        {
            for (int i = 0; i < tempRemovedExpiredRDList.Count; i++)
            {
                releaseDungeonDictionary.Remove(tempRemovedExpiredRDList[i]);
            }
        }
    }
    
    // 挑戦できる特殊ダンジョン情報が存在するかどうか
    public bool HasReleasedDungeon()
    {
        DateTime now = WWWManager.Instance.Now;
        RemovedExpiredReleasedDungeon(now);

        if (releaseDungeonDictionary != null)
        {
            var e = releaseDungeonDictionary.GetEnumerator();
            while (e.MoveNext())
            {
                // Open means BeginAt <= now < EndAt, so an entry that starts in the future is kept
                // but does not count.
                if (e.Current.Value.BeginAt <= now &&
                      e.Current.Value.EndAt > now)
                {
                    return true;
                }
            }
        }
        return false;
    }


    // ダンジョン開始時間の昇順でソートするためのAscent
    static int SortAscentByBeginAt(ReleasedDungeonModel model1, ReleasedDungeonModel model2)
    {
        // Compares ticks so an earlier BeginAt sorts first; for example 9:00 versus 10:00 returns
        // -1. Equal times return 0, and List.Sort may leave those in any order.
        long dt1 = model1.BeginAt.Ticks;
        long dt2 = model2.BeginAt.Ticks;

        if (dt2 > dt1)
        {
            return -1;
        }
        else if (dt2 < dt1)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }


    // 挑戦できる特殊ダンジョン情報のリストを作成
    // 開始時間の昇順にソート
    public void GetBeginAtAscentSortedReleasedDungeons(List<ReleasedDungeonModel> outDungeonlist)
    {
        // Filtering and pruning happen in GetReleasedDungeons; this only sorts the filled list in
        // place.
        GetReleasedDungeons(outDungeonlist);

        outDungeonlist.Sort(SortAscentByBeginAt);
    }


    // 挑戦できる特殊ダンジョン情報のリストを作成
    public void GetReleasedDungeons(List<ReleasedDungeonModel> outDungeonlist)
    {
        // ダンジョン情報のリストを作成する
        outDungeonlist.Clear();

        // 時間更新と削除チェック
        DateTime now = WWWManager.Instance.Now;
        RemovedExpiredReleasedDungeon(now);

        if (releaseDungeonDictionary != null)
        {
            var e = releaseDungeonDictionary.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Current.Value.BeginAt <= now &&
                      e.Current.Value.EndAt > now)
                {
                    // The list gets the same model objects that the table holds, so changing them
                    // changes the table.
                    outDungeonlist.Add(e.Current.Value);
                }
            }
        }
    }


    // 交換/特殊ダンジョンに挑戦する時の開設チケットと同時交換
    // isDungeon : ダンジョン交換か
    // eid       : 挑戦できる特殊ダンジョン情報
    // iid       : 特殊ダンジョンに挑戦できる交換所ID
    public void RequestExchangeTradeItem(bool isDungeon, int eid, int iid, Action<ExchangeTradeItemResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action _whenStartOperation, bool retry )
    {
        whenSuccess = ( op ) =>
        {
            // The matching list cache is expired as soon as the response arrives, so the next
            // RequestGetList without ignoreCache fetches fresh rates even if completion later
            // fails.
            ExpireListItemCache( isDungeon );

            whenCompleted = () =>
            {
                if( _whenSuccess != null )
                {
                    // The result is read only when a handler exists to receive it.
                    ExchangeTradeItemResultModel result = op.GetVals<ExchangeTradeItemResultModel>();
                    _whenSuccess( result );
                }
            };
        };
        whenFailed = ( errorCode ) =>
        {
            if( _whenFailed != null )
            {
                _whenFailed( errorCode );
            }
        };

        WWWManager wwwManager = WWWManager.Instance;
        if( retry )
        {
            if( _whenStartOperation != null )
            {
                _whenStartOperation();
            }
            wwwManager.Retry(this);
        }
        else
        {
            WWWExchangeTradeItemOperation op = WWWManager.GetOperation<WWWExchangeTradeItemOperation>( this, this );
            op.SetParams(isDungeon, eid, iid);
            wwwManager.SetOperation(op);

            if( _whenStartOperation != null )
            {
                _whenStartOperation();
            }
            wwwManager.StartOperations(this);
        }
    }

    // 交換所で取得する情報を取得する
    // ふくびきのリストの取得と挑戦状の半額クーポンのリストの取得
    public void GetTradeInfo( Action whenEnd, bool withAnimation = true )
    {
        // Runs three requests one after another, released dungeons then the lottery list then the
        // dungeon coupon list. Each one bypasses the cache and gets canFail false, so a failure
        // offers only a retry. The dialog is hidden only after the last one succeeds.
        GetReleasedDungeons(
            ()=>
            {
                // ふくびきのリストを取得する
                GetTradeList(
                    false,
                    ()=>
                    {
                        // 挑戦状の半額クーポンのリストを取得する
                        GetTradeList(
                            true,
                            ()=>
                            {
                                Action act = () =>
                                {
                                    if( whenEnd != null ){ whenEnd(); }
                                };
                                if( withAnimation )
                                {
                                    DialogManager.Instance.Hide(act);
                                }
                                else
                                {
                                    DialogManager.Instance.HideNoAnimated(act);
                                }
                            },
                            null,
                            false,
                            true );
                    },
                    null,
                    false,
                    true );
            },
            null,
            false );
    }

    ///レスポンスを処理した
    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode )
    {
        if(rCode == WWW_RESULT.SUCCESS)
        {
            if( whenCompleted != null )
            {
                // The handler is copied out before ClearCallback so it can still run. Clearing
                // before the call means a new request started inside cb keeps its own handlers.
                Action cb = whenCompleted;
                ClearCallback();
                cb();
            }
            else
            {
            }
        }
        else
        {
            if( whenFailed != null )
            {
                Action<WWW_ERROR_CODE> cb = whenFailed;
                ClearCallback();
                cb( errorCode );
            }
            else
            {
            }
        }
    }

    ///リクエストを送信した
    public void WWWSuccess(WWWOperation op, Action whenEnd )
    {
        // ClearCallback runs before cb, so the whenCompleted set inside cb stays for Complete.
        // whenFailed is cleared at this point too.
        if( whenSuccess != null )
        {
            Action<WWWOperation> cb = whenSuccess;
            ClearCallback();
            cb( op );
        }

        if( whenEnd != null )
        {
            // WWWManager's continuation runs whether or not a handler was set.
            whenEnd();
        }
    }

    ///リクエストを送信できませんでした
    public void WWWFailed(WWWOperation op)
    {
    }

    ///リクエストがキャンセルされた
    public void WWWCancel(WWWOperation op)
    {
    }


    /// <summary>
    /// Resets all three handler slots together, so a finished request leaves no handler behind for
    /// the next response.
    /// </summary>
    private void ClearCallback()
    {
        whenSuccess = null;
        whenFailed  = null;
        whenCompleted = null;
    }

    // リストのキャッシュを古くする
    private void ExpireListItemCache( bool isDungeonList )
    {
        // Expire marks the record stale without clearing it, so GetCurrentListItems can still read
        // the old result.
        if( isDungeonList )
        {
            releaseDungeonItemCache.Expire();
        }
        else
        {
            tradeListItemCache.Expire();
        }
    }
}
