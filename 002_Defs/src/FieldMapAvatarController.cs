/*
 * Drives one avatar marker on the field map. It tints the sprite from the member's colour model,
 * shows the name in a frame widened to fit with a laps icon beside it, and toggles a battle
 * marker. Setup or SetupPlayer applies these after Awake has cached the components. OnUpdate
 * stores the latest member data, which Update reads each frame to pass sleep state and connection
 * rate to the comm animation. InBattle changes are reported to the stay point, and the jumps play
 * through UIAnimator.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dCustomSprite))]
public class FieldMapAvatarController : MonoBehaviour
{
	#region SAMLL DATA

	/// <summary>
	/// The member counts as sleeping once its updatedat time plus 5 minutes is at or before the
	/// server's Now.
	/// </summary>
	private static readonly float MinutesUntilSleepStart = 5f;// 通信停止状態になるまでの時間

	#endregion

	[SerializeField]	tk2dSprite lapsSprite;						// 周回数
	[SerializeField]	tk2dSlicedSprite nameFrame;					// 名前表示フレーム
	[SerializeField]	tk2dTextMesh nameLabel;						// 名前表示ラベル
	[SerializeField]	FieldMapAvatarCommController commAnimation;	// The comm animation.
	[SerializeField]	GameObject inBattleObj;						// 戦闘予約済みであることを示すオブジェクトの参照
	[SerializeField]	GameObject stampAnchor;						// 通信記号等発行箇所

	Color nameColor = Color.white;	// 名前の色
	/// <summary>
	/// -1 means the avatar is at no point. LeaveStayPoint restores it.
	/// </summary>
	int stayPointPos = -1;			// とどまっているポイントのポジション
	tk2dCustomSprite sprite;		// 挿絵

	FieldMapPointController stayPoint;	// とどまっているポイント
	MpRtMemberModel rtMember = null;	// RTメンバー情報
	bool isPlayer = false;				// プレーヤーかどうか
	string avatarName;					// キャラの名前
	float originalNameFrameWidth;		// 名前表示フレームの初期横幅
	bool inBattle = false;				// 戦闘予約中かどうか

	UIAnimator animator;
	UIColorAnimation colorAnimation;
	FieldMapAvatarJumpAnimation jumpAnimation;

	//================================================================================
	// プロパティ
	//================================================================================

	/**
	 * @brief とどまっているポイント
	 */
	public FieldMapPointController StayPoint
	{
		get { return stayPoint; }
		set { stayPoint = value; }
	}

	/**
	 * @brief とどまっているポイントのポジション
	 */
	public int StayPointPos
	{
		get { return stayPointPos; }
		set { stayPointPos = value; }
	}

	/**
	 * @brief 戦闘予約中かどうか
	 */
	public bool InBattle
	{
		get { return inBattle; }
		set
		{
			// Notifies only on an actual change, so the stay point's battle count moves by exactly
			// one each time. StayPoint must be set before any change.
			if (inBattle != value)
			{
				inBattle = value;
				OnBattleStateChanged();
			}
		}
	}

	/**
	 * @brief Setup the specified member.
	 */
	public void Setup(MpRtMemberModel member)
	{
		Setup(member.uid, member.name, member.Complete);
	}

	/**
	 * @brief 自分を指定して設定を行う
	 */
	public void SetupPlayer()
	{
		isPlayer = true;
		Setup(WWWManager.Instance.Uid,UserManager.Instance.User.Name,MpManager.Instance.Me.Complete);
	}

	public void Refresh()
	{
		if(isPlayer)
		{
			SetName(UserManager.Instance.User.Name,nameColor);
		}
		else
		{
			// rtMember is set only by OnUpdate, not by Setup(member), so for another member
			// OnUpdate must have run first.
			SetName(rtMember.name,nameColor);
		}
	}

	/**
	 * @brief 更新時の処理.
	 */
	public void OnUpdate(MpRtMemberModel rtMember_)
	{
		this.rtMember = rtMember_;

		// 戦闘報酬を持っているかどうかを更新.
		InBattle = rtMember.InBattle;
	}

	/**
	 * @brief 周回数を表示する
	 * @param laps 周回数
	 */
	public void SetLaps(int laps)
	{
		// A count of zero or less leaves the icon as it is rather than hiding it.
		if(laps <= 0)
		{
			return;
		}

		lapsSprite.gameObject.SetActive(true);
		lapsSprite.SetSprite(SpriteNameHelper.Coop.GetLapsIcon(laps));
	}

	/**
	 * @brief 通信画面から離脱した時の処理
	 */
	public void OnLeaveMap()
	{
		if(this.InBattle)
		{
			InBattle = false;
		}
	}

	public void LeaveStayPoint()
	{
		this.StayPoint = null;
		this.StayPointPos = -1;
	}

	public Vector3 GetStampWorldPosition()
	{
		return this.stampAnchor.transform.position;
	}

	public void StartJumpOut(Action onCompleted = null)
	{
		this.jumpAnimation.SetupJumpOut();
		// Setup must come first because it picks the direction and records the starting position
		// that the shared jump animation plays from.
		this.animator.StartShowAnimation(jumpAnimation, onCompleted, 0.2f);
	}

	public void StartJumpIn(Action onCompleted = null)
	{
		this.jumpAnimation.SetupJumpIn();
		this.animator.StartShowAnimation(jumpAnimation, onCompleted, 0.2f);
	}

	// ============================================================
	// MonoBehavior methods
	// ============================================================

	/**
	 * @brief 初期化
	 */
	void Awake()
	{
		sprite = this.gameObject.GetComponent<tk2dCustomSprite>();
		this.animator = GetComponent<UIAnimator>();
		this.colorAnimation = GetComponent<UIColorAnimation>();
		this.jumpAnimation = GetComponent<FieldMapAvatarJumpAnimation>();

		// 名前表示フレームの初期横幅
		originalNameFrameWidth = nameFrame.dimensions.x;
	}

	/**
	 * @brief 毎フレーム呼ばれる
	 */
	void Update()
	{
		if (this.rtMember == null)
		{
			return;
		}
		// 通信停止状態かどうか更新.
		var sleep = (!this.rtMember.updatedat.IsNullOrEmpty()) &&
			(GameUtility.ParseDate(this.rtMember.updatedat).AddMinutes(MinutesUntilSleepStart) <= WWWManager.Instance.Now);
		this.commAnimation.SetSleep(sleep);
		// 接続状態.
		this.commAnimation.SetConnectionRate(this.rtMember.connectionRate);
	}

	// ============================================================
	// local methods
	// ============================================================

	/**
	 * @brief 指定した情報で設定を行う
	 */
	void Setup(int uid,string avatarName, int laps)
	{
		if(avatarName == null)
		{
			avatarName = string.Empty;
		}
		var colorModel = MpManager.Instance.GetColorModel(uid);

		// プレーヤカラー設定
		sprite.quadVertexColors[0] = sprite.quadVertexColors[1] = colorModel.bodyColorBottom;
		sprite.quadVertexColors[2] = sprite.quadVertexColors[3] = colorModel.headColorTop;
		sprite.Commit();

		// 名前表示
		SetName(avatarName, colorModel.headColorTop);

		// 周回数
		SetLaps(laps);
		
		// Runs after the tint is committed, so the saved colour is the tinted one.
		this.colorAnimation.SaveOriginalColor();
	}

	/**
	 * @brief 名前の表示
	 */
	void SetName(string avatarName_, Color nameColor_)
	{
		// Skips the relayout when nothing changed. Refresh passes the stored nameColor, so only a
		// new name rebuilds it.
		if (avatarName == avatarName_ && nameColor == nameColor_)
		{
			return;
		}

		avatarName = avatarName_;
		nameColor = nameColor_;

		nameLabel.color = nameColor;
		nameLabel.SetText(avatarName);
		float nameWidth = nameLabel.GetCustomMeshDimensionsForString(avatarName).x;

		// 名前表示幅
		var dimension = nameFrame.dimensions;
		// 30 units of padding around the text, but never narrower than the frame's initial width.
		// For example, a 120-wide name gives 150.
		dimension.x = Mathf.Max(nameWidth + 30f, originalNameFrameWidth);
		nameFrame.dimensions = dimension;

		// 周回数アイコンの位置
		var iconPos = lapsSprite.gameObject.transform.localPosition;
		// Puts the icon 14 units left of the centred text's left edge. For example, a width of 120
		// gives x = -74.
		iconPos.x = -nameWidth/2f - 14f;
		lapsSprite.gameObject.transform.localPosition = iconPos;
	}

	/**
	 * @brief 戦闘予約状態が変化.
	 */
	private void OnBattleStateChanged()
	{
		this.inBattleObj.SetActive(this.InBattle);
		// とどまっているポイントにも通知
		if(this.InBattle)
		{
			stayPoint.IncreaseBattleAvatar();
		}
		else
		{
			stayPoint.DecreaseBattleAvatar();
		}
	}
}
