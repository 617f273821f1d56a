/*
 * Runs one field object on the battle grid, of type Rock, FlyingStopper, AllStopper, PoisonSwamp,
 * Lava or AroundAttack. Build sets it up from a type, three integer parameters and a grid cell.
 * Update then runs the show, fade-in, hide and floating animations each frame unless the object is
 * paused. Static tables indexed by the type decide movement, flight and whether the object hurts
 * units, and a delegate array chooses what happens when a unit steps on it. An animated Hide fades
 * the visuals and then passes the object to GameFactory for destruction.
 */
using UnityEngine;

public class FieldObjController : MonoBehaviour
{
	// サーバ側で5回ダメージ処理を想定しているので、ここで5回制限を行う。
	public const int MAX_LAVA_DAMAGE_TIMES = 5;

	// フィールドオブジェクトの種類

	GameUtility.FieldObject id;

	public GameObject SpriteObj;
	/// <summary>
	/// Cached in Awake from SpriteObj; the GetComponent calls there assume SpriteObj and
	/// SpriteShadowObj are assigned in the inspector.
	/// </summary>
	tk2dSprite sprite;

	public GameObject SpriteShadowObj;
	tk2dSprite spriteShadow;

	public GameObject AroundAttackerObj;

	/// <summary>
	/// Depth given to the floor visuals of both PoisonSwamp and Lava.
	/// </summary>
	static float POISON_SWAMP_Z = 0.35f;

	/// <summary>
	/// SKYSTONE_Z is the base depth for AllStopper and FlyingStopper sprites, lowered by 0.1 per
	/// column; STONE_Z is the depth Show uses for Rock.
	/// </summary>
	static float SKYSTONE_Z = -11f;
	static float STONE_Z = -2.5f;

	/// <summary>
	/// flyingWait is a random start delay set by Build, flyingRate is the elapsed bobbing time, and
	/// flyingLength is the bobbing amplitude in local units.
	/// </summary>
	float flyingWait = 0f;
	float flyingRate = 0f;
	static float flyingLength = 8f;

	/// <summary>
	/// Constant depth of -1, used for shadows and as the fallback in FlyingZ.
	/// </summary>
	public float LineZ
	{
		get
		{
			return -1;
		}
	}

	float offsetY = 40f;
	/// <summary>
	/// Vertical sprite offset by type: 40 by default, 28 for AllStopper, 36 for FlyingStopper and 0
	/// for Rock.
	/// </summary>
	public float OffsetY
	{
		get
		{
			float retOffset = offsetY;
			if (Id == GameUtility.FieldObject.AllStopper)
			{
				return retOffset - 12f;
			}
			else if (Id == GameUtility.FieldObject.FlyingStopper)
			{
				return retOffset - 4f;
			}
			else if (Id == GameUtility.FieldObject.Rock)
			{
				return 0f;
			}
			return retOffset;
		}
	}
	
	public float OffsetYShadow
	{
		get
		{
			return -36f;
		}
	}


	// 演出用エフェクトを登録
	public GameObject showEffectRoot;
	GameObject showEffect;

	// ポイゾンスワンプの演出登録
	public GameObject swampObj;

	// ラバー演出登録
	public GameObject lavaObj;

	/// <summary>
	/// Copied in Build. GetDamage and StompAroundAttackAction read Param1 as the damage mode,
	/// Param2 as the amount or percentage, and Param3 as a bit mask of neighbouring cells.
	/// </summary>
	int prm1 = 0;
	int prm2 = 0;
	int prm3 = 0;

	// SE登録
	public AudioClip[] se;
	public AudioClip[] se_break;

	/// <summary>
	/// Bit flags passed into Build. ATTR_CREATE_BY_SKILL is bit 0, and this class only exposes the
	/// value through Attr.
	/// </summary>
	int attr = 0;
	public const int ATTR_CREATE_BY_SKILL = (1 << 0);

	/// <summary>
	/// Indexed by type in the order Dummy, PoisonSwamp, Lava, Rock, FlyingStopper, AroundAttack,
	/// AllStopper, the same order as the list in Build. A new type needs an entry in every table,
	/// or the lookups throw IndexOutOfRangeException. onDamage is true for Lava, AroundAttack and
	/// AllStopper, and for Lava and AllStopper registAbility lists ability 1, which exempts its
	/// holders in IsHitStomp.
	/// </summary>
	static bool[] canMoves = new bool[]			{ false, false,  true,  true, false,  true,  true };
	static bool[] canFlyingMoves = new bool[]	{ false,  true,  true, false, false,  true,  true };
	static bool[] onDamage = new bool[]			{ false, false,  true, false, false,  true,  true };
	static int[][] registAbility = new int[][]{
			new int[]{}, new int[]{}, new int[]{1}, new int[]{}, new int[]{}, new int[]{}, new int[]{1}
	};

	int lavaDamageTimes = 0;

	/// <summary>
	/// Uid whose lava hits are being counted in lavaDamageTimes.
	/// </summary>
	int lavaDamageUid = 0;

	public int Col
	{
		get { return col; }
	}

	public int Row
	{
		get { return row; }
	}

