/*
 * Older field-item view built from a crystal object and a name label. Build looks the master entry
 * up by id and hides the object, and Show resets the crystal and sets the label text from the aim.
 * Update then runs the idle animation each frame until Hide switches to a 0.3-second
 * shrink-and-spin that ends by destroying the object through the factory. The idle and hide
 * animations never run in the same frame, as both check isHideAnimation.
 */
using UnityEngine;

/// <summary>
/// バトルシーンのフィールドアイテム.
/// </summary>
public class FieldItemController_old : MonoBehaviour
{
	/// <summary>クリスタルオブジェクト.</summary>
	public GameObject cristal;
	/// <summary>名前オブジェクト.</summary>
	public GameObject nameObj;

	/// <summary>マスタモデル.</summary>
	FieldItemMasterModel model;
	/// <summary>名前テキスト.</summary>
	tk2dTextMesh nameText;
	/// <summary>クリスタル座標初期値.</summary>
	Vector3 cristalDefPos;
	/// <summary>クリスタルスケール初期値.</summary>
	Vector3 cristalDefScale;
	/// <summary>名前スケール初期値.</summary>
	Vector3 nameDefScale;
	/// <summary>残りターン数 + 更新.</summary>
	int restTurn = 0;

	// テキストの色変アニメ.
	//-----------------------
	int textColorAnimStateNum = 6;
	/// <summary>
	/// Index of the current colour phase, 0 to 5; each phase lasts textColorAnimationTime, so a
	/// full cycle of six phases takes 0.6 seconds.
	/// </summary>
	int textColorAnimState = 0;
	float textColorAnimationTimer = 0;
	float textColorAnimationTime = 0.1f;

	/// <summary>IDを取得する.</summary>
	public int Id
	{
		get { return this.model.id; }
	}

	/// <summary>残りターン数.</summary>
	public int RestTurn
	{
		get { return this.restTurn; }
		private set
		{
			// Clamped at zero: with RestTurn 0, DecTurn sets -1 and the setter stores 0.
			restTurn = value;
			if (restTurn < 0)
			{
				restTurn = 0;
			}
		}
	}

	/// <summary>初期ターン数.</summary>
	public static readonly int RestTurnMax = 3;

	/// <summary>
	/// Durations in seconds of one vertical bob cycle, one full spin, and the hide shrink.
	/// </summary>
	readonly float idleTransAnimationTime = 1.4f;
	readonly float idleRoleAnimationTime = 3f;
	readonly float hideAnimationTime = 0.3f;

	float idleTransAnimationTimer = 0;
	float idleRoleAnimationTimer = 0;
	bool initFlg = false;

	bool isHideAnimation = false;
	float hideAnimationTimer = 0;

	#region Mono
	void Awake()
	{
		this.nameText = this.nameObj.GetComponent<tk2dTextMesh>();
		// Default transform values are captured once here; Show and the animations return the
		// crystal and label to them.
		this.cristalDefPos = this.cristal.transform.localPosition;
		this.cristalDefScale = this.cristal.transform.localScale;
		this.nameDefScale = this.nameText.scale;
	}

	void Start()
	{

	}

	void Update()
	{
		if (this.initFlg)
		{
			this.initFlg = false;
		}

		float dt = Time.deltaTime;

		this.IdleAnimation(dt);
		this.HideAnimation(dt);
	}

	void IdleAnimation(float deltaTime)
	{
		if (this.isHideAnimation)	return;

		this.idleTransAnimationTimer += deltaTime;
		this.idleRoleAnimationTimer += deltaTime;
		this.textColorAnimationTimer += deltaTime;

		// Spin: the Y angle grows from 0 to 360 degrees over 3 seconds, e.g. 1.5 s gives 180
		// degrees, then the timer resets and the rotation snaps back to zero.
		if (this.idleRoleAnimationTimer < this.idleRoleAnimationTime)
		{
			// ゆっくり左右に反転するアニメ
			float rad = 360 * (this.idleRoleAnimationTimer / this.idleRoleAnimationTime);
			this.cristal.transform.localRotation = Quaternion.Euler(new Vector3(0, rad, 0));
		}
		else
		{
			this.cristal.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
			this.idleRoleAnimationTimer = 0.0f;
		}

		// Bob: the offset is 5 * sin(360 * t / 1.4) degrees, peaking at +5 at t = 0.35 s and -5 at
		// t = 1.05 s around the default position.
		if (this.idleTransAnimationTimer < this.idleTransAnimationTime)
		{
			// ゆっくり上下浮遊するアニメ
			float trans = Mathf.Sin(360 * (this.idleTransAnimationTimer / this.idleTransAnimationTime) * Mathf.Deg2Rad) * 5;
			this.cristal.transform.localPosition = new Vector3(
				this.cristalDefPos.x,
				this.cristalDefPos.y + trans,
				this.cristalDefPos.z);
		}
		else
		{
			this.cristal.transform.localPosition = this.cristalDefPos;
			this.idleTransAnimationTimer = 0.0f;
		}

		if (this.textColorAnimationTimer < this.textColorAnimationTime)
		{
			// テキストの色変
			float c = Mathf.Clamp(this.textColorAnimationTimer / this.textColorAnimationTime, 0, 1f);
			Color col = Color.white;
			// Each phase ramps one channel linearly, walking the hue from red through yellow,
			// green, cyan, blue and magenta back to red.
			switch (this.textColorAnimState)
			{
			case 0:		col = new Color(1, c, 0, 1f); break;
			case 1:		col = new Color(1 - c, 1, 0, 1f); break;
			case 2:		col = new Color(0, 1, c, 1f); break;
			case 3:		col = new Color(0, 1 - c, 1, 1f); break;
			case 4:		col = new Color(c, 0, 1, 1f); break;
			case 5:		col = new Color(1, 0, 1 - c, 1f); break;
			}
			this.nameText.color = col;
			this.nameText.Commit();
		}
		else
		{
			// On the frame a phase ends the colour is not written; only the phase index advances,
			// wrapping from 5 to 0.
			if ((++this.textColorAnimState) >= this.textColorAnimStateNum)
				this.textColorAnimState = 0;
			this.textColorAnimationTimer = 0;
		}
	}

