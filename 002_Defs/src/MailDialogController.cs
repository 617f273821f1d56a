/*
 * Fills a mail detail dialog from a MailModel and its AdminDetailMsgData, and picks one layout by
 * the first matching mail flag: login bonus, GVM reward, reward, dungeon, detail message, gacha,
 * or plain mail. Awake caches components. A caller then runs Setup, which fills the labels and
 * reward slots, chooses a one- or two-button row, shows or hides the received notice and, for
 * detail and plain mails, stretches the background sprites to fit the text. Start reads the mail
 * and detail data again to fit a dungeon mail's text and start its stage icon, so Setup must be
 * called before Unity runs Start.
 */
using System;
using UnityEngine;

public class MailDialogController : UIDialogViewController
{
	[SerializeField]
	private GameObject titleTextObj;

	private UIShadowTextController titleText;

	[SerializeField]
	private GameObject receivedObj;

	private tk2dTextMesh receivedLabel;

	[SerializeField]
	private GameObject[] ButtonObjects;

	[SerializeField]
	public GameObject normalRoot;

	[SerializeField]
	private GameObject normalExplainLabelObj;

	private tk2dTextMesh normalExplainLabel;

	[SerializeField]
	private GameObject rewardRoot;

	[SerializeField]
	private GameObject gradeSpriteObj;

	[SerializeField]
	private GameObject rewardTitleLabelObj;

	private tk2dTextMesh rewardTitleLabel;

	[SerializeField]
	private GameObject rewardExplainLabelObj;

	private tk2dTextMesh rewardExplainLabel;

	[SerializeField]
	public GameObject rewardItemRoot;

	[SerializeField]
	private GameObject[] rewardSlotsObj;

	private RewardSlotItemController[] rewardSlots;

	[SerializeField]
	private GameObject dungeonRoot;

	[SerializeField]
	private tk2dTextMesh dungeonExplain;

	[SerializeField]
	private tk2dSpriteAnimator dungeonIconAnim;

	[SerializeField]
	private GameObject baseObj;

	private tk2dSlicedSprite baseSprite;

	[SerializeField]
	private GameObject base2Obj;

	private tk2dSlicedSprite base2Sprite;

	[SerializeField]
	private GameObject[] upperObjs;

	[SerializeField]
	private GameObject[] lowerObjs;

	/// <summary>
	/// Set by Setup and read again in Start and by every branch of Setup.
	/// </summary>
	private MailModel mail;

	private AdminDetailMsgData detailMsgData;

	/// <summary>
	/// The dialog's own elastic controller. Start and the detail-message branch grow or shrink the
	/// dialog height through AddY.
	/// </summary>
	private UIElasticController elasticCtr;

	private void Awake()
	{
		this.titleText = this.titleTextObj.GetComponent<UIShadowTextController>();
		this.receivedLabel = this.receivedObj.GetComponent<tk2dTextMesh>();
		this.baseSprite = this.baseObj.GetComponent<tk2dSlicedSprite>();
		this.base2Sprite = this.base2Obj.GetComponent<tk2dSlicedSprite>();
		this.elasticCtr = base.GetComponent<UIElasticController>();
	}

	protected override void Start()
	{
		base.Start();
		// Dungeon mails are sized here from the text Setup put in dungeonExplain. Example: text
		// 100 units tall against the 60-unit base gives delta 40, so the dialog grows by 40 and
		// the stage icon moves down by the full 100.
		if (this.mail.ContainsDungeon)
		{
			float textHeight = Mathf.Abs(this.dungeonExplain.GetCustomMeshDimensionsForString(this.dungeonExplain.text).y);
			float baseHeight = 60f;
			float delta = textHeight - baseHeight;
			this.elasticCtr.AddY(delta);
			this.dungeonIconAnim.gameObject.transform.AddLocalPositionY(-textHeight);
			// The dungeon is looked up by the detail data's primary bonus id, and the icon
			// animation is built from its stage icon id and icon name before it plays.
			int primaryBonusId = this.detailMsgData.PrimaryBonusId;
			DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(primaryBonusId, false);
			CommonFactory.Instance.SetStageIconAnimation(this.dungeonIconAnim, dungeon.stageIconId, dungeon.IconName);
			this.dungeonIconAnim.Play();
		}
	}