	public int Attr
	{
		get { return attr; }
	}

	public int LavaDamageTimes
	{
		get { return lavaDamageTimes; }
		set { lavaDamageTimes = value; } 
	}

	/// <summary>
	/// Saturates at MAX_LAVA_DAMAGE_TIMES - 1: from 3 a call gives 4, and later calls leave it at
	/// 4.
	/// </summary>
	public void IncrementLavaDamageTimes()
	{
		if (lavaDamageTimes < MAX_LAVA_DAMAGE_TIMES - 1)
			lavaDamageTimes++;
	}

	public int LavaDamageUid
	{
		get { return lavaDamageUid; } 
		set { lavaDamageUid = value;} 
	}

	public void UpdateLavaDamageUid(int uid)
	{
		// A repeated uid keeps the count, while a new uid starts again from zero: count 3 for uid
		// 10, then uid 12, gives count 0.
		if (lavaDamageUid != uid) {
			lavaDamageUid = uid;
			lavaDamageTimes = 0;
		}
	}

	bool isPause = false;

	/// <summary>
	/// While paused, Update returns at once, which freezes the show, fade, hide and bobbing timers.
	/// Swamp and lava floor animations are also paused through their AnimationController.
	/// </summary>
	public void Pause(bool flag)
	{
		isPause = flag;
		if (id == GameUtility.FieldObject.PoisonSwamp && swampObj != null) {
			AnimationController ac = swampObj.GetComponent<AnimationController>();
			UnityUtility.PauseAnimation(ac, flag);
		}
		else if(id == GameUtility.FieldObject.Lava && lavaObj != null)
		{
			AnimationController ac = lavaObj.GetComponent<AnimationController>();
			UnityUtility.PauseAnimation(ac, flag);
		}
	}

	/// <summary>
	/// Both sound arrays are indexed by the type value; a short array or a null entry plays nothing
	/// instead of throwing.
	/// </summary>
	private void PlaySE()
	{
		if (se != null && (int)id < se.Length && se[(int)id] != null) SoundManager.Instance.PlayOneShot(se[(int)id]);
	}
	public void PlayBreakSE()
	{
		if (se_break != null && (int)id < se_break.Length && se_break[(int)id] != null) SoundManager.Instance.PlayOneShot(se_break[(int)id]);
	}

	/// <summary>
	/// Returns 0 for types without onDamage. Otherwise Param1 picks the formula: 0 gives Param2 as
	/// a flat amount, 1 a percentage of current Hp, 2 a percentage of MaxHp, and any other value
	/// gives 0. For example, Param1 1, Param2 30 and Hp 1000 give (long)(1000 * 0.3) = 300,
	/// truncated toward zero.
	/// </summary>
	public long GetDamage(UnitController targetUnit)
	{
		if (!IsHitStomp())
		{
			return 0;
		}

		if (Param1 == 0)
		{
			return Param2;
		}
		else if (Param1 == 1)
		{
			return (long)(targetUnit.Hp * (Param2 / 100.0));
		}
		else if (Param1 == 2)
		{
			// In a cooperative fortress, large enemy units use FortressBossOrgHp instead of their
			// own MaxHp as the base for the percentage.
			long maxTarget = (
				(GamePlayManager.Instance.IsCoopFortress 
				&& targetUnit.Size.isLarge() 
				&& targetUnit.Stand.isEnemy())
				? GamePlayManager.Instance.FortressBossOrgHp
				: targetUnit.MaxHp);

			return (long)(maxTarget * (Param2 / 100.0));
		}
		return 0;
	}

	/// <summary>
	/// Registered for Lava and AllStopper. Dead units and graves take no damage, and the method
	/// returns false in every case, so BootStomp reports false for these types.
	/// </summary>
	private bool StompDamageAction(UnitController targetUnit)
	{
		if (!targetUnit.Dead && !targetUnit.Grave)
		{
			targetUnit.ReceiveFieldDamage(this);
		}

		return false;
	}

	/// <summary>
	/// Maps a neighbour offset to one bit of Param3. Bits 1 to 8 cover the eight cells in
	/// column-major order starting at (-1,-1) and skipping the centre; the centre or any other
	/// offset gives 0, which never matches. For example, Param3 48 sets bits 4 and 5, the cells in
	/// the same column at row -1 and row +1.
	/// </summary>
	private int OffsetToRange(int coffset, int roffset)
	{
		if      (coffset ==  0 && roffset ==  1) return (1 << 5);
		else if (coffset ==  0 && roffset == -1) return (1 << 4);
		else if (coffset == -1 && roffset ==  0) return (1 << 2);
		else if (coffset ==  1 && roffset ==  0) return (1 << 7);
		else if (coffset ==  1 && roffset ==  1) return (1 << 8);
		else if (coffset ==  1 && roffset == -1) return (1 << 6);
		else if (coffset == -1 && roffset ==  1) return (1 << 3);
		else if (coffset == -1 && roffset == -1) return (1 << 1);
		return 0;
	}

