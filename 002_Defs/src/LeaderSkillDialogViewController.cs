/*
 * Fills and shows a leader-skill info panel for one side of the battle. Show picks a background
 * sprite and a leader skill from stand and the friend flag. It then shows a revive count, a count
 * of turns until activation, or neither, and last sets the title and comment text. Hide only
 * deactivates the panel. Awake must run before Show, because Show uses the text and sprite
 * components cached there.
 */
using UnityEngine;

public class LeaderSkillDialogViewController : MonoBehaviour
{
	private void Awake()
	{
		this.bgSprite = this.bgObject.GetComponent<tk2dSlicedSprite>();
		this.title = this.titleObject.GetComponent<UIShadowTextController>();
		this.comment = this.commentObject.GetComponent<UIShadowTextController>();
		this.turnText = this.turnObject.GetComponentInChildren<tk2dTextMesh>();
		// reviveObject is optional; when it is not assigned, reviveText stays null and Show skips
		// the revive count.
		this.reviveText = ((!(this.reviveObject != null)) ? null : this.reviveObject.GetComponentInChildren<tk2dTextMesh>());
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Show(int index, GameUnitModel model, bool isFriend)
	{
		// While the panel is visible, a repeat call with the same friend flag returns at once, so
		// the texts and counts are not refreshed; a call with the other flag rebuilds the panel.
		if (base.gameObject.activeSelf && this.showedFriend == isFriend)
		{
			return;
		}
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		this.showedFriend = isFriend;
		LeaderSkillMasterModel leaderSkillMasterModel;
		if (isFriend)
		{
			this.bgSprite.spriteId = this.bgSprite.GetSpriteIdByName((!UnityUtility.isPlayer(this.stand)) ? "lskill_wbase04" : "lskill_wbase02");
			// Only the player side has a friend leader skill; for any other stand the model is
			// null, which later hides both counters and blanks both texts.
			leaderSkillMasterModel = ((!UnityUtility.isPlayer(this.stand)) ? null : LeaderSkillHelper.GetPlayerFriendLeaderSkill());
		}
		else
		{
			this.bgSprite.spriteId = this.bgSprite.GetSpriteIdByName((!UnityUtility.isPlayer(this.stand)) ? "lskill_wbase03" : "lskill_wbase");
			leaderSkillMasterModel = ((!UnityUtility.isPlayer(this.stand)) ? LeaderSkillHelper.GetEnemyLeaderSkill() : LeaderSkillHelper.GetPlayerLeaderSkill());
		}
		// A revive skill in any of the three type slots replaces the turn counter with the
		// remaining revive count.
		if (leaderSkillMasterModel != null && (leaderSkillMasterModel.type1 == BuffType.AutoRevive || leaderSkillMasterModel.type2 == BuffType.AutoRevive || leaderSkillMasterModel.type3 == BuffType.AutoRevive))
		{
			UnityUtility.Deactive(this.turnObject);
			if (this.reviveObject != null)
			{
				UnityUtility.Active(this.reviveObject);
			}
			if (this.reviveText != null)
			{
				if (UnityUtility.isPlayer(this.stand))
				{
					this.reviveText.text = UnityUtility.NumString((!isFriend) ? model.RevivalRemain : model.RevivalRemainF);
				}
				else
				{
					this.reviveText.text = UnityUtility.NumString(model.RevivalRemain);
				}
				this.reviveText.Commit();
			}
		}
		else if (leaderSkillMasterModel == null || (leaderSkillMasterModel.ivl1 < 1 && leaderSkillMasterModel.ivl2 < 1 && leaderSkillMasterModel.ivl3 < 1))
		{
			// Either there is no skill or no slot has a positive interval, so neither counter is
			// shown.
			UnityUtility.Deactive(this.turnObject);
			if (this.reviveObject != null)
			{
				UnityUtility.Deactive(this.reviveObject);
			}
		}
		else
		{
			if (this.reviveObject != null)
			{
				UnityUtility.Deactive(this.reviveObject);
			}
			int intervalSlot = 0;
			int remainTurn = 0;
			PlayerModel playerModel = (!UnityUtility.isPlayer(this.stand)) ? GamePlayManager.Instance.Enemy : GamePlayManager.Instance.Player;
			// Slots are checked 3, 2, 1, so the lowest-numbered slot with a positive interval
			// wins. Example: ivl1 = 0, ivl2 = 3, ivl3 = 5 gives slot 2 and the model's second
			// interval counter.
			if (leaderSkillMasterModel.ivl3 > 0)
			{
				intervalSlot = 3;
				remainTurn = ((!isFriend) ? playerModel.LeaderSkillInterval3 : playerModel.FriendLeaderSkillInterval3);
			}
			if (leaderSkillMasterModel.ivl2 > 0)
			{
				intervalSlot = 2;
				remainTurn = ((!isFriend) ? playerModel.LeaderSkillInterval2 : playerModel.FriendLeaderSkillInterval2);
			}
			if (leaderSkillMasterModel.ivl1 > 0)
			{
				intervalSlot = 1;
				remainTurn = ((!isFriend) ? playerModel.LeaderSkillInterval : playerModel.FriendLeaderSkillInterval);
			}
			this.turnObject.SetActive(true);
			// A stored count of 0 is shown as that slot's full interval plus one; with ivl2 = 3
			// the panel reads 4.
			if (remainTurn == 0)
			{
				switch (intervalSlot)
				{
				case 2:
					remainTurn = leaderSkillMasterModel.ivl2 + 1;
					break;
				case 3:
					remainTurn = leaderSkillMasterModel.ivl3 + 1;
					break;
				default:
					remainTurn = leaderSkillMasterModel.ivl1 + 1;
					break;
				}
			}
			// When the enemy moves first, its displayed count is one higher.
			if (UnityUtility.isEnemy(this.stand) && GamePlayManager.Instance.IsEnemyFirstTurn)
			{
				remainTurn++;
			}
			if (this.turnText != null)
			{
				this.turnText.text = UnityUtility.NumString(remainTurn);
				this.turnText.Commit();
			}
		}
		if (leaderSkillMasterModel != null)
		{
			this.title.Text = leaderSkillMasterModel.name;
			this.comment.Text = leaderSkillMasterModel.Comment;
		}
		else
		{
			this.title.Text = string.Empty;
			this.comment.Text = string.Empty;
		}
	}

	public void Hide()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		base.gameObject.SetActive(false);
	}

	private void SetComment(string msg)
	{
		this.comment.Text = msg;
	}

	public GameObject bgObject;

	private tk2dSlicedSprite bgSprite;

	public GameObject titleObject;

	private UIShadowTextController title;

	public GameObject commentObject;

	private UIShadowTextController comment;

	public GameObject turnObject;

	private tk2dTextMesh turnText;

	public GameObject reviveObject;

	private tk2dTextMesh reviveText;

	public GameUtility.UnitStand stand;

	/// <summary>
	/// Friend flag from the last Show call, compared by the early return at the top of Show.
	/// </summary>
	private bool showedFriend;

	private readonly string TAG = "SkillDialogViewController";
}