	/// <summary>
	/// Branches are checked in order and only the first matching flag fills the body. The button
	/// row, the received notice and the background resize are then decided separately after the
	/// branch.
	/// </summary>
	public void Setup(MailModel mail_, AdminDetailMsgData detailMsgData_)
	{
		this.mail = mail_;
		this.detailMsgData = detailMsgData_;
		this.titleText.Text = StringUtility.Mail.GetTitle(this.mail.mail.type, this.mail.mail.title);
		// Login bonuses show exactly one reward. slotCount is fixed at 1, so only the first slot
		// is active, and it gets the mail's own bonus id and count, with the reward type derived
		// from that bonus id.
		if (this.mail.IsLoginBonus)
		{
			if (this.normalRoot != null)
			{
				this.normalRoot.SetActive(false);
			}
			this.rewardTitleLabel = this.rewardTitleLabelObj.GetComponent<tk2dTextMesh>();
			this.rewardTitleLabel.text = this.mail.mail.title;
			this.rewardTitleLabel.Commit();
			this.rewardSlots = new RewardSlotItemController[this.rewardSlotsObj.Length];
			int slotCount = 1;
			for (int i = 0; i < this.rewardSlotsObj.Length; i++)
			{
				this.rewardSlots[i] = this.rewardSlotsObj[i].GetComponent<RewardSlotItemController>();
				if (i >= slotCount)
				{
					UnityUtility.Deactive(this.rewardSlots[i].gameObject);
				}
				else
				{
					UnityUtility.Active(this.rewardSlots[i].gameObject);
				}
			}
			int index = 0;
			this.rewardSlots[0].Setup(GameUtility.BonusTypeToRewardType(this.mail.mail.bonusId), this.mail.mail.bonusId, this.mail.mail.cnt, index, null, 0, 0, 0);
			// With one slot, x = 40 * (5 - 1) = 160. Each extra slot would cut the offset by 40,
			// down to 0 at five slots.
			if (slotCount <= 5)
			{
				this.rewardItemRoot.transform.localPosition = new Vector3(40f * (5 - slotCount), 0f, 0f);
			}
			this.rewardExplainLabel = this.rewardExplainLabelObj.GetComponent<tk2dTextMesh>();
			this.rewardExplainLabel.text = StringUtility.Mail.GetBody(this.mail.mail.type, this.mail.mail.msg);
			this.rewardExplainLabel.Commit();
			this.gradeSpriteObj.SetActive(false);
		}
		else if (this.mail.IsGvmReward)
		{
			if (this.normalRoot != null)
			{
				this.normalRoot.SetActive(false);
			}
			this.rewardTitleLabel = this.rewardTitleLabelObj.GetComponent<tk2dTextMesh>();
			this.rewardTitleLabel.text = string.Format(StringUtility.MAIL_GVM_REWARD_TITLE, this.mail.mail.title);
			this.rewardTitleLabel.Commit();
			MailGvmRewardData gvmReward = this.mail.GvmReward;
			this.rewardSlots = new RewardSlotItemController[this.rewardSlotsObj.Length];
			int count = gvmReward.Count;
			for (int j = 0; j < this.rewardSlotsObj.Length; j++)
			{
				this.rewardSlots[j] = this.rewardSlotsObj[j].GetComponent<RewardSlotItemController>();
			}
			this.rewardSlots[0].Setup((GameUtility.RewardType)gvmReward.re1Type, gvmReward.re1Id, gvmReward.re1Cnt, gvmReward.re1Opt, null, 0, 0, 0);
			this.rewardSlots[1].Setup((GameUtility.RewardType)gvmReward.re2Type, gvmReward.re2Id, gvmReward.re2Cnt, gvmReward.re2Opt, null, 0, 0, 0);
			this.rewardSlots[2].Setup((GameUtility.RewardType)gvmReward.re3Type, gvmReward.re3Id, gvmReward.re3Cnt, gvmReward.re3Opt, null, 0, 0, 0);
			this.rewardSlots[3].Setup((GameUtility.RewardType)gvmReward.re4Type, gvmReward.re4Id, gvmReward.re4Cnt, gvmReward.re4Opt, null, 0, 0, 0);
			this.rewardSlots[4].Setup((GameUtility.RewardType)gvmReward.re5Type, gvmReward.re5Id, gvmReward.re5Cnt, gvmReward.re5Opt, null, 0, 0, 0);
			this.rewardSlots[5].Setup((GameUtility.RewardType)gvmReward.re6Type, gvmReward.re6Id, gvmReward.re6Cnt, gvmReward.re6Opt, null, 0, 0, 0);
			this.rewardSlots[6].Setup((GameUtility.RewardType)gvmReward.re7Type, gvmReward.re7Id, gvmReward.re7Cnt, gvmReward.re7Opt, null, 0, 0, 0);
			this.rewardSlots[7].Setup((GameUtility.RewardType)gvmReward.re8Type, gvmReward.re8Id, gvmReward.re8Cnt, gvmReward.re8Opt, null, 0, 0, 0);
			this.rewardSlots[8].Setup((GameUtility.RewardType)gvmReward.re9Type, gvmReward.re9Id, gvmReward.re9Cnt, gvmReward.re9Opt, null, 0, 0, 0);
			this.rewardSlots[9].Setup((GameUtility.RewardType)gvmReward.re10Type, gvmReward.re10Id, gvmReward.re10Cnt, gvmReward.re10Opt, null, 0, 0, 0);
			// Count only drives the row offset. For example, 3 rewards give x = 80, and the row
			// also drops 40 on y; above five rewards it stays where it is.
			if (gvmReward.Count <= 5)
			{
				this.rewardItemRoot.transform.localPosition = new Vector3(40f * (5 - count), -40f, 0f);
			}
			this.rewardExplainLabel = this.rewardExplainLabelObj.GetComponent<tk2dTextMesh>();
			this.rewardExplainLabel.text = StringUtility.Mail.GetBody(this.mail.mail.type, string.Empty);
			this.rewardExplainLabel.Commit();
		}
		else if (this.mail.IsReward)
		{
			this.normalRoot.SetActive(false);
			if (this.mail.mail.type == 2)
			{
				this.rewardTitleLabelObj.SetActive(false);
				tk2dSprite gradeSprite = this.gradeSpriteObj.GetComponent<tk2dSprite>();
				gradeSprite.spriteId = gradeSprite.GetSpriteIdByName(SpriteNameHelper.GetBattleClass(this.mail.mail.bonusId));
			}
			else if (this.mail.mail.type == 3)
			{
				this.rewardTitleLabel = this.rewardTitleLabelObj.GetComponent<tk2dTextMesh>();
				this.rewardTitleLabel.text = string.Format(StringUtility.MAIL_REWARD_GUILD, this.mail.mail.bonusId);
				this.rewardTitleLabel.Commit();
				this.gradeSpriteObj.SetActive(false);
			}
			else if (this.mail.mail.type == 4)
			{
				this.rewardTitleLabel = this.rewardTitleLabelObj.GetComponent<tk2dTextMesh>();
				this.rewardTitleLabel.text = string.Format(StringUtility.MAIL_REWARD_RANKING, this.mail.mail.bonusId);
				this.rewardTitleLabel.Commit();
				this.gradeSpriteObj.SetActive(false);
			}
			// Only the first five slots are filled here, and the offset is applied for every
			// Count: 2 rewards give x = 120, 5 give 0.
			MailClassRewardData classReward = this.mail.ClassReward;
			this.rewardSlots = new RewardSlotItemController[this.rewardSlotsObj.Length];
			int count = classReward.Count;
			for (int k = 0; k < this.rewardSlotsObj.Length; k++)
			{
				this.rewardSlots[k] = this.rewardSlotsObj[k].GetComponent<RewardSlotItemController>();
			}
			this.rewardSlots[0].Setup((GameUtility.RewardType)classReward.re1Type, classReward.re1Id, classReward.re1Cnt, classReward.re1Opt, null, 0, 0, 0);
			this.rewardSlots[1].Setup((GameUtility.RewardType)classReward.re2Type, classReward.re2Id, classReward.re2Cnt, classReward.re2Opt, null, 0, 0, 0);
			this.rewardSlots[2].Setup((GameUtility.RewardType)classReward.re3Type, classReward.re3Id, classReward.re3Cnt, classReward.re3Opt, null, 0, 0, 0);
			this.rewardSlots[3].Setup((GameUtility.RewardType)classReward.re4Type, classReward.re4Id, classReward.re4Cnt, classReward.re4Opt, null, 0, 0, 0);
			this.rewardSlots[4].Setup((GameUtility.RewardType)classReward.re5Type, classReward.re5Id, classReward.re5Cnt, classReward.re5Opt, null, 0, 0, 0);
			this.rewardItemRoot.transform.localPosition = new Vector3(40f * (5 - count), 0f, 0f);
			this.rewardExplainLabel = this.rewardExplainLabelObj.GetComponent<tk2dTextMesh>();
			this.rewardExplainLabel.text = StringUtility.Mail.GetBody(this.mail.mail.type, string.Empty);
			this.rewardExplainLabel.Commit();
		}
		else if (this.mail.ContainsDungeon)
		{
			if (this.normalRoot != null)
			{
				UnityUtility.Deactive(this.normalRoot);
			}
			if (this.rewardRoot != null)
			{
				UnityUtility.Deactive(this.rewardRoot);
			}
			this.dungeonRoot.SetActive(true);
			UnityUtility.SetText(this.dungeonExplain, this.detailMsgData.msg);
		}
		else if (this.mail.IsDetailMsg)
		{
			UnityUtility.Deactive(this.gradeSpriteObj);
			if (this.normalRoot != null)
			{
				UnityUtility.Deactive(this.normalRoot);
			}
			try
			{
				int presentCount = this.detailMsgData.PresentCount;
				this.rewardSlots = new RewardSlotItemController[this.rewardSlotsObj.Length];
				for (int l = 0; l < this.rewardSlotsObj.Length; l++)
				{
					if (l < presentCount)
					{
						this.rewardSlots[l] = this.rewardSlotsObj[l].GetComponent<RewardSlotItemController>();
						this.rewardSlots[l].SetupWithGachaAssetId((GameUtility.RewardType)this.detailMsgData.presents[l].type, this.detailMsgData.presents[l].id, this.detailMsgData.presents[l].aid, this.detailMsgData.presents[l].cnt, this.detailMsgData.presents[l].monSlv, this.detailMsgData.presents[l].badges, this.detailMsgData.presents[l].monLv, this.detailMsgData.presents[l].sub1Attr, this.detailMsgData.presents[l].sub2Attr);
					}
					else
					{
						this.rewardSlots[l] = this.rewardSlotsObj[l].GetComponent<RewardSlotItemController>();
						this.rewardSlots[l].Setup(GameUtility.RewardType.None, 0, 0, 0, null, 0, 0, 0);
					}
				}
				// No presents shrink the dialog by 120. One to five presents shift the row, e.g. 2
				// give x = 120 and y = -40. More than five leave it in place.
				if (presentCount == 0)
				{
					this.elasticCtr.AddY(-120f);
				}
				else if (presentCount <= 5)
				{
					this.rewardItemRoot.transform.localPosition = new Vector3(40f * (5 - presentCount), -40f, 0f);
				}
				this.rewardTitleLabel = this.rewardTitleLabelObj.GetComponent<tk2dTextMesh>();
				// The detail message goes into the title label, which the resize step after the
				// branches measures.
				this.rewardTitleLabel.text = this.detailMsgData.msg;
				this.rewardTitleLabel.Commit();
				this.rewardExplainLabel = this.rewardExplainLabelObj.GetComponent<tk2dTextMesh>();
				// Types 20, 21 and 22 get a fixed coop bonus explanation. The label moves down 30
				// and the dialog grows by the label's measured height. Every other type gets an
				// empty explanation.
				if (this.mail.mail.type == 20 || this.mail.mail.type == 21 || this.mail.mail.type == 22)
				{
					switch (this.mail.mail.type)
					{
					case 20:
						this.rewardExplainLabel.text = StringUtility.Mail.ReceiveCoopCpBonus;
						break;
					case 21:
						this.rewardExplainLabel.text = StringUtility.Mail.ReceiveCoopTreasureBonus;
						break;
					case 22:
						this.rewardExplainLabel.text = StringUtility.Mail.ReceiveCoopClearBonus;
						break;
					}
					this.rewardExplainLabelObj.transform.AddLocalPositionY(-30f);
					float delta = Mathf.Abs(this.rewardExplainLabel.GetCustomMeshDimensionsForString(this.rewardExplainLabel.text).y);
					this.elasticCtr.AddY(delta);
				}
				else
				{
					this.rewardExplainLabel.text = string.Empty;
				}
				this.rewardExplainLabel.Commit();
			}
			catch (Exception)
			{
			}
		}
		else if (this.mail.IsGacha)
		{
			this.rewardRoot.SetActive(false);
			this.normalExplainLabel = this.normalExplainLabelObj.GetComponent<tk2dTextMesh>();
			this.normalExplainLabel.text = "Fix me";
			this.normalExplainLabel.Commit();
		}
		else
		{
			// Plain mails hide the reward layout and put the body, built from type and message, in
			// the normal label that the resize step measures.
			this.rewardRoot.SetActive(false);
			this.normalExplainLabel = this.normalExplainLabelObj.GetComponent<tk2dTextMesh>();
			this.normalExplainLabel.text = StringUtility.Mail.GetBody(this.mail.mail.type, this.mail.mail.msg);
			this.normalExplainLabel.Commit();
		}
		// Type 11 with a URI in the detail data gets access and back buttons. An unclaimed bonus
		// gets receive and cancel. Everything else, including a bonus already received, gets a
		// single confirm button.
		if (mail.mail.type == 11 && detailMsgData.HasUri())
		{
			SetupDouble(StringUtility.ACCESS, StringUtility.BACK);
		}
		else if (this.mail.HasBonus && !this.mail.HasReceived)
		{
			this.SetupDouble(StringUtility.MAIL_REWARD_GET, StringUtility.CANCEL);
		}
		else
		{
			this.SetupSingle(StringUtility.CONFIRM);
		}
		// The received notice shows only for a bonus already taken. It reads expired when Expired
		// is set and received otherwise.
		if (this.mail.HasBonus)
		{
			if (this.mail.HasReceived)
			{
				this.receivedObj.SetActive(true);
				if (this.mail.Expired)
				{
					this.receivedLabel.text = StringUtility.MAIL_REWARD_NOTICE_EXPIRED;
				}
				else
				{
					this.receivedLabel.text = StringUtility.MAIL_REWARD_NOTICE_RECEIVED;
				}
				this.receivedLabel.Commit();
			}
			else
			{
				this.receivedObj.SetActive(false);
			}
		}
		else
		{
			this.receivedObj.SetActive(false);
		}
		// Background stretching applies only to the detail-message and plain layouts, because
		// those are the branches that fill the labels measured here.
		if (!this.mail.IsReward && !this.mail.IsGvmReward && !this.mail.IsLoginBonus && !this.mail.IsGacha && !this.mail.ContainsDungeon)
		{
			if (this.mail.IsDetailMsg)
			{
				// Line height is taken from a single W. The detail layout allows two lines before
				// growing: a title 5 lines tall gives lineCount 3 and a growth of three line
				// heights, while a one-line title gives -1 and shrinks the sprites.
				float lineHeight = this.rewardTitleLabel.GetEstimatedMeshBoundsForString("W").size.y;
				Vector2 textSize = this.rewardTitleLabel.GetEstimatedMeshBoundsForString(this.rewardTitleLabel.FormatText(this.rewardTitleLabel.text)).size;
				float lineCount = textSize.y / lineHeight;
				lineCount -= 2f;
				float growth = lineHeight * lineCount;
				// Half the growth goes up (upper objects, base2, the title) and half goes down
				// (lower objects, reward root), so the added space splits evenly around the
				// middle.
				float halfGrowth = growth / 2f;
				this.baseSprite.dimensions += new Vector2(0f, growth);
				this.base2Sprite.dimensions += new Vector2(0f, growth);
				this.base2Sprite.transform.AddLocalPositionY(halfGrowth);
				foreach (GameObject upperObj in this.upperObjs)
				{
					upperObj.transform.localPosition += new Vector3(0f, halfGrowth, 0f);
				}
				foreach (GameObject lowerObj in this.lowerObjs)
				{
					lowerObj.transform.localPosition -= new Vector3(0f, halfGrowth, 0f);
				}
				this.rewardTitleLabel.transform.localPosition += new Vector3(0f, halfGrowth, 0f);
				this.rewardRoot.transform.localPosition -= new Vector3(0f, halfGrowth, 0f);
			}
			else
			{
				// Plain mails allow four lines. A 6-line body grows by two line heights, split
				// half up and half down, and there is no title or reward root to move.
				float lineHeight = this.normalExplainLabel.GetEstimatedMeshBoundsForString("W").size.y;
				Vector2 textSize = this.normalExplainLabel.GetEstimatedMeshBoundsForString(this.normalExplainLabel.FormatText(this.normalExplainLabel.text)).size;
				float lineCount = textSize.y / lineHeight;
				lineCount -= 4f;
				float growth = lineHeight * lineCount;
				float halfGrowth = growth / 2f;
				this.baseSprite.dimensions += new Vector2(0f, growth);
				this.base2Sprite.dimensions += new Vector2(0f, growth);
				this.base2Sprite.transform.AddLocalPositionY(halfGrowth);
				foreach (GameObject upperObj in this.upperObjs)
				{
					upperObj.transform.localPosition += new Vector3(0f, halfGrowth, 0f);
				}
				foreach (GameObject lowerObj in this.lowerObjs)
				{
					lowerObj.transform.localPosition -= new Vector3(0f, halfGrowth, 0f);
				}
			}
		}
	}