	/// <summary>
	/// The direction is named from the neighbour's side, opposite to the offset, for example a cell
	/// below (row +1) gives B. The centre falls back to enum value 0.
	/// </summary>
	private GameUtility.MoveDir OffsetToMoveDir(int coffset, int roffset)
	{
		if      (coffset ==  0 && roffset ==  1) return GameUtility.MoveDir.B;
		else if (coffset ==  0 && roffset == -1) return GameUtility.MoveDir.T;
		else if (coffset == -1 && roffset ==  0) return GameUtility.MoveDir.R;
		else if (coffset ==  1 && roffset ==  0) return GameUtility.MoveDir.L;
		else if (coffset ==  1 && roffset ==  1) return GameUtility.MoveDir.BL;
		else if (coffset ==  1 && roffset == -1) return GameUtility.MoveDir.TL;
		else if (coffset == -1 && roffset ==  1) return GameUtility.MoveDir.BR;
		else if (coffset == -1 && roffset == -1) return GameUtility.MoveDir.TR;
		return 0;
	}

	/// <summary>
	/// Damages each unit in the eight neighbouring cells whose bit is set in Param3 and returns
	/// whether any was hit. The unit that stepped on the trap is the centre and is not hit itself.
	/// </summary>
	private bool StompAroundAttackAction(UnitController targetUnit)
	{
		bool hit = false;

		if (targetUnit.HasAbility((int)GameUtility.AbilityFlags.ABI_DAMAGE_INVALID))	// いずれのギミックでもダメージ無効は貫通
		{
			return false;
		}

		UnitRootController unitRoot = targetUnit.UnitRoot;
		// The trap is centred on the stepping unit's grid index, not on this object's own col and
		// row.
		GameUtility.Number2 targetIndex = unitRoot.GetIndexFromUid(targetUnit.Uid);
		for (int coffset = -1; coffset <= 1; coffset++)
		{
			for (int roffset = -1; roffset <= 1; roffset++)
			{
				if (coffset == 0 && roffset == 0)
				{
					// 自分自身は対象外
					continue;
				}
					
				UnitController stoma = unitRoot.GetUnitController(targetIndex.col + coffset, targetIndex.row + roffset);
				if (stoma != null && (Param3 & OffsetToRange(coffset, roffset)) > 0)
				{
					GameUtility.DamageType type = GameUtility.DamageType.Val;
					// Param1 groups modes in threes: 1, 4 and 7 use HpPercent, 2, 5 and 8 use
					// MaxHpPercent, and anything else uses a flat value. Param1 itself is also
					// passed on to ReceiveTrapDamage.
					if (Param1 == 1 || Param1 == 4 || Param1 == 7)
						type = GameUtility.DamageType.HpPercent;
					if (Param1 == 2 || Param1 == 5 || Param1 == 8)
						type = GameUtility.DamageType.MaxHpPercent;

					stoma.ReceiveTrapDamage(type, new Dmg((long)Param2), Param1, stoma, targetIndex, OffsetToMoveDir(coffset, roffset));
					hit = true;
				}

				// 演出は有効無効に関わらず表示
				if ((Param3 & OffsetToRange(coffset, roffset)) > 0
					&& targetIndex.col + coffset >= 0 && targetIndex.col + coffset < GamePlayManager.F_COL
					&& targetIndex.row + roffset >= 0 && targetIndex.row + roffset < GamePlayManager.F_ROW)
				{
					GameObject aroundEffect = GameFactory.Instance.CreateEffect(GameEffect.AroundTrap);
					Vector2 effectPos = unitRoot.FiledDefaultPos[targetIndex.col + coffset, targetIndex.row + roffset];
					aroundEffect.transform.localPosition = new Vector3(effectPos.x, effectPos.y, UnitController.layer1);
					EffectController effect = aroundEffect.GetComponent<EffectController>();
					effect.Play();
				}
			}
		}
		return hit;
	}

	/// <summary>
	/// Plays the type's sound and runs its stomp action when one is registered. It returns true
	/// only for AroundAttack when at least one neighbour was hit, and false for every other type or
	/// when no action exists.
	/// </summary>
	public bool BootStomp(UnitController targetUnit)
	{
		if (stompActions != null && (int)id < stompActions.Length && stompActions[(int)id] != null)
		{
			PlaySE();
			if (stompActions[(int)id](targetUnit))
			{
				return (id == GameUtility.FieldObject.AroundAttack) ? true : false;
			}
		}
		return false;
	}

	public int Param1
	{
		get
		{
			return prm1;
		}
		set
		{
			prm1 = value;
		}
	}
	public int Param2
	{
		get
		{
			return prm2;
		}
		set
		{
			prm2 = value;
		}
	}
	public int Param3
	{
		get
		{
			return prm3;
		}
		set
		{
			prm3 = value;
		}
	}

	void Awake()
	{
		sprite = SpriteObj.GetComponent<tk2dSprite>();
		spriteShadow = SpriteShadowObj.GetComponent<tk2dSprite>();
	}

