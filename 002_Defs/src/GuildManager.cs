/*
 * Keeps the player's guild state in one scene singleton and sends every guild and guild-match
 * request through WWWManager. The state covers the user and guild models, the member list, join
 * requests, action points (AP), the latest battle and log results and a persisted notification
 * badge. Each Request method stores its handlers in three shared fields. WWWSuccess runs
 * whenSuccess for each successful operation. Complete then runs whenCompleted or whenFailed and
 * clears all three, so a new request replaces the handlers of one still pending. Several reads are
 * cached for one minute, and changes clear the guild-user cache so the next RequestGuildUser
 * fetches again.
 */
using UnityEngine;
using System.Collections.Generic;
using SmoothMoves;
using System;

/// <summary>
/// Registers itself as the delegate of every operation it creates, so the manager reports results
/// to WWWSuccess per operation and to Complete once the batch ends.
/// </summary>
public class GuildManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate {
    private const string TAG = "GuildManager";

    /// <summary>
    /// Backing field for the lazy Instance lookup; OnDestroy resets it so a later access searches
    /// again instead of holding a destroyed object.
    /// </summary>
    private static GuildManager instance = null;

    /// <summary>
    /// Hides the base Instance with a typed accessor; the lookup runs only while the cached field
    /// is null.
    /// </summary>
    public static new GuildManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = SingletonMonoBehaviour.GetManager<GuildManager>(false);
            }

            return instance;
        }
    }

    /// <summary>
    /// Only the static reference is reset here; the saved notification and become-master values
    /// stay in SaveManager.
    /// </summary>
    protected override void OnDestroy()
    {
        // シーンマネージャオブジェクト削除時に参照をクリアする
        instance = null;
    }


    /// <summary>
    /// Written through NotificationCount so that each change is saved; OnInitialize fills it
    /// straight from the save.
    /// </summary>
    private int notificationCount;    //通知の数
    /// <summary>
    /// Compared with the newest entry of the request or invitation list to decide whether the badge
    /// should reappear.
    /// </summary>
    private long lastNotificationId; //最後に読んだお知らせのid

    public long GuildId
    {
        // guild is only assigned in RequestGuildUser's success handler, so this and every
        // Guild-based check needs that call to have succeeded first.
        get { return guild.id; }
    }

    //保持しているギルドメンバーのリスト。直接操作しないで。
    private GuildMemberListModel members = new GuildMemberListModel();

    
    /// <summary>
    /// Returns the live list, so callers that change it also change what RequestGuildGetMembers
    /// appends to.
    /// </summary>
    public GuildMemberListModel Members
    {
        get { return members; }
    }

    private GuildUserModel user;
    public GuildUserModel User
    {
        get { return user; }
    }

    private GuildModel guild;
    /// <summary>
    /// 所属ギルドを持っていないときはnull
    /// </summary>
    public GuildModel Guild
    {
        get { return guild; }
    }
    /// <summary>
    /// メンバー数が分かる
    /// Guildの情報は案外古いので、最新情報がほしい場合はRequestGuildGetRankingが良さげ
    /// </summary>
    public int MemberCount
    {
        // Adjusted locally by RequestGuildAccept (+1) and RequestGuildDismissMember (−1) between
        // server refreshes.
        get { return guild.mCnt; }
    }

    //加入リクエストを貰ったことのあるユーザの一覧
    private GuildGetRequestsResultModel requests;

    /// <summary>
    /// 加入リクエストを受け取っているユーザの一覧
    /// </summary>
    public GuildGetRequestsResultModel Requests
    {
        get { return requests; }
    }

    
    /// <summary>
    /// 保持している通知数
    /// </summary>
    public int NotificationCount {
        // The setter writes to SaveManager only when the value actually changes, so setting the
        // same value repeatedly causes no save.
        get { return notificationCount; }
        set {
            if (notificationCount != value) {
                notificationCount = value;
                SaveManager.Instance.SaveNotificationCount(notificationCount);
            }
        }
    }


    /// <summary>
    /// 最後に読んだ通知のid
    /// なくなっている場合は0が入る
    /// </summary>
    public long LastNotificationId { get {
            return lastNotificationId;
        }
        // Same change-only save as NotificationCount; 0 means no remembered entry, so any
        // non-empty list then counts as new.
        set {
            if(lastNotificationId!=value) {
                lastNotificationId = value;
                SaveManager.Instance.SaveLastNotificationId(lastNotificationId);
            }
        }
    }

    /// <summary>
    /// Filled by RequestGvmGetBattle; SetGvmMonsterHp edits its monHp in place.
    /// </summary>
    private GvmGetBattleResultModel gvmBattleResult;
    public GvmGetBattleResultModel GvmBattleResult { get { return gvmBattleResult; } }
    
    /// <summary>
    /// 最後に取得したギルド対抗戦のログ
    /// </summary>
    private GvmLogModel logModel;
    
    //以下、AP回復関係
    private int apMax;
    /// <summary>
    /// AP is not stored as a number: it is derived from how far this finish time lies in the
    /// future, and any time at or before now means full AP.
    /// </summary>
    private System.DateTime apMaxTime;


    /// <summary>
    /// Set when the server marks the user as having taken over the master role, and cleared once
    /// FinishBecomeMaster is called.
    /// </summary>
    private bool hasBecomeMaster;

    #region 所属状態
    /// <summary>
    /// ギルドマスターを引き継いだ状態か
    /// </summary>
    public bool HasBecomeMaster { get { return hasBecomeMaster; } }


    /// <summary>
    /// Saves the flag before setting the field so the handover state survives a restart.
    /// </summary>
    void BecomeMaster() {
        SaveManager.Instance.SaveHasBecomeMaster(true);
        hasBecomeMaster = true;
    }


    /// <summary>
    /// Also records the role GetRole reports now, so the saved last role matches the state after
    /// the handover.
    /// </summary>
    public void FinishBecomeMaster()
    {
        SaveManager.Instance.SaveHasBecomeMaster(false);
        hasBecomeMaster = false;
        SaveManager.Instance.SaveLastGuildRole(GetRole());
    }

    /// <summary>
    /// Only ever turns the flag on; a saved false leaves whatever value the field already holds.
    /// </summary>
    public void LoadHasBecomeMaster()
    {
        if (SaveManager.Instance.LoadHasBecomeMaster())
        {
            hasBecomeMaster = true;
        }
    }

    /// <summary>
    /// ギルドに所属しているか
    /// </summary>
    public bool HasJoined {
        // RequestGuildRequest writes the requested guild's id into guild.id, so the pending check
        // must come first or a pending request would count as joined.
        get {
            if (JoinRequesting) {
                return false;
            }
            return GuildId != 0;
        }
    }

    /// <summary>
    /// 参加申請中でまだ承認されていない状態
    /// </summary>
    public bool JoinRequesting {
        get {
            // Bit test on the user's guild status; User is only set after RequestGuildUser
            // succeeds.
            return (User.guildSt & GameUtility.GuildStatusJoining) != 0;
        }
    }

    /// <summary>
    /// 参加申請が出されているギルド
    /// </summary>
    /// <returns></returns>
    public GuildModel GetJoiningGuild() {
        // While a request is pending, Guild holds the guild that was asked to join, so it doubles
        // as the pending target.
        if (!JoinRequesting) {
            return null;
        }

        return Guild;
    }

    /// <summary>
    /// 自分がギルドマスターならtrue
    /// </summary>
    public bool IsMaster {
        // The user is master when their uid equals the guild's mUid; HasJoined is checked first so
        // a pending request never reports master.
        get {
            if (!HasJoined) {
                return false;
            }

            return WWWManager.Instance.Uid == guild.mUid;
        }
    }

    /// <summary>
    /// 自分のギルド内での役割を返す
    /// </summary>
    /// <returns></returns>
    public Defs.GuildRole GetRole()
    {
        // Master is tested before HasJoined because a master also counts as joined and would
        // otherwise be reported as Member.
        if (IsMaster)
        {
            return Defs.GuildRole.Master;
        }
        else if (HasJoined)
        {
            return Defs.GuildRole.Member;
        }

        return Defs.GuildRole.None;
    }

    //ギルドバフの確認用
    public int GetBuff(GameUtility.NurtureType type) {
        // A pending join gives no buffs, even though Guild already points at the requested guild.
        if (JoinRequesting) {
            return 0;
        }

        return Guild.GetBuff(type);
    }
    #endregion
    

    #region リクエスト共通処理
    
    
    private System.Action<WWWOperation> whenSuccess;
    private System.Action<WWW_ERROR_CODE> whenFailed;
    private System.Action whenCompleted;
    #endregion

    /**
     * 最初に呼ぶ
     */
    public void OnInitialize() {
        // Drops all four response caches so the first requests after initialization go to the
        // server.
        ClearCache();

        // Assigns the backing fields rather than the properties, so loading does not immediately
        // save the same values back.
        notificationCount = SaveManager.Instance.LoadNotificationCount();
        lastNotificationId = SaveManager.Instance.LoadLastNotificationId();
    }

    /// <summary>
    /// そのユーザーを追放処理できるかどうか
    /// 一定期間以上ログインしていないメンバーのみ追放できる
    /// </summary>
    /// <param name="member"></param>
    public bool IsKickable(GuildMemberModel member) {
        // Kicking requires both the guild's flag and a stance chosen (not None). The member
        // must also have been inactive for at least the probation span of the current setting.
        if (!Guild.Kickable) {
            return false;
        }

        if (Guild.DismissSt == GameUtility.GuildStance.None) {
            return false;
        }
        // Kickable when last access is at or before now minus the probation span: with a span of 3
        // days and now at noon on the 10th, an access at noon on the 7th or earlier qualifies.
        System.DateTime accessedAt = GameUtility.ParseDate(member.accessedAt);
        System.TimeSpan probation = GameUtility.GetGuildKickProbation(Guild.DismissSt);
        return accessedAt.Ticks <= WWWManager.Instance.Now.Ticks - probation.Ticks;
    }

    /// <summary>
    /// 脱退できるか
    /// </summary>
    /// <returns></returns>
    public bool IsLeavable() {
        // Only reads the server-provided flag; no membership or role check is made here.
        return Guild.Leavable;
    }

    /// <summary>
    /// この人にマスター権限が移譲できるか
    /// 一定期間内にログインしているメンバーのみ移譲できる
    /// </summary>
    /// <param name="member"></param>
    /// <returns></returns>
    public bool IsMasterChangable(GuildMemberModel member) {
        // Unlike IsKickable this ignores Guild.Kickable and only requires a stance other than
        // None.
        if (Guild.DismissSt == GameUtility.GuildStance.None) {
            return false;
        }

        System.DateTime accessedAt = GameUtility.ParseDate(member.accessedAt);
        System.TimeSpan probation = GameUtility.GetGuildKickProbation(Guild.DismissSt);
        // The exact opposite of IsKickable's time test: the member must have accessed strictly
        // after now minus the probation span, so a member exactly on the boundary can be kicked
        // but cannot be made master.
        return WWWManager.Instance.Now.Ticks - probation.Ticks < accessedAt.Ticks;
    }
    

    /// <summary>
    /// 行動力の最大値と回復完了予定時刻を保持する
    /// </summary>
    /// <param name="_apMax"></param>
    /// <param name="finishTime"></param>
    void UpdateAp(int _apMax, System.DateTime finishTime) {
        // The only overload that also sets the maximum; the public overloads below change just the
        // finish time and keep the last apMax from RequestGuildUser.
        apMax = _apMax;
        apMaxTime = finishTime;
    }
            
    /// <summary>
    /// 行動力の回復完了予定時刻を保持する
    /// </summary>
    /// <param name="recTime">ストリングで日付を受け取る</param>
    public void UpdateAp(string recTime) {
        // The string uses the same format GameUtility.ParseDate reads everywhere else in this
        // class.
        UpdateAp(GameUtility.ParseDate(recTime));
    }

    /// <summary>
    /// 行動力の回復完了予定時刻を保持する
    /// </summary>
    /// <param name="finishTime">回復完了予定時刻</param>
    public void UpdateAp(System.DateTime finishTime) {
        apMaxTime = finishTime;
    }


    /// <summary>
    /// 行動力の回復完了予定時刻をticksで保持する
    /// </summary>
    /// <param name="finishTick"></param>
    public void UpdateAp(long finishTick) {
        // Used by RestoreApRecoverTime; a saved value of 0 becomes DateTime.MinValue, which is in
        // the past, so AP then reads as full.
        apMaxTime = new System.DateTime(finishTick);
    }

    /// <summary>
    /// 行動力の最大値を取得
    /// </summary>
    public int GetApMax() {
        return apMax;
    }

    /// <summary>
    /// 現在の行動力を取得
    /// </summary>
    public int GetAp() {
        // Uses the server-adjusted clock from WWWManager instead of the device clock, so the AP
        // math matches server time.
        System.DateTime sysTime = WWWManager.Instance.Now;
        if (apMaxTime.CompareTo(sysTime) <= 0) {
            return apMax;
        } else {
                System.TimeSpan timeLeft = apMaxTime.Subtract(sysTime);
                // Points still missing are the remaining minutes divided by the per-point recovery
                // time and rounded up: with apMax 10, a 5-minute duration and 12 minutes left,
                // 12/5 = 2.4 rounds to 3, giving 7 AP.
                return apMax - Mathf.CeilToInt((float)(timeLeft.TotalMinutes / GameUtility.ApRecoverDuration));

        }
    }


    /// <summary>
    /// 行動力回復にかかる残り時間を取得します
    /// </summary>
    /// <returns></returns>
    public System.TimeSpan GetApRecoverTimeLeft() {
        System.DateTime sysTime = WWWManager.Instance.Now;
        if (apMaxTime.CompareTo(sysTime) <= 0) {
            // Clamped to zero once the finish time has passed, so callers never see a negative
            // span.
            return new System.TimeSpan(0);
        } else {
            return apMaxTime.Subtract(sysTime);
        }
    }

    /// <summary>
    ///  行動力を全回復する
    /// </summary>
    public void RecoverAp() {
        // Moving the finish time to now makes GetAp return apMax at once, because the comparison
        // treats now as already reached.
        UpdateAp(WWWManager.Instance.Now);
    }

    /// <summary>
    /// 行動力の消費可能かどうか
    /// </summary>
    /// <param name="consumeAp"></param>
    /// <returns></returns>
    public bool IsApConsumable(int consumeAp) {
        // Depends on GetAp, so it is only accurate after apMax and the finish time have been
        // loaded.
        return consumeAp <= GetAp();
    }


    /// <summary>
    /// 行動力の消費。文字列で時刻をうけとる
    /// </summary>
    /// <param name="recTime"></param>
    public void ConsumeAp(string recTime) {
        // Spending AP is modeled by taking the new finish time from the server; nothing is
        // subtracted locally.
        System.DateTime finishTime = GameUtility.ParseDate(recTime);
        UpdateAp(finishTime);
    }


    /// <summary>
    /// 行動力の消費。System.DateTime型で時刻を受け取る
    /// </summary>
    /// <param name="recTime"></param>
    public void ConsumeAp(System.DateTime recTime) {
        UpdateAp(recTime);
    }

    /// <summary>
    ///  行動力がマックスかどうかを調べる
    /// </summary>
    /// <returns></returns>
    public bool IsApMax() {
        // Same test GetAp uses to return apMax, so the two always agree on when AP is full.
        System.DateTime sysTime = WWWManager.Instance.Now;
        return apMaxTime.CompareTo(sysTime) <= 0;
    }

    /// <summary>
    /// APの回復終了予定時刻を取得する
    /// </summary>
    /// <returns></returns>
    System.DateTime GetApRecoverTime() {
        return apMaxTime;
    }

    /// <summary>
    /// APの回復終了予定時刻をticks表記で取得する
    /// </summary>
    /// <returns></returns>
    public long GetApRecoverTimeTicks() {

        return GetApRecoverTime().Ticks;
    }

    /// <summary>
    /// APの回復終了予定時刻をSaveManagerに保存する
    /// </summary>
    public void SaveApRecoverTime() {
        // Stored as ticks so that RestoreApRecoverTime can rebuild the exact DateTime through the
        // long overload of UpdateAp.
        SaveManager.Instance.SaveApRecoverTime(GetApRecoverTimeTicks());
    }

    /// <summary>
    /// APの回復終了予定時刻をSaveManagerから読み出す
    /// </summary>
    public void RestoreApRecoverTime() {
        // Restores only the finish time; apMax keeps its current value until RequestGuildUser sets
        // it again.
        long recTime = SaveManager.Instance.LoadApRecoverTime();

        UpdateAp(recTime);
    }

    /// <summary>
    /// プレイヤーのAP購入回復状態を取得する
    /// </summary>
    /// <returns></returns>
    public int GetApPur() {
        // Reads from user, which is null until RequestGuildUser has succeeded.
        return user.apPur;
    }

    /// <summary>
    /// プレイヤーのAP購入回復状態を設定する
    /// </summary>
    /// <returns></returns>
    public void SetApPur(int apPur) {
        user.apPur = apPur;
    }

    /// <summary>
    /// 石での行動力回復
    /// </summary>
    public void RecoverApPur() {
        // Resets the purchase-recovery state to GameUtility.AP_NUM_MAX after a stone-paid
        // recovery.
        SetApPur(GameUtility.AP_NUM_MAX);
    }

    /// <summary>
    /// AP購入回復状態を減らす
    /// </summary>
    /// <param name="amount"></param>
    public void ConsumeApPur(int amount) {
        // Never goes below zero: with apPur 2, consuming 5 sets it to 0.
        SetApPur(Math.Max(user.apPur - amount, 0));
    }

    /// <summary>
    /// AP購入回復状態を考慮した回復量を計算する
    /// </summary>
    /// <param name="apCnt"></param>
    /// <returns></returns>
    public int CalcIncrementalAp(int apCnt) {
        // Combines the requested count with the current purchase state through MenuUtility; no
        // local state changes.
        return MenuUtility.CalcIncrementalAp(apCnt, GetApPur());
    }

    public void SetGvmMonsterHp(int hp)
    {
        // Does nothing until RequestGvmGetBattle has stored a result.
        if (gvmBattleResult == null) return;
        gvmBattleResult.monHp = hp;
    }

    /**
     * キャッシュのクリア
     */
    public void ClearCache() {
        // Clears only the four response caches; user, guild, members and requests keep their last
        // values.
        cacheRequestGuildUser.Clear();
        cacheRequestGuildGetInvitations.Clear();
        cacheRequestGuildGetRanking.Clear();
        cacheRequestGuildGetRequests.Clear();
    }

    /**
     * ギルドユーザー情報取得リクエスト
     */
    WWWCacheRecord<GuildUserResultModel> cacheRequestGuildUser = new WWWCacheRecord<GuildUserResultModel>();

    /// <summary>
    /// On a valid cache hit the caller's callback runs at once with the cached result and no state
    /// is touched. Otherwise the response replaces user and guild, resets AP, adjusts notification
    /// and master-handover state, and calls the caller's callback from Complete after the whole
    /// batch has finished.
    /// </summary>
    public void RequestGuildUser(Action<GuildUserResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenStartOperation, bool startImmedeately, WWWManagerDelegate mgrTarget, bool retry, bool forInit = false) {

        if (cacheRequestGuildUser.IsValid)
        {
            if (_whenSuccess != null) {
                GuildUserResultModel vals = cacheRequestGuildUser.cache;
                _whenSuccess(vals);
            }

            return;
        }

        WWWManager mgr = WWWManager.Instance;
        
        this.whenSuccess = (WWWOperation op) => {
            GuildUserResultModel vals = op.GetVals<GuildUserResultModel>();
            // Cached for one minute of server time; the many calls to cacheRequestGuildUser.Clear
            // elsewhere cut this short after changes.
            cacheRequestGuildUser.Set(vals, WWWManager.Instance.Now.AddMinutes(1));

            user = vals.user;
            
            guild = vals.guild;
            
            // An empty recovery time means AP is already full, so the finish time is set to now.
            if (string.IsNullOrEmpty(user.apRecTime)) {
                this.UpdateAp(user.apMax, WWWManager.Instance.Now);
            } else {
                System.DateTime tim = GameUtility.ParseDate(user.apRecTime);
                this.UpdateAp(user.apMax, tim);
            }

            //通知を確認してあげます
            if(HasJoined && !IsMaster) {
                if(lastNotificationId != 0) {
                    LastNotificationId = 0;
                }
            }


            #region ギルドマスター移譲
            // A cm value of 1 sets the handover flag; otherwise a flag still set after the user
            // stopped being master is finished and the current role is saved.
            if (guild.cm == 1)
            {
                BecomeMaster();
            }
            else if (HasBecomeMaster && !IsMaster)
            {
                FinishBecomeMaster();
            }
            #endregion


            // Set from inside whenSuccess so the caller's callback waits until Complete, after
            // every operation of the batch has been processed.
            this.whenCompleted = () => {
                if (_whenSuccess != null) {
                    _whenSuccess(vals);
                }
            };
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        
        // A retry re-sends the operation the manager still holds; the handlers above are rebuilt
        // because Complete cleared them when the failure was reported.
        if (retry) {
            if (whenStartOperation != null) {
                whenStartOperation();
            }
            mgr.Retry(this);
            return;
        }

        // The second argument is this when starting immediately, otherwise the caller's mgrTarget.
        WWWGuildUserOperation ope = WWWManager.GetOperation<WWWGuildUserOperation>(this, startImmedeately?this:mgrTarget);

        // While the manager is still loading, only forInit calls register and can start the
        // operation; any other call just adds it to the queue and leaves starting it to another
        // caller.
        if (mgr.IsLoading)
        {
            //起動直後の処理
            if (forInit)
            {
                SetOperation(ope, _whenSuccess, _whenFailed, whenStartOperation, startImmedeately, retry);
            }
            else
            {
                mgr.AddOperation(ope);
            }
        }
        else
        {
            SetOperation(ope, _whenSuccess, _whenFailed, whenStartOperation, startImmedeately, retry);
        }
    }

    #region GuildUseRequest
    /// <summary>
    /// Registers the operation, and starts the manager only when startImmedeately is set, firing
    /// whenStartOperation just before the start.
    /// </summary>
    void SetOperation(WWWGuildUserOperation ope, Action<GuildUserResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenStartOperation, bool startImmedeately, bool retry)
        {
        WWWManager.Instance.SetOperation(ope);
        if (startImmedeately)
        {
            if (whenStartOperation != null)
            {
                whenStartOperation();
            }
            WWWManager.Instance.StartOperations(this);
        }
    }
    #endregion

    /**
     * ギルド作成リクエスト
     */
    public void RequestGuildCreate(string name, GameUtility.GuildStance stance, int[] message, Action<GuildCreateResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        // Only the id and name of the existing guild object are set here; guild must already have
        // been loaded by RequestGuildUser, and the full state comes on the next RequestGuildUser
        // because the cache is cleared.
        this.whenSuccess = (WWWOperation op) => {
            GuildCreateResultModel vals = op.GetVals<GuildCreateResultModel>();

            guild.id = vals.gid;
            guild.name = name;
            cacheRequestGuildUser.Clear();
            // A new guild starts with no badge and no remembered notification id, and both are
            // saved through the property setters.
            this.NotificationCount = 0;
            this.LastNotificationId = 0;
            SaveManager.Instance.SaveLastGuildRole(Defs.GuildRole.Master);

            if (_whenSuccess != null) {
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }
        
        WWWGuildCreateOperation ope = WWWManager.GetOperation<WWWGuildCreateOperation>(this, this);
        GuildCreateRequestParams prm = new GuildCreateRequestParams();
        prm.name = name;
        // The stance is sent as its integer value.
        prm.dismissSt = (int)stance;
        prm.policy = message;
        ope.SetParams(prm);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルドメンバー取得リクエスト
     */
    public void RequestGuildGetMembers(int start, int count, Action<GuildGetMembersResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            GuildGetMembersResultModel res = op.GetVals<GuildGetMembersResultModel>();
            // Appends to the existing list, so callers that want a fresh list must clear it first,
            // as RequestGuildGetMembersAll does.
            members.Add(res.users);
            if (_whenSuccess != null) {
                _whenSuccess(res);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            // The guild no longer exists on the server, so the cached user result would show stale
            // membership.
            if(errorCode == WWW_ERROR_CODE.GuildHasGone) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildGetMembersOperation ope = WWWManager.GetOperation<WWWGuildGetMembersOperation>(this, this);
        GuildGetMembersRequestParams prm = new GuildGetMembersRequestParams();
        prm.start = start;
        prm.count = count;
        ope.SetParams(prm);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    //メンバー数分だけギルドメンバーの取得を一度に行う
    public void RequestGuildGetMembersAll(Action<GuildGetMembersResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        // Clearing first prevents duplicates when the full list is fetched again.
        members.Clear();
        // The count comes from guild.mCnt, which may lag the server; the ranking response is the
        // fresher source according to the MemberCount comment.
        this.RequestGuildGetMembers(0, guild.mCnt, _whenSuccess, _whenFailed, retry);
    }
    

    /**
     * ギルドメンバー取得リクエスト（ランキングからの表示用）
     */
    WWWCacheHolder<GuildGetRankingResultModel, int> cacheRequestGuildGetRanking = new WWWCacheHolder<GuildGetRankingResultModel, int>();


    public void RequestGuildGetRanking(int page, Action<GuildGetRankingResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        // Cached separately per page for one minute, so moving between pages already seen sends no
        // request.
        if (cacheRequestGuildGetRanking.CacheValid(page)) {
            if (_whenSuccess != null) {
                GuildGetRankingResultModel vals = cacheRequestGuildGetRanking.GetCache(page);
                _whenSuccess(vals);
            }

            return;
        }

        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            GuildGetRankingResultModel vals = op.GetVals<GuildGetRankingResultModel>();
            cacheRequestGuildGetRanking.SetCache(page, vals, WWWManager.Instance.Now.AddMinutes(1));

            if (_whenSuccess != null) {
                
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildGetRankingOperation ope = WWWManager.GetOperation<WWWGuildGetRankingOperation>(this, this);
        GuildGetRankingRequestParams prm = new GuildGetRankingRequestParams();
        // Always requests the ranking for the user's own guild; only the page varies.
        prm.guildId = Guild.id; 
        prm.page = page;
        ope.SetParams(prm);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }


    /**
     * ギルド破棄リクエスト
     */
    public void RequestGuildDissolve(Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // Setting guild.id to 0 makes HasJoined false at once, before any refresh.
            SaveManager.Instance.SaveLastGuildRole(Defs.GuildRole.None);

            guild.id = 0;
            cacheRequestGuildUser.Clear();

            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            // On this error the cached membership is dropped so the next read reflects the server.
            if(errorCode == WWW_ERROR_CODE.GuildMasterDissolveFailed) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        GuildDissolveRequestParams prm = new GuildDissolveRequestParams();
        prm.gid = guild.id;
        
        WWWGuildDissolveOperation ope = WWWManager.GetOperation<WWWGuildDissolveOperation>(this, this);
        ope.SetParams(prm);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド探索リクエスト
     */
    public void RequestGuildSearch(int type, string prm, Action<GuildSearchResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        // Search results are passed straight through; nothing is stored or cached.
        this.whenSuccess = (WWWOperation op) => {
            if (_whenSuccess != null) {
                GuildSearchResultModel vals = op.GetVals<GuildSearchResultModel>();
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        GuildSearchRequestParams paramd = new GuildSearchRequestParams();
        paramd.type = type;
        paramd.prm = prm;

        WWWGuildSearchOperation ope = WWWManager.GetOperation<WWWGuildSearchOperation>(this, this);
        ope.SetParams(paramd);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド加入リクエスト
     */
    public void RequestGuildRequest(long guildId, Action<GuildRequestResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {

            SaveManager.Instance.SaveLastGuildRole(Defs.GuildRole.Member);
            cacheRequestGuildUser.Clear();
  
            // After the request, guild.id points at the requested guild and guildSt is replaced by
            // the joining bit, so JoinRequesting is true and HasJoined false until the server
            // answers.
            guild.id = guildId;
            user.guildSt = GameUtility.GuildStatusJoining;

            if (_whenSuccess != null) {
                GuildRequestResultModel vals = op.GetVals<GuildRequestResultModel>();
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        GuildRequestRequestParams prm = new GuildRequestRequestParams();
        prm.gid = guildId;

        WWWGuildRequestOperation ope = WWWManager.GetOperation<WWWGuildRequestOperation>(this, this);
        ope.SetParams(prm);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }


    /**
     * ギルド加入リクエスト取消
     */
    public void RequestGuildCancelRequest(int userId,  Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // The saved role goes back to None, and the user, requests and invitation caches are
            // all cleared so every list reloads.
            SaveManager.Instance.SaveLastGuildRole(Defs.GuildRole.None);
            cacheRequestGuildUser.Clear();

            cacheRequestGuildGetRequests.Clear();
            cacheRequestGuildGetInvitations.Clear();

            if (_whenSuccess != null) {

                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if(errorCode == WWW_ERROR_CODE.GuildAlreadyJoined) {
                cacheRequestGuildUser.Clear();
            } else if (errorCode == WWW_ERROR_CODE.GuildJoinCancelFailed) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        GuildCancelRequestRequestParams prm = new GuildCancelRequestRequestParams();
        // The userId argument is sent as the request's ruid field.
        prm.ruid = userId;

        WWWGuildCancelRequestOperation ope = WWWManager.GetOperation<WWWGuildCancelRequestOperation>(this, this);
        ope.SetParams(prm);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド加入リクエスト受諾
     */
    public void RequestGuildAccept(GuildRequestMemberModel model, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {

            //Guildに入れた人数を増やす
            guild.mCnt++;
            cacheRequestGuildUser.Clear();
            this.cacheRequestGuildGetRequests.Clear();

            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            // A failed accept refreshes the request list; a full guild refreshes the membership
            // data instead.
            if(errorCode == WWW_ERROR_CODE.GuildAcceptFailed) {
                this.cacheRequestGuildGetRequests.Clear();
            } else if (errorCode == WWW_ERROR_CODE.GuildMemberFull) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        GuildAcceptRequestParams prm = new GuildAcceptRequestParams();
        prm.gid = GuildId;
        prm.ruid = model.uid;
        prm.mailId = model.mailId;

        WWWGuildAcceptOperation ope = WWWManager.GetOperation<WWWGuildAcceptOperation>(this, this);
        ope.SetParams(prm);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド加入リクエスト一覧取得
     * timeout引数：0以下の場合はタイムアウトを設定しない
     */
    WWWCacheRecord<GuildGetRequestsResultModel> cacheRequestGuildGetRequests = new WWWCacheRecord<GuildGetRequestsResultModel>();

    /// <summary>
    /// Keeps the last response in requests and updates the notification badge from it; on a cache
    /// hit the caller receives the cached list and the badge is not recalculated.
    /// </summary>
    public void RequestGuildGetRequests(Action<GuildGetRequestsResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenStartOperation, bool retry, float timeout=0) {
        
        if (cacheRequestGuildGetRequests.IsValid)
        {
            if (_whenSuccess != null) {
                GuildGetRequestsResultModel vals = cacheRequestGuildGetRequests.cache;
                _whenSuccess(vals);
            }

            return;
        }

        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            this.requests = op.GetVals<GuildGetRequestsResultModel>();
            cacheRequestGuildGetRequests.Set(this.requests, WWWManager.Instance.Now.AddMinutes(1));

            // Badge rule: an empty list clears it; a different first uid is treated as a new
            // request, setting the count and remembering that uid; with the same first uid the
            // count only follows changes in length while it is non-zero.
            int cn = requests.users.Length;
            if (cn == 0) {
                NotificationCount = 0;
            } else if (requests.users[0].uid != lastNotificationId) {
                NotificationCount = cn;
                LastNotificationId = requests.users[0].uid;
            } else if(NotificationCount != 0 && NotificationCount != cn) {
                NotificationCount = cn;
            }
            if (_whenSuccess != null) {
                _whenSuccess(this.requests);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            if (whenStartOperation != null) {
                whenStartOperation();
            }
            mgr.Retry(this);
            return;
        }

        GuildGetRequestsRequestParams prm = new GuildGetRequestsRequestParams();
        prm.gid = GuildId;

        WWWGuildGetRequestsOperation ope = WWWManager.GetOperation<WWWGuildGetRequestsOperation>(this, this);
        ope.SetParams(prm);
        // A timeout of zero or less leaves the operation's own timeout unchanged.
        if(0 < timeout) {
            ope.Timeout = timeout;
        }
        mgr.SetOperation(ope);

        // Called after the operation is registered and just before it starts, so a loading dialog
        // only appears when a request is actually sent.
        if (whenStartOperation != null) {
            whenStartOperation();
        }

        mgr.StartOperations(this);
    }



    /**
     * ギルド脱退リクエスト
     */
    public void RequestGuildLeave(Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        // Only the saved role and cache change; guild.id keeps its value, so HasJoined stays true
        // until the next RequestGuildUser.
        this.whenSuccess = (WWWOperation op) => {
            SaveManager.Instance.SaveLastGuildRole(Defs.GuildRole.None);
            cacheRequestGuildUser.Clear();

            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if(errorCode == WWW_ERROR_CODE.GuildHasGone) {
                cacheRequestGuildUser.Clear();
            } else if(errorCode == WWW_ERROR_CODE.GuildUserLeaveFailed) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildLeaveOperation ope = WWWManager.GetOperation<WWWGuildLeaveOperation>(this, this);
        ope.SetParams(GuildId);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド育成リクエスト
     */
    public void RequestGuildNurture(GuildNurtureRequestParams param, Action<GuildNurtureResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            cacheRequestGuildUser.Clear();
            GuildNurtureResultModel vals = op.GetVals<GuildNurtureResultModel>();
            // The numeric type sent in the request picks which growth track the returned exp,
            // level, buff and limit-break values are written to.
            GameUtility.NurtureType type = (GameUtility.NurtureType)param.type;
            guild.SetExp(type, vals.exp);
            guild.SetLv(type, vals.lv);
            guild.SetExpOfLv(type, vals.nowExp);
            guild.SetExpOfNextLv(type, vals.nextExp);
            // The guild's overall level is taken from nLv, separate from the per-type level above.
            guild.lv = vals.nLv;
            guild.SetBuff(type, vals.buff);
            guild.SetLimitBreak(type, vals.lbFlg);
            // The user's available point count comes from the same response, so it stays in step
            // with the spend.
            this.User.avblBPoint = vals.avblBPoint;

            if (_whenSuccess != null) {
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (errorCode == WWW_ERROR_CODE.GuildHasGone) {
                cacheRequestGuildUser.Clear();
            } else if (errorCode == WWW_ERROR_CODE.GuildOutsideTerm) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        
        WWWGuildNurtureOperation ope = WWWManager.GetOperation<WWWGuildNurtureOperation>(this, this);
        ope.SetParams(param);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルドメンバー除名リクエスト
     */
    public void RequestGuildDismissMember(int userId, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // The member is removed from the local list and count right away so the member screen
            // updates without fetching again.
            Guild.mCnt--;
            Members.Remove(userId);
            cacheRequestGuildUser.Clear();
           
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            // This error gets the same local removal as a success, and the error is still passed
            // to the caller.
            if(errorCode == WWW_ERROR_CODE.GuildMasterKickFailed) {
                Guild.mCnt--;
                Members.Remove(userId);
                cacheRequestGuildUser.Clear();
            } else if (errorCode == WWW_ERROR_CODE.GuildDismissFailed) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }


        WWWGuildDismissMemberOperation ope = WWWManager.GetOperation<WWWGuildDismissMemberOperation>(this, this);
        ope.SetParams(Guild.id, userId);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルドマスター交代リクエスト
     */
    public void RequestGuildChangeMaster(int userId, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // The caller gives up the master role, so the saved role becomes Member.
            SaveManager.Instance.SaveLastGuildRole(Defs.GuildRole.Member);
            cacheRequestGuildUser.Clear();
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            // On this error the target member is removed from the local list and count, as a
            // dismissal would do.
            if(errorCode == WWW_ERROR_CODE.GuildChangeMasterFailed) {
                Guild.mCnt--;
                Members.Remove(userId);
                cacheRequestGuildUser.Clear();
            } else if (errorCode == WWW_ERROR_CODE.GuildChangeMasterDismissStFailed) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }


        WWWGuildChangeMasterOperation ope = WWWManager.GetOperation<WWWGuildChangeMasterOperation>(this, this);
        ope.SetParams(Guild.id, userId);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド名変更リクエスト
     */
    public void RequestGuildChangeName(string guildName, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        // A null or empty name is rejected locally with EmptyNameErr; no request is sent and the
        // stored handlers are not replaced.
        if (string.IsNullOrEmpty(guildName)) {
            if (_whenFailed != null) {
                _whenFailed(WWW_ERROR_CODE.EmptyNameErr);
            }

            return;
        }

        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // The local guild name is not updated; clearing the cache makes the next
            // RequestGuildUser return it.
            cacheRequestGuildUser.Clear();
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {

                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }


        WWWGuildChangeNameOperation ope = WWWManager.GetOperation<WWWGuildChangeNameOperation>(this, this);
        ope.SetParams(Guild.id, guildName);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルドメンバー探索リクエスト
     */
    public void RequestGuildSearchMember(int type, int prm, Action<GuildSearchMemberResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            if (_whenSuccess != null) {
                GuildSearchMemberResultModel vals = op.GetVals<GuildSearchMemberResultModel>();
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            // The search can report that the guild is full, so the cached membership is dropped.
            if(errorCode == WWW_ERROR_CODE.GuildMemberFull) {
                this.cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }
        
        WWWGuildSearchMemberOperation ope = WWWManager.GetOperation<WWWGuildSearchMemberOperation>(this, this);

        GuildSearchMemberRequestParams paramd = new GuildSearchMemberRequestParams();
        // Always searches within the user's own guild; type and prm are passed through unchanged.
        paramd.gid = Guild.id;
        paramd.type = type;
        paramd.prm = prm;
        ope.SetParams(paramd);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }
    
    /**
     * ギルドメンバー勧誘リクエスト
     */
    public void RequestGuildInviteMember(long userId, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {

                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildInviteMemberOperation ope = WWWManager.GetOperation<WWWGuildInviteMemberOperation>(this, this);
        // The invited user's id is sent together with the user's own guild id.
        ope.SetParams(Guild.id, userId);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド勧誘中リスト取得リクエスト
     */
    public void RequestGuildGetRecruits(Action<GuildGetRecruitsResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        // Results are passed straight through; nothing is cached.
        this.whenSuccess = (WWWOperation op) => {
            if (_whenSuccess != null) {
                GuildGetRecruitsResultModel vals = op.GetVals<GuildGetRecruitsResultModel>();
                _whenSuccess(vals);
            }
            
            
        }; 

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {

                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildGetRecruitsOperation ope = WWWManager.GetOperation<WWWGuildGetRecruitsOperation>(this, this);
        ope.SetParams(Guild.id);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド招待リスト取得リクエスト
     */
    WWWCacheRecord<GuildGetInvitationsResultModel> cacheRequestGuildGetInvitations = new WWWCacheRecord<GuildGetInvitationsResultModel>();

    public void RequestGuildGetInvitations(Action<GuildGetInvitationsResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenStartOperation, bool ignoreCache, bool retry, float timeout=0) {
        // ignoreCache forces a network request even while the one-minute cache is valid.
        if (!ignoreCache && cacheRequestGuildGetInvitations.IsValid)
        {
            if (_whenSuccess != null) {
                GuildGetInvitationsResultModel vals = cacheRequestGuildGetInvitations.cache;
                _whenSuccess(vals);
            }

            return;
        }
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            GuildGetInvitationsResultModel vals = op.GetVals<GuildGetInvitationsResultModel>();
            cacheRequestGuildGetInvitations.Set(vals, WWWManager.Instance.Now.AddMinutes(1));

            int cn = 0;
            // Only guilds that are not full count toward the badge: a list of [full A, B, C] gives
            // 2.
            for (int i = 0, icnt = vals.guilds.Length; i < icnt; i++) {
                if (vals.guilds[i].IsMemberFull) {
                    continue;
                }
                ++cn;
            }
            if (cn == 0) {
                NotificationCount = 0;
            } else if (vals.guilds[0].gid != lastNotificationId) {
                NotificationCount = cn;
                LastNotificationId = vals.guilds[0].gid;
            } else if (NotificationCount != 0 && NotificationCount != cn) {
                NotificationCount = cn;
            }
            if (_whenSuccess != null) {
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if(errorCode == WWW_ERROR_CODE.GuildAlreadyJoined) {
                cacheRequestGuildUser.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };
        
        if (retry) {
            if (whenStartOperation != null) {
                whenStartOperation();
            }
            mgr.Retry(this);
            return;
        }

        WWWGuildGetInvitationsOperation ope = WWWManager.GetOperation<WWWGuildGetInvitationsOperation>(this, this);
        // Unlike RequestGuildGetRequests this operation receives no parameters, only the optional
        // timeout.
        if(0 < timeout) {
            ope.Timeout = timeout;
        }
        mgr.SetOperation(ope);

        if (whenStartOperation != null) {
            whenStartOperation();
        }

        mgr.StartOperations(this);
    }

    /**
     * ギルド勧誘取消リクエスト
     */
    public void RequestGuildCancelInvite(long guildId, int userId, long mailId, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildCancelInviteOperation ope = WWWManager.GetOperation<WWWGuildCancelInviteOperation>(this, this);
        GuildCancelInviteRequestParams prm = new GuildCancelInviteRequestParams();
        // All three values are sent unchanged.
        prm.gid = guildId;
        prm.ruid = userId;
        prm.mailId = mailId;
        ope.SetParams(prm);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド招待受諾リクエスト（ギルド勧誘承認）
     */
    public void RequestGuildAcceptInvitation(long guildId, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            SaveManager.Instance.SaveLastGuildRole(Defs.GuildRole.Member);
            cacheRequestGuildUser.Clear();
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            // If the invited guild has gone and it was the remembered notification, the remembered
            // id is reset so the next invitation list counts as new.
            if(errorCode == WWW_ERROR_CODE.GuildNotFound) {
                if(lastNotificationId == guildId) {
                    LastNotificationId = 0;
                }
            } else if(errorCode == WWW_ERROR_CODE.GuildAlreadyJoined) {
                cacheRequestGuildUser.Clear();
            } else if (errorCode == WWW_ERROR_CODE.GuildMemberFull) {
                // A full guild makes both the membership and the invitation list stale, so both
                // caches are cleared.
                cacheRequestGuildUser.Clear();
                cacheRequestGuildGetInvitations.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildAcceptInvitationOperation ope = WWWManager.GetOperation<WWWGuildAcceptInvitationOperation>(this, this);
        ope.SetParams(guildId);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド自動承認設定リクエスト
     */
    public void RequestGuildAutoRequest(bool isAuto, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // The guild's auto field is stored as 1 or 0 to match what is sent.
            Guild.auto = (isAuto ? 1 : 0);
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if(errorCode == WWW_ERROR_CODE.GuildAutoRequestFailed) {
                cacheRequestGuildGetRequests.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }


        WWWGuildAutoRequestOperation ope = WWWManager.GetOperation<WWWGuildAutoRequestOperation>(this, this);
        ope.SetParams(isAuto);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルドポリシー変更リクエスト（説明文変更）
     */
    public void RequestGuildChangePolicyRequest(int[] policy, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // The new policy array is stored on the guild as soon as the server accepts it.
            Guild.policy = policy;
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildChangePolicyOperation ope = WWWManager.GetOperation<WWWGuildChangePolicyOperation>(this, this);
        ope.SetParams(Guild.id, policy);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * ギルド除名設定変更リクエスト
     */
    public void RequestGuildChangeDismissStRequest(int dismissSt, int[] policy, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // Both the stance and the policy are stored locally on success, since the request
            // sends them together.
            guild.dismissSt = dismissSt;
            guild.policy = policy;
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            // Both listed errors only clear the join-request cache; the other guild fields stay as
            // they were.
            if(errorCode == WWW_ERROR_CODE.GuildChangeDismissStFailed) {
                cacheRequestGuildGetRequests.Clear();
            } else if (errorCode == WWW_ERROR_CODE.GuildDismissStAlreadySet) {
                cacheRequestGuildGetRequests.Clear();
            }
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGuildChangeDismissStOperation ope = WWWManager.GetOperation<WWWGuildChangeDismissStOperation>(this, this);
        ope.SetParams(Guild.id, dismissSt, policy);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
    * ギルド対抗戦のメンバーリスト取得リクエスト
    */
    public void RequestGuildGetGvmFriend(Action<GvmGetMembersResultModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            GvmGetMembersResultModel vals = op.GetVals<GvmGetMembersResultModel>();
            // The member list is passed straight through and not stored.
            if (_whenSuccess != null) {
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGvmGetMembersOperation ope = WWWManager.GetOperation<WWWGvmGetMembersOperation>(this, this);
        ope.SetParams(Guild.id);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);


    }

    /**
     * ギルド対抗戦バトル取得リクエスト
     */
    public void RequestGvmGetBattle(Action<GvmGetBattleResultModel> _whenSuccess,
        Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

        WWWManager mgr = WWWManager.Instance;

        // Runs after the whole batch: with no monster the result is returned at once; otherwise
        // the monster's unit data is loaded first so the caller gets a result that can be
        // displayed.
        this.whenCompleted = () => {
            if (gvmBattleResult.gMonster == null)
            {
                if (_whenSuccess != null)
                {
                    _whenSuccess(gvmBattleResult);
                }
                return;
            }

            list_ReqGvmGetBtl.Clear();
            list_ReqGvmGetBtl.Add(gvmBattleResult.gMonster.id);

            RequestLargeUnitData(list_ReqGvmGetBtl,
            () => {
                if (_whenSuccess != null) {
                    _whenSuccess(gvmBattleResult);
                }
            },
            (WWW_ERROR_CODE errorCode) => {
                if (_whenFailed != null) {
                    _whenFailed(errorCode);
                }
            });
        };

        System.Action<WWWOperation> onBattleSuccess = null;
        // The batch can also succeed for operations other than the battle fetch; WWWSuccess clears
        // whenSuccess before each call, so this handler registers itself again for those and the
        // battle result is still caught.
        onBattleSuccess = (WWWOperation op) =>
        {
            if (op.GetType() == typeof(WWWGvmGetBattleOperation)) {
                GvmGetBattleResultModel vals = op.GetVals<GvmGetBattleResultModel>();

                gvmBattleResult = vals;
            } else {
                this.whenSuccess = onBattleSuccess;
            }
        };
        this.whenSuccess = onBattleSuccess;

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {

            mgr.Retry(this);
            return;
        }

        WWWGvmGetBattleOperation ope = WWWManager.GetOperation<WWWGvmGetBattleOperation>(this, this);
        ope.SetParams(Guild.id);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /// <summary>
    /// Reused for each battle request and cleared before use to avoid allocating a list every time.
    /// </summary>
    List<int> list_ReqGvmGetBtl = new List<int>(8);

    /**
     * 大容量のテーブルを動的に取得するリクエスト
     */
    void RequestLargeUnitData(List<int> mids, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed) {
        //渡すリストがnullなら打ち切る
        if (mids == null)
        {
            // Called from whenCompleted after Complete has cleared the handlers, so the handlers
            // set below belong to this second batch.
            if (_whenSuccess != null)
            {
                _whenSuccess();
            }
            return;
        }

        //未取得のユニットがあるか調べる
        bool request = false;
        // One unit missing from MasterManager is enough to fetch; an empty list finds none and
        // succeeds at once.
        for (int i = 0; i < mids.Count; i++)
        {
            int uid = mids[i];
            if (MasterManager.Instance.GetUnit(uid) == null)
            {
                request = true;
                break;
            }
        }

        //必要がなかったら
        if (!request)
        {
            if (_whenSuccess != null)
            {
                _whenSuccess();
            }
            return;
        }

        this.whenCompleted = () => {
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        // MasterManager is given this object as its delegate and may queue operations with the
        // manager.
        MasterManager.Instance.UpdateLargeUnitData(mids, this);

        // If no operation was queued, success is reported at once; otherwise the queued fetch
        // starts and whenCompleted reports success from Complete.
        if (WWWManager.Instance.Count < 1) {
            if (_whenSuccess != null) {
                _whenSuccess();
            }
        } else {
            WWWManager.Instance.StartOperations(this);
        }
    }

    /**
     * AP回復リクエスト
     */
    public void RequestRecoverAp(bool useDrug, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            // Sets AP to full locally first, then charges the drug, or stones plus a reset of the
            // purchase-recovery state.
            RecoverAp();

            if(useDrug) {
                UserManager.Instance.ConsumeApDrug();
            } else {
                UserManager.Instance.ConsumeStone(GameUtility.COST_RECOVER_AP_STONE);
				RecoverApPur();
            }

            if (_whenSuccess != null)
            {
                _whenSuccess();
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed (errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWRecoverApOperation ope = WWWManager.GetOperation<WWWRecoverApOperation>(this, this);
        // The choice is sent as 1 for a drug and 0 for stones.
        ope.SetParams(useDrug ? 1 : 0);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /**
     * GVM限定コンテンツリクエスト
     */
    public void RequestGvmGetCont(GameUtility.GvmContType contType, Action<GvmContModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {

        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) => {
            GvmContModel vals = op.GetVals<GvmContModel>();
            if (_whenSuccess != null) {
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            mgr.Retry(this);
            return;
        }

        WWWGvmGetContOperation ope = WWWManager.GetOperation<WWWGvmGetContOperation>(this, this);
        // The content type is sent as its integer value together with the user's guild id.
        ope.SetParams(GuildId, (int)contType);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }

    /// <summary>
    /// Reused across log requests and cleared before each use.
    /// </summary>
    List<int> midlist_RequestGvmGetLog = new List<int>(128);
    /**
     * GVMログリクエスト
     */
    public void RequestGvmGetLog(int page, Action<GvmLogModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, Action whenStartOperation, bool retry) {


        WWWManager mgr = WWWManager.Instance;
        // After the batch, any unit ids referenced by the log are loaded before the caller gets
        // the log; a log with no entries is returned at once.
        this.whenCompleted = () => {
            if (logModel.logs == null)
            {
                if (_whenSuccess != null)
                {
                    _whenSuccess(logModel);
                }
                return;
            }

            midlist_RequestGvmGetLog.Clear();

            foreach (GvmLogDetailModel item in logModel.logs)
            {

                // Only Defeated, FirstAttacked and Overkill entries are used, and only when prm2
                // is positive; duplicates are kept and checked one by one in RequestLargeUnitData.
                if (item.type == GameUtility.GvmLogDetailType.Defeated || item.type == GameUtility.GvmLogDetailType.FirstAttacked || item.type == GameUtility.GvmLogDetailType.Overkill)
                {
                    if (0 < item.prm2)
                    {
                        midlist_RequestGvmGetLog.Add((int)item.prm2);
                    }
                }
            }

            RequestLargeUnitData(midlist_RequestGvmGetLog,
            () => {
                if (_whenSuccess != null) {
                    _whenSuccess(this.logModel);
                }
            },
            (WWW_ERROR_CODE errorCode) => {
                if (_whenFailed != null) {
                    _whenFailed(errorCode);
                }
            });

        };

        System.Action<WWWOperation> onLogSuccess = null;
        // Same self-registering pattern as the battle handler, so operations in the batch other
        // than the log fetch do not use it up.
        onLogSuccess = (WWWOperation op) => {
            if (op.GetType() == typeof(WWWGvmGetLogOperation)) {
                this.logModel = op.GetVals<GvmLogModel>();
            } else {
                this.whenSuccess = onLogSuccess;
            }
        };
        this.whenSuccess = onLogSuccess;

        this.whenFailed = (WWW_ERROR_CODE errorCode) => {
            if (_whenFailed != null) {
                _whenFailed(errorCode);
            }
        };

        if (retry) {
            if (whenStartOperation != null) {
                whenStartOperation();
            }
            mgr.Retry(this);
            return;
        }

        WWWGvmGetLogOperation ope = WWWManager.GetOperation<WWWGvmGetLogOperation>(this, this);
        ope.SetParams(GuildId, page);
        mgr.SetOperation(ope);

        if (whenStartOperation != null) {
            whenStartOperation();
        }

        mgr.StartOperations(this);
    }

    #region ギルドマッチ報酬受け取りリクエスト
    /**
     * GVM報酬リクエスト
     */
    public void RequestGvmGetReward(Action<GvmRewardListModel> _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry)
    {

        WWWManager mgr = WWWManager.Instance;

        this.whenSuccess = (WWWOperation op) =>
        {
            GvmRewardListModel vals = op.GetVals<GvmRewardListModel>();
            if (_whenSuccess != null)
            {
                _whenSuccess(vals);
            }
        };

        this.whenFailed = (WWW_ERROR_CODE errorCode) =>
        {
            if (_whenFailed != null)
            {
                _whenFailed(errorCode);
            }
        };

        if (retry)
        {
            mgr.Retry(this);
            return;
        }

        WWWGvmGetRewardOperation ope = WWWManager.GetOperation<WWWGvmGetRewardOperation>(this, this);
        ope.SetParams(GuildId);
        mgr.SetOperation(ope);

        mgr.StartOperations(this);
    }
    #endregion
    /**
     * 通知の有無を調べる
     */
    public void CheckNotification(Action whenEnd, bool needLoadingDialog) {

        // A named delegate invoked once at the end; the whole check runs synchronously up to the
        // network call.
        System.Action StartRun = null;

        StartRun = () =>
        {

            // While the manager is busy the check is skipped and whenEnd still runs, so callers
            // always get control back.
            if (WWWManager.Instance.IsLoading)
            {
                if (whenEnd != null)
                {
                    whenEnd();
                }
                return;
            }
            //マスターであればギルド参加者からの加入リクエストを監視
            if (IsMaster)
            {
                this.RequestGuildGetRequests(
                   (GuildGetRequestsResultModel res) =>
                   {
                       if (whenEnd != null)
                       {
                           whenEnd();
                       }
                   },
                    (WWW_ERROR_CODE errorCode) =>
                    {
                        // Errors are handled here: the manager queue is cleared and whenEnd runs,
                        // so the caller sees no failure.
                        WWWManager.Instance.Clear();
                        if (whenEnd != null)
                        {
                            whenEnd();
                        }
                    },
                    () =>
                    {
                        // The dialog is shown only when a request is really sent; a cache hit
                        // calls success without this callback.
                        if (needLoadingDialog)
                        {
                            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
                        }
                    },
                    false,
                    GameUtility.CHECK_UPDATE_TIMEOUT
            );

            }
            else if (!IsMaster && !HasJoined)
            {
                //マスターでない、かつ、参加していなければギルドマスターの招待リクエストを監視
                this.RequestGuildGetInvitations(
                    res =>
                    {
                        if (whenEnd != null)
                        {
                            whenEnd();
                        }
                    },
                    errorCode =>
                    {
                        WWWManager.Instance.Clear();
                        if (whenEnd != null)
                        {
                            whenEnd();
                        }
                    },
                    () =>
                    {
                        if (needLoadingDialog)
                        {
                            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
                        }
                    },
                    false,
                    false,
                    GameUtility.CHECK_UPDATE_TIMEOUT
                );
            }
            else
            {
                if (whenEnd != null)
                {
                    whenEnd();
                }
            }

        };
        StartRun();
    }

    #region コールバック処理
    /// <summary>
    /// Each callback is copied to a local and all three fields are cleared before it runs, so a
    /// callback can start a new request without its handlers being wiped afterwards.
    /// </summary>
    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {
        if (rCode == WWW_RESULT.SUCCESS) {
            if (whenCompleted != null) {
                System.Action call = this.whenCompleted;
                this.ClearCallback();
                call();
            } else {
                // Requests that set only whenSuccess have already done their work in WWWSuccess,
                // so success here just clears the handlers.
                this.ClearCallback();
            }
        } else {
            if (whenFailed != null) {
                System.Action<WWW_ERROR_CODE> call = this.whenFailed;
                this.ClearCallback();
                call(errorCode);
            } else {
                this.ClearCallback();
            }
        }
    }

    /// <summary>
    /// Runs per successful operation, before Complete. whenSuccess is cleared before it is called,
    /// so it fires once per request unless it sets itself again, as the battle and log handlers do
    /// for other operations in the batch. whenEnd hands control back to the manager and must run
    /// whether or not a callback was set.
    /// </summary>
    public void WWWSuccess(WWWOperation op, System.Action whenEnd) {
        if (this.whenSuccess != null) {
            System.Action<WWWOperation> call = this.whenSuccess;
            this.whenSuccess = null;
            call(op);
        }

        if (whenEnd != null) {
            whenEnd();
        }
    }

    /// <summary>
    /// Failures reach the caller through Complete's whenFailed rather than here.
    /// </summary>
    public void WWWFailed(WWWOperation op) {

    }

    public void WWWCancel(WWWOperation op) {

    }

    /// <summary>
    /// Clears all three together, so nothing from a finished request fires for the next one.
    /// </summary>
    void ClearCallback() {
        this.whenSuccess = null;
        this.whenFailed = null;
        this.whenCompleted = null;
    }
    #endregion

    /// <summary>
    /// 通知の数を取得。マスター以外のギルドメンバーの場合は0を返す
    /// </summary>
    /// <returns></returns>
    public int GetNotificationCount() {
        // Masters and users who have not joined share the same counter, for requests and
        // invitations respectively; joined non-masters always get 0.
        if (this.IsMaster) {
            return this.notificationCount;
        } else if (!HasJoined) {
            return notificationCount;
        } else {
            return 0;
        }
        
    }

    /// <summary>
    /// 通知数をクリアする
    /// </summary>
    public void HideNotification() {
        // Only clears the count; lastNotificationId is kept, so the badge comes back only when a
        // different entry reaches the top of the list.
        NotificationCount = 0;
   }
}