	/// <summary>
	/// Shows the one-button row at ButtonObjects[0] and hides the two-button row. If that row is
	/// unassigned, it returns without changing anything.
	/// </summary>
	public void SetupSingle(string button1)
	{
		if (this.ButtonObjects[0] == null)
		{
			return;
		}
		UnityUtility.Active(this.ButtonObjects[0]);
		UnityUtility.Deactive(this.ButtonObjects[1]);
		DialogButtonController buttonRow = this.ButtonObjects[0].GetComponent<DialogButtonController>();
		CommonDialogButtonController button = buttonRow.Buttons[0].GetComponent<CommonDialogButtonController>();
		button.SetLabel(button1);
	}

	/// <summary>
	/// In the two-button row, Buttons[0] takes the negative label and Buttons[1] the positive one.
	/// It returns early when the row is unassigned.
	/// </summary>
	public void SetupDouble(string buttonYes, string buttonNo)
	{
		if (this.ButtonObjects[1] == null)
		{
			return;
		}
		UnityUtility.Deactive(this.ButtonObjects[0]);
		UnityUtility.Active(this.ButtonObjects[1]);
		DialogButtonController buttonRow = this.ButtonObjects[1].GetComponent<DialogButtonController>();
		CommonDialogButtonController noButton = buttonRow.Buttons[0].GetComponent<CommonDialogButtonController>();
		noButton.SetLabel(buttonNo);
		CommonDialogButtonController yesButton = buttonRow.Buttons[1].GetComponent<CommonDialogButtonController>();
		yesButton.SetLabel(buttonYes);
	}
}