	/// <summary>
	/// Rejects types without onDamage, and units whose helper has any ability listed for the type
	/// in registAbility. Otherwise, unless skipStandCheck is set, the turn-end check hits units on
	/// the side whose turn it is, and other checks hit units on the opposite side.
	/// </summary>
	public bool IsHitStomp(
		UnitAbilityHelper abiHelper,
		GameUtility.UnitStand turnStand,
		GameUtility.UnitStand unitStand,
		bool isTurnEndCheck,//ターン終了時の判定か
		bool skipStandCheck = false // isHitStompのスタンドチェック省略
		)
	{
		if (!onDamage[(int)id])
		{
			return false;
		}
		if (abiHelper.IsEnableOr(registAbility[(int)id]))
		{
			return false;
		}

		if (skipStandCheck)
		{
			return true;
		}
		else if (isTurnEndCheck)
		{
			return (turnStand == unitStand);
		}
		else
		{
			return (turnStand != unitStand);
		}
	}

	// 敵であること以外のチェックがない場合
	public bool IsHitStomp()
	{
		// Only consults the onDamage table and skips the ability and side checks of the other
		// overload.
		return (onDamage[(int)id]);
	}

	public static bool ChkCanMove(GameUtility.FieldObject fObj)
	{
		return (canMoves[(int)fObj]);
	}

	public bool CanMove
	{
		get { return (canMoves[(int)id]); }
	}

	public bool CanFlyingMove
	{
		get { return (canFlyingMoves[(int)id]); }
	}

	/// <summary>
	/// Requires both movement and a stomp type. With the tables as set, Lava qualifies and
	/// PoisonSwamp does not, because canMoves is false for it.
	/// </summary>
	public bool CanStomp
	{
		get { return (CanMove && IsStompType(id)); }
	}

	public bool IsOnlyMovedUnit
	{
		get { return IsOnlyMovedUnitType(id); }
	}

	public static bool IsStompType(GameUtility.FieldObject fobjType)
	{
		switch (fobjType)
		{
		case GameUtility.FieldObject.PoisonSwamp:
		case GameUtility.FieldObject.Lava:
			return true;
		}
		return false;
	}

	public bool IsOnlyMovedUnitType(GameUtility.FieldObject fobjType)
	{
		switch (fobjType)
		{
		case GameUtility.FieldObject.AroundAttack:
			return true;
		}
		return false;
	}

	public GameUtility.FieldObject Id
	{
		get { return (id); }
	}

	/// <summary>
	/// ShowAnimation and HideAnimation both advance and reset the shared animationTimer.
	/// FlyingAnimation runs last and does nothing while the show animation is still active.
	/// </summary>
	void Update()
	{
		if (isPause)
			return;

		float deltaTime = Time.deltaTime;

		ShowAnimation(deltaTime);
		FadeInAnimation(deltaTime);
		HideAnimation(deltaTime);

		FlyingAnimation(deltaTime);
	}

	/// <summary>
	/// True only while the swamp floor object is active, which Build arranges for PoisonSwamp.
	/// </summary>
	public bool IsActivePoisonSwamp()
	{
		return (id == GameUtility.FieldObject.PoisonSwamp) && (swampObj != null) && (swampObj.activeSelf);
	}

	/// <summary>
	/// SKYSTONE_Z for FlyingStopper; LineZ for every other type.
	/// </summary>
	private float FlyingZ
	{
		get
		{
			if (Id == GameUtility.FieldObject.FlyingStopper)
			{
				return SKYSTONE_Z;
			}
			return LineZ;
		}
	}

	float flyingDir = 1f;
	/// <summary>
	/// Skipped while ShowAnimation is running, since that also writes the sprite position. After
	/// the random wait, the sprite bobs around OffsetY by sin(flyingRate * 90°) * 8, which has a
	/// 4-second period; flyingDir -1 mirrors the phase. The shadow's x scale is 1 - 0.2 * work: 0.8
	/// at the top of the swing and 1.2 at the bottom.
	/// </summary>
	void FlyingAnimation(float deltaTime)
	{
		if (isShowAnimation)
			return;

		if (Id == GameUtility.FieldObject.FlyingStopper)
		{
			if (flyingWait > 0f)
			{
				flyingWait -= deltaTime;
				if (flyingWait < 0f)
				{
					flyingWait = 0f;
				}
			}
			else
			{
				float deg = 25f / 100f;
				float work = Mathf.Sin(flyingRate * 360f * deg * Mathf.Deg2Rad * flyingDir);//-> （0-1）1周期 X 周期の数 X 半径 X ONE_DEG_RADIAN X HOSEI_PI_X
				sprite.transform.localPosition = new Vector3(0f, OffsetY + work * flyingLength, sprite.transform.localPosition.z);
				spriteShadow.transform.localScale = new Vector3(1f - (work * 0.2f), 1f, LineZ);
				flyingRate += deltaTime;
			}
		}
	}

	private readonly float showAnimationTime = 0.3f;
	private bool isShowAnimation = false;