	void HideAnimation(float deltaTime)
	{
		if ( ! this.isHideAnimation )	return;

		this.hideAnimationTimer += deltaTime;

		// Eased progress sin(90 * t / 0.3) drives both scale, 1 down to 0, and spin, 0 to 360
		// degrees; at t = 0.15 s it is about 0.71, giving a scale of about 0.29.
		if (this.hideAnimationTimer < this.hideAnimationTime)
		{
			float rad = Mathf.Sin(90 * (this.hideAnimationTimer / this.hideAnimationTime) * Mathf.Deg2Rad);
			float sca = Mathf.Lerp(1.0f, 0.0f, rad);
			float rot = Mathf.Lerp(0.0f, 360f, rad);
			this.cristal.transform.localRotation = Quaternion.Euler(new Vector3(0, rot, 0));
			this.cristal.transform.localScale = this.cristalDefScale * sca;
			this.nameText.scale = this.nameDefScale * sca;
		}
		else
		{
			// The model is dropped before destruction, so Id cannot be read after the hide ends.
			this.isHideAnimation = false;
			this.model = null;
			GameFactory.Instance.DestroyFieldItem(this.gameObject);
		}
	}
	#endregion

	public void StartIdleAnimation()
	{
	}

	public void Build(int id, int restTurn)
	{
		FieldItemMasterModel model = MasterManager.Instance.GetFieldItem(id);

		this.model = model;
		this.initFlg = true;
		// Written to the field directly, so a negative value is not clamped here.
		this.restTurn = restTurn;

		this.gameObject.SetActive(false);
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
		this.cristal.transform.localPosition = this.cristalDefPos;
		this.cristal.transform.localScale = this.cristalDefScale;

		// 手段によるアイコン表示.
		string[] str = new string[] {
			StringUtility.Game.FieldItem.ATKUP,      // ATKUP
			StringUtility.Game.FieldItem.DEFUP,      // DEFUP
			StringUtility.Game.FieldItem.MOVUP,      // MOVUP
			StringUtility.Game.FieldItem.CRIUP,      // CRIUP
			StringUtility.Game.FieldItem.DODUP,      // DODUP
			string.Empty,      // SPEUP,
			string.Empty,      // RANUP
			StringUtility.Game.FieldItem.AWK_ATKUP,      // AWK_ATKUP
			StringUtility.Game.FieldItem.AWK_SHIELD,      // AWK_SHIELD
			string.Empty,      // AWK_RECOVERY
			string.Empty,      // AWK_SKILLTURN
			string.Empty,      // AWK_BREAK
			string.Empty,      // ADD_ATK
		};

		// The text is picked by the aim's integer value, so the array order must follow the
		// FieldItemAim order.
		this.nameText.text = str[(int)this.model.aim];
		this.nameText.scale = this.nameDefScale;
		// The label starts red, the same colour phase 0 produces at c = 0.
		this.nameText.color = Color.red;
		this.nameText.Commit();

		this.idleTransAnimationTimer = 0.0f;
		this.idleRoleAnimationTimer = 0.0f;
	}

	/// <summary>ターン数を減らす.</summary>
	public void DecTurn()
	{
		this.RestTurn --;
	}

	/// <summary>フィールドからアイテムを削除する.</summary>
	public void Hide()
	{
		// Starts the hide; resetting the timer makes a repeated call restart the shrink from full
		// size.
		this.hideAnimationTimer = 0.0f;
		this.isHideAnimation = true;
	}
}
