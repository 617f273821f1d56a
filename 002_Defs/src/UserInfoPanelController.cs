/*
 * Fills a user info panel from one of several user models or from raw values. The public Setup
 * overloads store the model and route into the full Setup. That method lays out the unit icon,
 * attribute, name, rank, crown, title, emblems, the points or achievements area, login time,
 * background width, captions, master mark and laps mark. SetupCoopRoom takes a shorter path
 * through SetupCommon, then turns the two point fields into a member count and a live countdown.
 * Update refreshes the point texts every frame while the model is a BattleUserModel, and refreshes
 * the countdown once a room time limit is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユーザー情報パネルのコントローラー.
/// </summary>
public class UserInfoPanelController : MonoBehaviour
{
	/// <summary>
	/// Caption labels for the panel. Setup writes the rank, title, emblem and last-login captions
	/// only when they are assigned. It always writes the two point captions, choosing battle reward
	/// captions or earned/today captions.
	/// </summary>
	[System.Serializable]
	private class TextLabel
	{
		/// <summary>
		/// ランクラベル.
		/// </summary>
		[SerializeField]
		private UIShadowTextController rankTitle;

		/// <summary>
		/// 称号ラベル.
		/// </summary>
		[SerializeField]
		private UIShadowTextController cognomenTitle;

		/// <summary>
		/// エンブレムラベル.
		/// </summary>
		[SerializeField]
		private UIShadowTextController emblemTitle;

		/// <summary>
		/// 棘ラベル.
		/// </summary>
		[SerializeField]
		public UIShadowTextController totalBpTitle;

		/// <summary>
		/// 蜜ラベル.
		/// </summary>
		[SerializeField]
		public UIShadowTextController todayBpTitle;

		/// <summary>
		/// 最終ログインラベル.
		/// </summary>
		[SerializeField]
		public tk2dTextMesh lastLoginTitle;

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Setup(bool isBattleMatching= false)
		{
			if (rankTitle != null)
			{
				UnityUtility.SetText(rankTitle,StringUtility.RANK);
			}
			if (cognomenTitle != null)
			{
				UnityUtility.SetText(cognomenTitle,StringUtility.UserInfo.Cognomen.NAME);
			}
			if (emblemTitle != null)
			{
				UnityUtility.SetText(emblemTitle,StringUtility.UserInfo.Emblem.NAME);
			}
			if (isBattleMatching)
			{
				UnityUtility.SetText(totalBpTitle, "^00" + StringUtility.Menu.Parts.BattleMatchingListItem.REWARD_BP_TITLE);	
				UnityUtility.SetText(todayBpTitle, "^01" + StringUtility.Menu.Parts.BattleMatchingListItem.REWARD_GP_TITLE);
			}
			else
			{
				UnityUtility.SetText(totalBpTitle, "^00" + StringUtility.EARNED_BP_TITLE);
				UnityUtility.SetText(todayBpTitle,"^00" + StringUtility.TODAY_BP_TITLE);
			}
			if (lastLoginTitle != null)
			{
				UnityUtility.SetText(lastLoginTitle,StringUtility.LAST_LOGIN_TITLE);
			}
		}
	}

	/// <summary>
	/// ユニットセル.
	/// </summary>
	[SerializeField]
	private UnitCellController unitCell;

	/// <summary>
	/// 背景.
	/// </summary>
	[SerializeField]
	private tk2dSlicedSprite bg;

	/// <summary>
	/// 属性アイコン.
	/// </summary>
	[SerializeField]
	private tk2dSprite attr;

	/// <summary>
	/// 名前.
	/// </summary>
	[SerializeField]
	private UIShadowTextController userName;

	/// <summary>
	/// ランク.
	/// </summary>
	[SerializeField]
	private UIShadowTextController rank;

	/// <summary>
	/// 王冠オブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject crownObj;

	/// <summary>
	/// 称号.
	/// </summary>
	[SerializeField]
	private UIShadowTextController cognomen;

	/// <summary>
	/// 称号アイコン.
	/// </summary>
	[SerializeField]
	private tk2dSprite[] emblems;

	/// <summary>
	/// 所有獲得Bp.
	/// </summary>
	[SerializeField]
	private UIShadowTextController totalBp;

	/// <summary>
	/// 今日獲得Bp.
	/// </summary>
	[SerializeField]
	private UIShadowTextController todayBp;

	/// <summary>
	/// 最終ログイン.
	/// </summary>
	[SerializeField]
	private tk2dTextMesh lastLogin;

	/// <summary>
	/// 実績.
	/// </summary>
	[SerializeField]
	private GameObject achivements;

	/// <summary>
	/// ポイント.
	/// </summary>
	[SerializeField]
	private GameObject points;

	/// <summary>
	/// マスターマーク.
	/// </summary>
	[SerializeField]
	private GameObject masterMark;

	/// 周回ラベルワールド座標
	[SerializeField]
	private GameObject lapsMarkObj;

	/// 周回ラベル
	private tk2dSprite lapsMark;

	/// <summary>
	/// マスクオブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject mask;

	/// <summary>
	/// ログイン情報.
	/// </summary>
	[SerializeField]
	private GameObject[] logins;

	/// <summary>
	/// 当たり判定.
	/// </summary>
	[SerializeField]
	private BoxCollider boxCollider;

	/// <summary>
	/// 左配置情報.
	/// </summary>
	[SerializeField]
	private GameObject left;

	/// <summary>
	/// 右配置情報.
	/// </summary>
	[SerializeField]
	private GameObject right;
	[SerializeField]
	private TextLabel textLabel;
	
	/// <summary>
	/// Set only by SetupCoopRoom. Once hasTimeLimit is true, Update rewrites the countdown every
	/// frame, and no code shown here sets it back to false.
	/// </summary>
	private DateTime	timeLimit;
	private bool		hasTimeLimit;

	/// <summary>
	/// 情報モデル.
	/// </summary>
	private UserInfoModel model;
	/// <summary>
	/// True while the panel is set up from a BattleUserModel; it switches on battle captions and
	/// per-frame point updates.
	/// </summary>
	private bool battleUser
	{
		get { return BattleModel != null; }
	}

	/// <summary>
	/// Reads false and ignores writes when no master mark object is assigned.
	/// </summary>
	private bool MasterMark
	{
		get
		{
			if (masterMark == null)
			{
				return false;
			}
			return masterMark.activeSelf;
		}
		set
		{
			if (masterMark == null)
			{
				return;
			}
			masterMark.Active(value);
		}
	}

	/// <summary>
	/// Shows or hides the mask overlay. Reads false when no mask is assigned, and every Setup path
	/// ends by clearing it.
	/// </summary>
	public bool Disabled
	{
		get
		{
			if (mask == null)
			{
				return false;
			}
			return mask.activeSelf;

		}
		set
		{
			if (mask == null)
			{
				return;
			}
			mask.Active(value);
		}
	}

	/// <summary>
	/// Points and achievements share one slot: each of these two methods activates one and
	/// deactivates the other.
	/// </summary>
	public void ShowPoints()
	{
		points.Active();
		achivements.Deactive();
	}

	public void ShowAchievements()
	{
		points.Deactive();
		achivements.Active();
	}

	private void SetLogin(bool enable)
	{
		if (logins == null)
		{
			return;
		}
		for (int i = 0; i < logins.Length; ++i)
		{
			logins[i].Active(enable);
		}
	}

	/// <summary>
	/// These typed views all cast the same model with as, so each returns null unless the stored
	/// model is that type.
	/// </summary>
	public GuildMemberModel Model
	{
		get { return model as GuildMemberModel; }
	}

	public GuildSimpleMemberListModel SimpleModel
	{
		get { return model as GuildSimpleMemberListModel; }
	}

	public GuildRequestMemberModel RequestModel
	{
		get { return model as GuildRequestMemberModel; }
	}

	public BattleUserModel BattleModel
	{
		get { return model as BattleUserModel; }
	}

	public MpRoomStatusMemberInfo CoopMemberModel
	{
		get
		{
			return model as MpRoomStatusMemberInfo;
		}
	}

	/// <summary>
	/// Returns 0 for any panel not set up from a BattleUserModel.
	/// </summary>
	public int Id
	{
		get
		{
			if (BattleModel == null)
			{
				return 0;
			}
			else
			{
				return BattleModel.id;
			}
		}
	}

	/// <summary>
	/// Reads BattleModel without a null check, so it needs a BattleUserModel to be set. During BP
	/// fever the value is multiplied by BP_FEVER_BONUS_MULTIPLE, as the displayed text is in
	/// UpdateBpAndGp.
	/// </summary>
	public int Bp
	{
		get
		{
			if(GameManager.Instance.IsBpFever)
			{
				return BattleModel.bPoint * GameUtility.BP_FEVER_BONUS_MULTIPLE;
			}
			return BattleModel.bPoint;
		}
	}

	public int Gp
	{
		get
		{
			if(GameManager.Instance.IsBpFever)
			{
				return BattleModel.point * GameUtility.BP_FEVER_BONUS_MULTIPLE;
			}
			return BattleModel.point;
		}
	}

	/// <summary>
	/// Added to the name's x position by SetLapsMark whenever the laps count is non-zero.
	/// </summary>
	public float NameOffsetIfLaps { get; set; }

	#region Unity

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Awake()
	{
		// The sprite is cached here for SetLapsMark, which only runs when lapsMarkObj is assigned.
		if (lapsMarkObj != null)
		{
			lapsMark = lapsMarkObj.GetComponent<tk2dSprite>();
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
		// Returns at once for non-battle models, so only battle panels are redrawn each frame.
		UpdateBpAndGp();

		if(hasTimeLimit){

			UpdateTimeLimit();
		}
	}

	#endregion

	/// <summary>
	/// This overload shows the points area with no titles or emblems, and never shows the master
	/// mark. The next overload shows achievements with both point values at zero.
	/// </summary>
	public void Setup(int _id, GameUtility.Attr _attr, string _name, int _rank, int _totalBp, int _todayBp, bool _long)
	{
		Setup(_id, _attr, _name, _rank, null, null, _totalBp, _todayBp, 0, false, _long, true);
	}
	public void Setup(int _id, GameUtility.Attr _attr, string _name, int _rank, int[] cogs, int[] embs, bool _master, bool _long)
	{
		Setup(_id, _attr, _name, _rank, cogs, embs, 0, 0, 0, _master, _long);
	}
	/// <summary>
	/// The literal 0 passed as the last login by callers resolves to this long overload. The
	/// timestamp becomes a label through GetAccessedAtLabel before the string overload does the
	/// layout.
	/// </summary>
	protected void Setup(int _id, GameUtility.Attr _attr, string _name, int _rank, int[] cogs, int[] embs, int _totalBp, int _todayBp, long _lastLogin, bool master, bool _long, bool onBp = false, bool onLogin = false)
	{
		string accessedAt = GameUtility.GetAccessedAtLabel(_lastLogin);
		Setup(_id, _attr, _name, _rank, cogs, embs, _totalBp, _todayBp, accessedAt, master, _long, onBp, onLogin);
	}

	/// <summary>
	/// Callers must assign model before calling, because textLabel.Setup below picks battle
	/// captions from the model's type.
	/// </summary>
	protected void Setup(int _id, GameUtility.Attr _attr, string _name, int _rank, int[] cogs, int[] embs, int _totalBp, int _todayBp, string _lastLogin, bool master, bool _long, bool onBp = false, bool onLogin = false, int laps = 0)
	{
		if (unitCell != null)
		{
			unitCell.SetupMaster(_id);
		}

		SetName(_name);
		if (_attr != GameUtility.Attr.None)
		{
			CoreUnitModel.SetAttr(attr, _attr);
		}
		else
		{
			attr.gameObject.Deactive();
			// The shift is relative to the current position, so each call with Attr.None moves the
			// name another 20 units left.
			userName.gameObject.transform.localPosition += new Vector3(-20, 0);
		}
		UnityUtility.SetText(rank, _rank);
		crownObj.SetActive(GameUtility.IsCrownRank(_rank));
		UnityUtility.SetText(cognomen, MenuUtility.GetCognomen(cogs));
		Dictionary<int, UserEmblemMasterModel> embModels = MasterManager.Instance.UserEmblemDictionary;
		var emblemIcon = CommonFactory.Instance.GetEmblemIcon(1);
		// Empty or null embs hides every emblem slot. Otherwise slot i shows the master entry for
		// embs[i], and an id missing from the master dictionary hides that slot.
		bool isExist = (embs != null) && (embs.Length != 0);
		for (int i = 0; i < emblems.Length; ++i)
		{
			if (isExist == false)
			{
				emblems[i].gameObject.Deactive();
			}
			else
			{
				UserEmblemMasterModel model = UnityUtility.GetValue<int, UserEmblemMasterModel>(embModels, embs[i]);
				if (model == null)
				{
					emblems[i].gameObject.Deactive();
				}
				else
				{
					emblems[i].gameObject.Active();
					emblems[i].SetSprite(emblemIcon, model.SpriteName);
				}
			}
		}
		UnityUtility.SetText(totalBp, _totalBp);
		UnityUtility.SetText(todayBp, _todayBp);
		if (onBp)
		{
			ShowPoints();
		}
		else
		{
			ShowAchievements();
		}
		// Login objects are toggled as a group, and the login text is written only when it will be
		// visible.
		SetLogin(onLogin);
		if (onLogin)
		{
			UnityUtility.SetText(lastLogin, _lastLogin);
		}
		if (bg != null)
		{
			// The long layout is 446 wide and pushes the left and right groups 10 units outward
			// each, matching the 20-unit difference from the 426 short width.
			if (_long)
			{
				bg.dimensions = new Vector2(446, 120);
				left.transform.localPosition = new Vector3(-10, 0, -1);
				right.transform.localPosition = new Vector3(10, 0, -1);
			}
			else
			{
				bg.dimensions = new Vector2(426, 120);
				left.transform.localPosition = new Vector3(0, 0, -1);
				right.transform.localPosition = new Vector3(0, 0, -1);
			}
		}
		textLabel.Setup(battleUser);
		MasterMark = master;
		SetLapsMark(laps);
		Disabled = false;
	}

	public void Setup(GuildMemberModel _model)
	{
		model = _model;
		Setup(_model.lMid, _model.attr, _model.name, _model.lv, _model.vCogs, _model.vEmbs, _model.rgeBPoint, _model.dailyBPoint, _model.accessedAt, _model.IsMaster, false, false, true);
	}

	public void Setup(GuildSimpleMemberListModel _model)
	{
		model = _model;
		Setup(_model.lMid, _model.attr, _model.name, _model.lv, _model.vCogs, _model.vEmbs, _model.rgeBPoint, _model.dailyBPoint, _model.accessedAt, false, false, false, true);
	}

	public void Setup(GuildRequestMemberModel _model)
	{
		model = _model;
		Setup(_model.lMid, _model.attr, _model.name, _model.lv, _model.vCogs, _model.vEmbs, _model.rgeBPoint, _model.dailyBPoint, _model.accessedAt, false, false, false, true);
	}

	public void Setup(GvmUserModel _model)
	{
		model = _model;
		Setup(_model.lMid, _model.attr, _model.name, _model.lv, _model.vCogs, _model.vEmbs, _model.rgeBPoint, _model.dailyBPoint, _model.accessedAt, false, false, true);
	}

	public void Setup(BattleUserModel _model)
	{
		model = _model;
		// Points are passed as zero here, and UpdateBpAndGp writes the real values at once instead
		// of waiting for the next Update.
		Setup(_model.lMid, _model.attr, _model.name, _model.lv, _model.vCogs, _model.vEmbs, 0, 0, 0, false, false, true);
		UpdateBpAndGp();
	}

	/// <summary>
	/// Uses SetupCommon, so titles, emblems and textLabel.Setup are skipped. The point fields are
	/// repurposed: totalBp holds the member count and todayBp the remaining time, with their
	/// captions overwritten to match. The master mark is always shown.
	/// </summary>
	public void SetupCoopRoom(MpRoomMembersInfo _model, int laps, int memberCount, DateTime timeLimit_)
	{
		model = _model;
		timeLimit	= timeLimit_;
		SetupCommon(_model.lMid, _model.attr, _model.name, _model.lv, false);

		// The format string receives memberCount and the constant 20.
		UnityUtility.SetText(totalBp, string.Format(StringUtility.Dialogs.CoopRoomJoinDialog.RoomMemberCount, memberCount, 20));
		UpdateTimeLimit();
		UnityUtility.SetText(textLabel.totalBpTitle, StringUtility.Dialogs.CoopRoomJoinDialog.RoomMember);
		UnityUtility.SetText(textLabel.todayBpTitle, StringUtility.Dialogs.CoopRoomJoinDialog.RoomTimeLimit);

		ShowPoints();
		SetLogin(false);
		MasterMark = true;
		SetLapsMark(laps);
		Disabled = false;
		// Set last so the countdown starts updating every frame from the next Update.
		hasTimeLimit = true;
	}

	public void SetupCoopMember(MpRoomStatusMemberInfo model_, int masterUserId)
	{
		model = model_;
		// The master mark shows when this member's uid equals masterUserId, and model_.complete
		// drives the laps mark. The null login string is never displayed because onLogin is false.
		Setup(model_.lMid, model_.attr, model_.name, model_.lv, model_.vCogs, model_.vEmbs, 0, 0, null, model_.uid == masterUserId, false, false, false, model_.complete);
	}

	public T GetModel<T>() where T : UserInfoModel
	{
		return model as T;
	}

	/// <summary>
	/// Repeats the opening steps of the full Setup: unit icon, attribute, name, rank, crown and
	/// background width. It leaves out titles, emblems, points and captions.
	/// </summary>
	private void SetupCommon(int id_, GameUtility.Attr attr_, string name_, int rank_, bool bgLong_)
	{
		if (unitCell != null)
		{
			unitCell.SetupMaster(id_);
		}
		if (attr_ != GameUtility.Attr.None)
		{
			CoreUnitModel.SetAttr(attr, attr_);
		}
		else
		{
			attr.gameObject.Deactive();
			userName.gameObject.transform.localPosition += new Vector3(-20, 0);
		}
		SetName(name_);

		UnityUtility.SetText(rank, rank_);
		crownObj.SetActive(GameUtility.IsCrownRank(rank_));

		if (bg != null)
		{
			if (bgLong_)
			{
				bg.dimensions = new Vector2(446, 120);
				left.transform.localPosition = new Vector3(-10, 0, -1);
				right.transform.localPosition = new Vector3(10, 0, -1);
			}
			else
			{
				bg.dimensions = new Vector2(426, 120);
				left.transform.localPosition = new Vector3(0, 0, -1);
				right.transform.localPosition = new Vector3(0, 0, -1);
			}
		}
	}

	private void UpdateBpAndGp()
	{
		if (!battleUser)
		{
			return;
		}
		// In fever both values are multiplied by BP_FEVER_BONUS_MULTIPLE and share one text
		// prefix. Otherwise each line keeps its own prefix.
		if(GameManager.Instance.IsBpFever)
		{
		totalBp.Text = "^02" + UnityUtility.NumString(BattleModel.bPoint * GameUtility.BP_FEVER_BONUS_MULTIPLE) + StringUtility.BP_UNIT;
		todayBp.Text = "^02" + UnityUtility.NumString(BattleModel.point * GameUtility.BP_FEVER_BONUS_MULTIPLE) + StringUtility.POINT_UNIT;
		}else{
		totalBp.Text = "^00" + UnityUtility.NumString(BattleModel.bPoint) + StringUtility.BP_UNIT;
		todayBp.Text = "^01" + UnityUtility.NumString(BattleModel.point) + StringUtility.POINT_UNIT;
		}
	}

	private void UpdateTimeLimit()
	{
		// The remaining time is measured against WWWManager's clock, not the device clock.
		DateTime now = WWWManager.Instance.Now;
		UnityUtility.SetText(todayBp, MenuUtility.GetLimitedTimeString(timeLimit, now));
	}

	public void SetName(string _name)
	{
		UnityUtility.SetText(userName, _name);
	}
	
	private void SetLapsMark(int laps)
	{
		if (lapsMarkObj == null)
			return;
		
		// Zero laps hides the mark. Any other count picks its icon by count and shifts the name,
		// and like the attribute shift this offset adds up on repeated calls.
		if (laps == 0)
		{
			lapsMarkObj.SetActive(false);
		}
		else
		{
			lapsMarkObj.SetActive(true);
			lapsMark.SetSprite(SpriteNameHelper.Coop.GetLapsIcon(laps));
			//名前表示位置を周回ラベル分ずらす
			userName.transform.AddLocalPositionX (NameOffsetIfLaps);
		}
	}

}