	/// <summary>
	/// Over 0.3 s the alpha of the sprite, shadow and surrounding attacker rises along sin(90° * t
	/// / 0.3); at 0.15 s it is sin 45°, about 0.71. FlyingStopper also slides from OffsetY toward
	/// 0. When the time is up, everything is made opaque, the sprite is placed at OffsetY (0 for
	/// Rock), and the flag and timer are cleared.
	/// </summary>
	void ShowAnimation(float deltaTime)
	{
		if (!isShowAnimation)
			return;

		animationTimer += deltaTime;
		if (animationTimer < showAnimationTime)
		{
			float radian = Mathf.Sin((90.0f * animationTimer / showAnimationTime) * Mathf.Deg2Rad);
			
			float power = Mathf.Lerp(0, 1.0f, radian);
			float offset = Mathf.Lerp(OffsetY, 0f, radian);
			sprite.color = new Color(1f, 1f, 1f, power);
			switch (id)
			{
			case GameUtility.FieldObject.FlyingStopper:
				SpriteObj.transform.localPosition = new Vector3(0f, offset, SpriteObj.transform.localPosition.z);
				break;
			case GameUtility.FieldObject.AroundAttack:
				break;
			}

			if (AroundAttackerObj != null)
			{
				AroundAttackerController aroundAttacker = AroundAttackerObj.GetComponent<AroundAttackerController>();
				if (aroundAttacker != null)
				{
					aroundAttacker.SetColor(new Color(1f, 1f, 1f, power));
				}
			}

			if (spriteShadow != null)
			{
				spriteShadow.color = new Color(1f, 1f, 1f, power);
			}
		}
		else
		{
			float offset = (id == GameUtility.FieldObject.Rock) ? 0f : OffsetY;
			sprite.color = new Color(1f, 1f, 1f, 1f);
			SpriteObj.transform.localPosition = new Vector3(0f, offset, SpriteObj.transform.localPosition.z);
			animationTimer = 0;
			isShowAnimation = false;

			if (spriteShadow != null)
			{
				spriteShadow.color = new Color(1f, 1f, 1f, 1f);
			}
		}
	}
	
	/// <summary>
	/// fadeTimer starts at FadeTime, which means no fade. Build resets it to 0 for swamp or lava
	/// when an AnimationController exists, and that starts a 2.5 s fade.
	/// </summary>
	private float fadeTimer = FadeTime;
	private const float FadeTime =2.5f;
	/// <summary>
	/// Runs only for PoisonSwamp and Lava and assumes the matching floor object is assigned.
	/// Whenever the floor animation is not playing, its bone colours are reset and playback starts;
	/// otherwise alpha is set to fadeTimer / 2.5, so 0.5 at 1.25 s.
	/// </summary>
	void FadeInAnimation(float deltaTime)
	{
		if (id == GameUtility.FieldObject.PoisonSwamp || id == GameUtility.FieldObject.Lava) {
			if (fadeTimer < FadeTime)
			{
				fadeTimer += deltaTime;
				if (fadeTimer >= FadeTime)
				{
					fadeTimer = FadeTime;
				}
				GameObject floorObj = (id == GameUtility.FieldObject.PoisonSwamp) ? swampObj : lavaObj;

				AnimationController anim = floorObj.GetComponent<AnimationController> ();
				if (anim != null) {
					float alpha = Mathf.Lerp (0f, 1f, fadeTimer / FadeTime);
					if (!anim.Playing) {
						for (int i = 0; i < anim.BoneAnim.mColors.Length; ++i) {
							Color color = anim.BoneAnim.mColors [i];
							anim.BoneAnim.mColors [i] = new Color (1f, 1f, 1f, 0f);
						}
						for (int i = 0; i < anim.BoneAnim.mLastBoneColor.Length; ++i) {
							Color color = anim.BoneAnim.mLastBoneColor [i].color;
							anim.BoneAnim.mLastBoneColor [i].color = new Color (1f, 1f, 1f, 1f);
							anim.BoneAnim.mLastBoneColor [i].blendingWeight = 0f;
						}
						for (int i = 0; i < anim.BoneAnim.mLastFinalColor.Length; ++i) {
							Color color = anim.BoneAnim.mLastFinalColor [i];
							anim.BoneAnim.mLastFinalColor [i] = new Color (1f, 1f, 1f, 0f);
						}
						anim.BoneAnim.mMeshColor = new Color (1f, 1f, 1f, 0f);
						anim.Play ();
					
					} else {
						anim.SetAlpha (alpha);
					}
				}
			}
		}
	}

