/*
 * Holds multiplayer helpers and small nested data types for the main game controller. YellGoAction
 * plays the yell gauge effect, sends the yell for the battler root's users and can then save
 * resume data. InitMpPlayersHpPer registers two callbacks on the GamePlayManager singleton so that
 * it can ask for the player party's total HP and max HP through unitRoot, and UninitMpPlayersHpPer
 * clears them. CreateWeatherBg builds a weather background under the field root and stores its
 * animation there. The nested structs carry data for move icons, attack targets, queued skills and
 * tips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GameMainController : MonoBehaviour, IGameMain, IGameMainModuleHandler
{
	private static readonly string TAG = "GameMainController";

	//--------------------------------- const ------------------------------------------
	private static readonly WaitForSeconds GroupSepWait = new WaitForSeconds(0.33f);

	private static readonly WaitForSeconds AttachAfterWait = new WaitForSeconds(0.33f);

	/// <summary>
	/// Static, so one value is shared by every instance of the controller.
	/// </summary>
	private static UnitController pickupUnit = null;

	//--------------------------------- static ------------------------------------------
	private static int nRev = 0;

	//--------------------------------- struct ------------------------------------------
	private struct Vector2_
	{
		public float x;

		public float y;

		//--------------------------------- private field ------------------------------------------
		bool isEmpty;

		//--------------------------------- constants ------------------------------------------
		public static Vector2_ Zero
		{
			get
			{
				return new Vector2_(0f, 0f);
			}
		}

		/// <summary>
		/// Has the same coordinates as Zero but sets the flag, so a caller can tell an unset value
		/// from a real origin; the constructor and default(Vector2_) both leave the flag false.
		/// </summary>
		public static Vector2_ Empty
		{
			get
			{
				// Declared without an initializer, so every field must be assigned before the
				// struct is returned.
				Vector2_ empty;

				empty.x = 0f;
				empty.y = 0f;
				empty.isEmpty = true;

				return empty;
			}
		}

		//--------------------------------- properties ------------------------------------------
		public bool IsEmpty
		{
			get
			{
				return this.isEmpty;
			}
		}

		//--------------------------------- construct ------------------------------------------
		public Vector2_(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.isEmpty = false;
		}
	}

	//--------------------------------- public method ------------------------------------------
	public void YellGoAction(bool needResumeSave)
	{
		Vector3 posFieldT = this.fieldRoot.gameObject.transform.position;
		Vector3 posYellT = GamePlayManager.Instance.YellGauge.gameObject.gameObject.transform.position;

		// The gauge position is expressed relative to the field root and given a fixed z of 100;
		// for example, a field at (10, 20) and a gauge at (110, -30) give (100, -50, 100).
		Vector3 yellGaugeEndPosL = new Vector3(posYellT.x - posFieldT.x, posYellT.y - posFieldT.y, 100);
		// Uses a fixed x and y but takes the same z as the gauge end point.
		Vector3 centerGaugeEndPosL = new Vector3(180f, 400f, yellGaugeEndPosL.z);
		GamePlayManager.Instance.YellGauge.PlayYellEffect(true, yellGaugeEndPosL, centerGaugeEndPosL);

		GamePlayManager.Instance.SendYell(this.mpBattlerRoot.Users);
		// The resume save runs only after the yell has been sent, and only when the caller asks
		// for it.
		if(needResumeSave) this.ResumeSave(true);
	}

	public void SetBattlersColor(Color color)
	{
		this.mpBattlerRoot.SetBattlersColor(color);
	}

	//--------------------------------- private method ------------------------------------------
	private void InitMpPlayersHpPer()
	{
		// These delegates keep references to this instance, so UninitMpPlayersHpPer must clear
		// them when this controller is no longer in use.
		GamePlayManager.Instance.GetMpPlayersTotalHpCallback = GetMpPlayersTotalHp;

		GamePlayManager.Instance.GetMpPlayersTotalMapHpCallback = GetMpPlayersTotalMaxHp;
	}

	private void UninitMpPlayersHpPer()
	{
		GamePlayManager.Instance.GetMpPlayersTotalHpCallback = null;

		GamePlayManager.Instance.GetMpPlayersTotalMapHpCallback = null;
	}

	int GetMpPlayersTotalHp()
	{
		// The party total is cast to int to fit the callback's return type.
		return (int)unitRoot.GetPartyHp(GameUtility.UnitStand.Player, 0, 0, 0, 0);
	}

	int GetMpPlayersTotalMaxHp()
	{
		return (int)unitRoot.GetPartyMaxHp(GameUtility.UnitStand.Player, 0, 0, 0, 0);
	}

	public void CreateWeatherBg(int weather)
	{
		GameObject bg_set = MpFactory.Instance.GetWeatherBgSet(weather);
		// A null set means this weather has no background, and nothing is created.
		if(bg_set != null){
			GameObject bg_effects = GameObject.Instantiate(bg_set);
			if(bg_effects != null){
				AnimationController bg_anim = bg_effects.GetComponent<AnimationController>();
				// The component is added if the prefab lacks one, so the background can still be
				// played and stored in WeatherBg.
				if(bg_anim == null){
					bg_anim = bg_effects.AddComponent<AnimationController>();
				}
				if(bg_anim != null){
					// The layer is set on the whole instantiated hierarchy, and the position is
					// set after parenting so that it is local to the field root.
					GameUtility.ChangeLayersRecursively(bg_effects, "Game");
					bg_effects.transform.SetParent(this.fieldRoot.transform);
					bg_effects.transform.localPosition = new Vector3(0F, 0F, 50F);

					bg_anim.Play(null, null);
					this.fieldRoot.WeatherBg = bg_anim;
				}
				else{
					// Removes the instance so that an unusable background is not left in the
					// scene.
					GameObject.DestroyObject(bg_effects);
				}
			}
		}
	}

	//--------------------------- fortress ----
	//----------------------
	long GetFortressBossHp()
	{
		List<UnitController> enemyUnits = unitRoot.GetEnemyUnits(false, false);
		for(int i=0; i<enemyUnits.Count; ++i){
			// Returns the HP of the first enemy whose Id matches the fortress boss id, or -1 when
			// no enemy matches.
			if(enemyUnits[i].Id == (int)GamePlayManager.Instance.FortressBossMid){
				return enemyUnits[i].Hp;
			}
		}

		return -1;
	}

	//---------------------------- scene -----
	private enum GameScene
	{
		Init,
		Playing
	}

	//------------------------------- in game exec -------------------------------
	public struct HadesSkillQueueData
	{
		public int skill1;
		public int skill2;
		public UnitController unit;

		public HadesSkillQueueData(UnitController unit, int skill1, int skill2)
		{
			this.unit = unit;
			this.skill1 = skill1;
			this.skill2 = skill2;
		}
	}

	private delegate IEnumerator GameMainExecHandler(float delayTime);

	private enum StartTurnAction
	{
		/// <summary>
		/// The values are powers of two so they can be combined as flags; for example, StartTurn |
		/// TurnBuff gives 5.
		/// </summary>
		StartTurn = 1,
		TurnAnim = 2,
		TurnBuff = 4,
		TurnFailed = 8
	}


	//------------------------- move indicator --------------------------
	private struct StTargetIcon
	{
		public GameObject moveIcon;

		public UnitController attacker;

		public int atkCol;

		public int atkRow;

		public StTargetIcon(GameObject icon, UnitController atk, int col, int row)
		{
			this.moveIcon = icon;
			this.attacker = atk;
			this.atkCol = col;
			this.atkRow = row;
		}
	}


	private struct StAttackTarget
	{
		public UnitController unit;

		public int comboCount;

		public int unitCount;

		public int buffComboCount;

		public StAttackTarget(UnitController _unit, int _comboCount, int _buffComboCnt)
		{
			this.unit = _unit;
			this.comboCount = _comboCount;
			// Starts at 1 to count the single unit passed in.
			this.unitCount = 1;
			this.buffComboCount = _buffComboCnt;
		}
	}

	//---------------------------- fixed tips ------------------
	public struct FixedTips
	{
		public int did;
		public int fid;
		public string[] msg_tbl;
	}

	void CB_AbDL_Success()
	{ 
		// Success and error both clear the list, so it is empty whatever the download's outcome.
		this.ab_download_id_list.Clear();
	}
	void CB_AbDL_Error()
	{ 
		this.ab_download_id_list.Clear();
	}
}
//-ENDFILE- (GameMainController)

//------------------------------------ package end ------------------------------------