	/// <summary>
	/// hideAnimationTime is replaced by every animated Hide call, and DEF_HIDE_ANIM_TIME is the
	/// default for that call.
	/// </summary>
	private float animationTimer = 0.0f;
	private float hideAnimationTime = 0.2f;
	public const float DEF_HIDE_ANIM_TIME = 0.2f;
	private bool isHideAnimation = false;
	/// <summary>
	/// Snapshot of the floor animation's last final bone colours, taken on the first hide frame and
	/// cleared once hiding finishes.
	/// </summary>
	Color[] boneColor = null;
	/// <summary>
	/// Alpha falls along cos(90° * t / hideAnimationTime); with the default 0.2 s it is cos 45°,
	/// about 0.71, at 0.1 s. For swamp and lava, the bone animation is stopped once after the
	/// snapshot, and each bone is recoloured with its saved colour scaled by that alpha.
	/// AroundAttack fades its attacker instead. When time runs out, the floor bones are set
	/// transparent, the snapshot is dropped, and the object goes to GameFactory.DestroyFieldObj.
	/// </summary>
	void HideAnimation(float deltaTime)
	{
		if (!isHideAnimation)
			return;

		animationTimer += deltaTime;
		if (animationTimer < hideAnimationTime)
		{
			float radian = Mathf.Cos((90.0f * animationTimer / hideAnimationTime) * Mathf.Deg2Rad);

			float power = Mathf.Lerp(0, 1.0f, radian);
			sprite.color = new Color(1f, 1f, 1f, power);
			switch (id)
			{
			case GameUtility.FieldObject.PoisonSwamp:
			case GameUtility.FieldObject.Lava:
				GameObject floorObj = (id == GameUtility.FieldObject.PoisonSwamp) ? swampObj : lavaObj;

				AnimationController anim = floorObj.GetComponent<AnimationController>();
				if (anim != null)
				{
					if (boneColor == null)
					{
						boneColor = new Color[anim.BoneAnim.mLastFinalColor.Length];
						for (int i = 0; i < anim.BoneAnim.mLastFinalColor.Length; ++i)
						{
							boneColor[i] = anim.BoneAnim.mLastFinalColor[i];
						}
						anim.BoneAnim.Stop();
					}
					if (boneColor != null)
					{
						for (int i = 0; i < anim.BoneAnim.mBoneSource.Length; ++i)
						{
							// Bones beyond the snapshot length keep their current colour.
							if (i < boneColor.Length)
							{
								Color cs = boneColor[i];
								Color c = new Color(cs.r, cs.g, cs.b, (cs.a) * power);
								anim.BoneAnim.SetBoneColor(anim.BoneAnim.mBoneSource[i].boneName, c, 1.0f);
							}
						}
					}
				}
				break;
			case GameUtility.FieldObject.AroundAttack:
				if (AroundAttackerObj != null)
				{
					AroundAttackerController attacker = AroundAttackerObj.GetComponent<AroundAttackerController>();
					if (attacker != null)
					{
						attacker.SetColor(new Color(1f, 1f, 1f, power));
					}
				}
				break;
			}
		}
		else
		{
			animationTimer = 0;
			isHideAnimation = false;

			switch (id)
			{
			case GameUtility.FieldObject.PoisonSwamp:
			case GameUtility.FieldObject.Lava:
				GameObject floorObj = (id == GameUtility.FieldObject.PoisonSwamp) ? swampObj : lavaObj;

				AnimationController anim = floorObj.GetComponent<AnimationController>();
				if (anim != null && boneColor != null)
				{
					for (int i = 0; i < anim.BoneAnim.mBoneSource.Length; ++i)
					{
						if (i < boneColor.Length)
						{
							Color cs = boneColor[i];
							Color c = new Color(cs.r, cs.g, cs.b, 0f);
							anim.BoneAnim.SetBoneColor(anim.BoneAnim.mBoneSource[i].boneName, c, 1.0f);
						}
					}
				}
				break;
			case GameUtility.FieldObject.FlyingStopper:
				break;
			case GameUtility.FieldObject.AroundAttack:
				break;
			}

			boneColor = null;

			GameFactory.Instance.DestroyFieldObj(gameObject);
		}
	}

	/// <summary>
	/// These three types are drawn with the tk2d sprite rather than a floor animation or an
	/// attacker object.
	/// </summary>
	private bool IsStopperObj()
	{
		if (id == GameUtility.FieldObject.Rock ||
		    id == GameUtility.FieldObject.FlyingStopper ||
		    id == GameUtility.FieldObject.AllStopper)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only affects FlyingStopper. With a unit on its cell the sprite and shadow become half
	/// transparent, otherwise opaque. The depth SKYSTONE_Z - col * 0.1 gives each column its own
	/// value; column 3, for example, gets -11.3.
	/// </summary>
	public void UpdateZ(bool onUnit)
	{
		if (Id == GameUtility.FieldObject.FlyingStopper)
		{
			if (onUnit)
			{
				sprite.color = new Color(1f, 1f, 1f, 0.5f);
				sprite.transform.localPosition = new Vector3(0f, OffsetY, SKYSTONE_Z - col * 0.1f);
				spriteShadow.color = new Color(1f, 1f, 1f, 0.5f);
				spriteShadow.transform.localPosition = new Vector3(0f, OffsetYShadow, LineZ);
			}
			else
			{
				sprite.color = new Color(1f, 1f, 1f, 1f);
				sprite.transform.localPosition = new Vector3(0f, OffsetY, SKYSTONE_Z - col * 0.1f);
				spriteShadow.color = new Color(1f, 1f, 1f, 1f);
				spriteShadow.transform.localPosition = new Vector3(0f, OffsetYShadow, LineZ);
			}
		}
	}

	/// <summary>
	/// Must run before any table lookup, stomp or damage call, since it sets id and the stomp
	/// delegates. It hides every visual first, then enables the one for the type: stoppers load
	/// sprite names such as st005_o03 for sid 5 and sprite id 3, swamp and lava begin their fade,
	/// and AroundAttack builds its attacker from Param3. It ends by creating the show effect and
	/// showing the object without animation.
	/// </summary>
	public void Build(int sid, GameUtility.FieldObject oid, int param1, int param2, int param3, tk2dSpriteCollectionData data, int _col, int _row, int _lavaDamageTimes, int _lavaDamageUid, int _attr)
	{
		id = oid;
		prm1 = param1;
		prm2 = param2;
		prm3 = param3;
		col = _col;
		row = _row;
		attr = _attr;
		// Indexed by id exactly like the static tables, so the order of entries must follow the
		// enum values.
		stompActions = new StompAct[]
		{
			null,	// GameUtility.FieldObject.Dummy
			null,	// GameUtility.FieldObject.PoisonSwamp
			new StompAct(StompDamageAction),	// GameUtility.FieldObject.Lava
			null,	// GameUtility.FieldObject.Rock
			null,	// GameUtility.FieldObject.FlyingStopper
			new StompAct(StompAroundAttackAction),	// GameUtility.FieldObject.AroundAttack
			new StompAct(StompDamageAction),	// GameUtility.FieldObject.AllStopper
		};

		sprite.gameObject.transform.localPosition = Vector3.zero;
		UnityUtility.Deactive(SpriteShadowObj);

		swampObj.SetActive (false);
		lavaObj.SetActive (false);

		if (AroundAttackerObj != null)
		{
			AroundAttackerController aroundAttacker = AroundAttackerObj.GetComponent<AroundAttackerController>();
			if (aroundAttacker != null)
			{
				UnityUtility.Deactive(aroundAttacker.gameObject);
			}
		}

		if (IsStopperObj())
		{
			int spriteId = GameUtility.GetSpriteIdFromFieldObject(oid);
	sprite.SetSprite(data, string.Format("st{0:D3}_o{1:D2}", sid, spriteId));
			sprite.gameObject.SetActive(true);
			if (oid == GameUtility.FieldObject.AllStopper)
			{
				sprite.transform.localPosition = new Vector3(0f, OffsetY, SKYSTONE_Z - col * 0.1f);
			}
			else if (oid == GameUtility.FieldObject.FlyingStopper)
			{
				spriteShadow.transform.localPosition = new Vector3(0f, 0f, LineZ * 2f);
			}

			if (oid == GameUtility.FieldObject.FlyingStopper)
			{
				spriteShadow.SetSprite(data, string.Format("st{0:D3}_o{1:D2}s", sid, spriteId));
				spriteShadow.scale = Vector3.one * 1.2f;
				spriteShadow.transform.localPosition = new Vector3(0f, OffsetYShadow, LineZ / 2f);
				UnityUtility.Active(spriteShadow.gameObject);
				// Range(0, 140) returns an integer from 0 to 139, so the wait falls between 0 and
				// 1.39 s; the direction is chosen separately, making bobbing objects start out of
				// step.
				flyingWait = UnityEngine.Random.Range(0, 140) / 100f;
				flyingDir = (UnityEngine.Random.Range(0, 100) > 50) ? 1 : -1;
				flyingRate = 0f;
			}
			else
			{
				UnityUtility.Deactive(spriteShadow.gameObject);
			}

			// ボスのマスにあわせて調整
			Bounds bound = sprite.GetUntrimmedBounds();
			// Scaling to 1.2 happens only when neither dimension of the bounds equals F_SIZE.
			if (GamePlayManager.F_SIZE != bound.size.x && GamePlayManager.F_SIZE != bound.size.y)
			{
				sprite.scale = Vector3.one * 1.2f;
			}
		}
		else if (id == GameUtility.FieldObject.PoisonSwamp)
		{
			swampObj.SetActive (true);
			swampObj.transform.localPosition = new Vector3 (swampObj.transform.localPosition.x, swampObj.transform.localPosition.y, POISON_SWAMP_Z);
			sprite.gameObject.SetActive(false);

			AnimationController anim = swampObj.GetComponent<AnimationController>();
			if (anim != null) {
				// Resetting fadeTimer here starts FadeInAnimation on the next Update.
				fadeTimer = 0f;
				anim.SetAlpha (0f);
			}
		}
		else if (id == GameUtility.FieldObject.Lava)
		{
			lavaObj.SetActive (true);
			lavaObj.transform.localPosition = new Vector3 (lavaObj.transform.localPosition.x, lavaObj.transform.localPosition.y, POISON_SWAMP_Z);
			sprite.gameObject.SetActive (false);

			AnimationController anim = lavaObj.GetComponent<AnimationController>();
			if (anim != null) {
				fadeTimer = 0f;
				anim.SetAlpha (0f);
			}
		}
		else if (id == GameUtility.FieldObject.AroundAttack)
		{
			UnityUtility.Deactive(sprite.gameObject);
			UnityUtility.Deactive(spriteShadow.gameObject);
			if (AroundAttackerObj != null)
			{
				UnityUtility.Active(AroundAttackerObj);
				AroundAttackerController aroundAttacker = AroundAttackerObj.GetComponent<AroundAttackerController>();
				if (aroundAttacker != null)
				{
					aroundAttacker.Build(Param3);
				}
			}
		}

		lavaDamageTimes = _lavaDamageTimes;
		lavaDamageUid = _lavaDamageUid;
		// The effect is kept until StartShowEffect plays it, which follows only an animated Show.
		// PoisonSwamp gets its own effect type.
		showEffect = GameFactory.Instance.CreateEffect(
			(id == GameUtility.FieldObject.PoisonSwamp) ? GameEffect.PoisonMarsh : GameEffect.FieldObj);
		if (showEffect != null)
		{
			showEffect.transform.parent = showEffectRoot.transform;
			showEffect.transform.localPosition = Vector3.zero;
		}
		this.gameObject.SetActive(true);
		Show(false);
		isPause = false;
	}

	#region Component

	/// <summary>
	/// When animated, stoppers start transparent at their resting position, and swamp or lava
	/// floors are placed at POISON_SWAMP_Z. ShowAnimation then fades the object in, while
	/// StartShowEffect fires at 0.2 s, 0.1 s before the show animation ends. When not animated, the
	/// same positions are set at once at full opacity.
	/// </summary>
	public void Show(bool animated)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		if (animated)
		{
			if (IsStopperObj())
			{
				sprite.color = new Color(1f, 1f, 1f, 0f);
				if (id == GameUtility.FieldObject.AllStopper)
				{
					SpriteObj.transform.localPosition = new Vector3(0f, OffsetY, SKYSTONE_Z - col * 0.1f);
				}
				else if (id == GameUtility.FieldObject.Rock)
				{
					SpriteObj.transform.localPosition = new Vector3(0f, OffsetY, STONE_Z);
				}
				else
				{
					SpriteObj.transform.localPosition = new Vector3(0f, OffsetY, 0f);
				}
				if (spriteShadow != null)
				{
					spriteShadow.color = new Color(1f, 1f, 1f, 0f);
				}
			}
			else if (id == GameUtility.FieldObject.PoisonSwamp)
			{
				swampObj.transform.localPosition = new Vector3(0f, 0 ,POISON_SWAMP_Z);
			}
			else if (id == GameUtility.FieldObject.Lava)
			{
				lavaObj.transform.localPosition = new Vector3(0f, 0, POISON_SWAMP_Z);
			}
			animationTimer = 0.0f;
			isShowAnimation = true;

			this.Invoke("StartShowEffect", showAnimationTime - 0.1f);
		}
		else
		{
			if (IsStopperObj())
			{
				sprite.color = new Color(1f, 1f, 1f, 1f);
				if (id == GameUtility.FieldObject.AllStopper)
				{
					SpriteObj.transform.localPosition = new Vector3(0f, OffsetY, SKYSTONE_Z - col * 0.1f);
				}
				else if (id == GameUtility.FieldObject.Rock)
				{
					SpriteObj.transform.localPosition = new Vector3(0f, OffsetY, STONE_Z);
				}
				else
				{
					SpriteObj.transform.localPosition = new Vector3(0f, OffsetY, 0f);
				}
				if (spriteShadow != null)
				{
					spriteShadow.color = new Color(1f, 1f, 1f, 1f);
				}
			}
			else if (id == GameUtility.FieldObject.PoisonSwamp)
			{
				swampObj.transform.localPosition = new Vector3(0f, 0f ,POISON_SWAMP_Z);
			}
			else if (id == GameUtility.FieldObject.Lava)
			{
				lavaObj.transform.localPosition = new Vector3(0f, 0, POISON_SWAMP_Z);
			}
		}
	}

	/// <summary>
	/// Plays the stored effect once and then drops it, so a later animated Show plays no effect
	/// until Build creates a new one.
	/// </summary>
	private void StartShowEffect()
	{
		if (showEffect != null)
		{
			EffectController showEC = showEffect.GetComponent<EffectController>();
			showEC.Play();
			showEffect = null;
		}
	}

	/// <summary>
	/// An animated hide lets HideAnimation fade the object over animTime and destroy it afterwards;
	/// otherwise the object goes to GameFactory.DestroyFieldObj at once.
	/// </summary>
	public void Hide(bool animated, float animTime = DEF_HIDE_ANIM_TIME)
	{
		if (animated)
		{
			animationTimer = 0.0f;
			isHideAnimation = true;
			hideAnimationTime = animTime;
		}
		else
		{
			GameFactory.Instance.DestroyFieldObj(gameObject);
		}
	}

	// フィールドオブジェクトの位置場所
	int col = 0;	// 列
	/// <summary>
	/// Both are set by Build. col also sets the depth of AllStopper and FlyingStopper sprites.
	/// </summary>
	int row = 0;	// 行
	#endregion

	/// <summary>
	/// Receives the unit that stepped on the object and returns whether it counts as a hit for
	/// BootStomp.
	/// </summary>
	private delegate bool StompAct(UnitController targetUnit);

	/// <summary>
	/// Null until Build fills it; BootStomp treats a null array or a null entry as having no
	/// action.
	/// </summary>
	StompAct[] stompActions;
}
