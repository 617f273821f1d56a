/*
 * Renders one dungeon-release entry in a trade list and keeps it in step with the clock. Setup
 * stores the trade model and dungeon master data and looks up any existing release of the dungeon.
 * It then draws the icon, title, price and cleared badge, and calls UpdateRemain. UpdateRemain
 * picks one of four states (released and running, already open, releasable, out of uses), and each
 * state sets the button tint, status sprite, remain text and IsTradeable. Update repeats it every
 * frame so the state and the remaining-time text follow WWWManager's current time. Awake must run
 * first, because it caches the components these steps use.
 */
using UnityEngine;
using System;

public class ReleaseDungeonItemController : CommonTradeListItemController
{
	private static readonly string TAG = "ReleaseDungeonItemController";

	private static readonly Color COLOR_DUNGEON_RELEASE_ENABLE		= new Color(35f  / 255f, 144f / 255f, 29f  / 255f);
	private static readonly Color COLOR_DUNGEON_ALREADY_RELEASED	= new Color(179f / 255f, 159f / 255f, 120f / 255f);
	private static readonly Color COLOR_DUNGEON_ALREADY_OPENED		= new Color(254f / 255f, 64f  / 255f, 1f   / 255f);
	private static readonly Color COLOR_DUNGEON_DISABLE				= new Color32(179, 159, 120, 255);

	private static readonly Color COLOR_ARROW_RED					= new Color32(216, 5, 0, 255);
	private static readonly Color COLOR_ARROW_PURPLE				= new Color32(114, 0, 255, 255);

	tk2dTextMesh					itemTitle		= null;
	tk2dSpriteAnimator					itemIcon				= null;
	tk2dSprite						statusIcon		= null;
	[SerializeField]
	protected GameObject			popIconObj;	// Pop表示切替用オブジェクト

	private tk2dSlicedSprite					arrowSprite;

	private DungeonMasterModel dungeonMasterModel;
	private ReleasedDungeonModel releasedDungeon;

	public override void Awake()
	{
		base.Awake();

		itemTitle			= itemTitleObj.GetComponent<tk2dTextMesh>();
		itemIcon			= itemIconObj.GetComponent<tk2dSpriteAnimator>();
		statusIcon			= statusIconObj.GetComponent<tk2dSprite>();

		// The arrow is found by a fixed child path, so renaming or moving any object on that path
		// makes Find return null and the GetComponent call throw in Awake.
		arrowSprite			= this.transform.Find("Anchor/bg/RemainRoot/arrow").GetComponent<tk2dSlicedSprite>();
	}

	public void Setup(TradeItemModel _model, DungeonMasterModel _dungeonMasterModel)
	{
		model = _model;
		dungeonMasterModel = _dungeonMasterModel;
		// Looked up only here and reused by every later UpdateRemain call, so a release made after
		// Setup appears only once Setup runs again.
		this.releasedDungeon = TradeManager.Instance.GetReleasedDungeon(this.model.dungeon.dungeon_id);

		// Adds an animator when the icon object has none, so SetStageIconAnimation and Play below
		// always have a target.
		if(itemIcon == null)
		{
			itemIcon = itemIconObj.AddComponent<tk2dSpriteAnimator>();
		}

		CommonFactory.Instance.SetStageIconAnimation(itemIcon, dungeonMasterModel.stageIconId, dungeonMasterModel.IconName);
		itemIcon.Play();


		UnityUtility.SetText(itemTitle, model.name);

		// The cost is capped at COIN_COUNT_MAX before comma formatting, and Commit pushes the new
		// text to the tk2d mesh.
		UnityUtility.SetText(price, MenuUtility.Commalize(Math.Min(model.resource, GameUtility.COIN_COUNT_MAX)));
		price.Commit();

		UnityUtility.Active(popIconObj, UserManager.Instance.IsClearDungeon(model.dungeon.dungeon_id));

		UpdateRemain();
	}

	private void UpdateRemain()
	{
		var now = WWWManager.Instance.Now;

		// Both bounds are strict: at exactly BeginAt or EndAt the release does not count as
		// running. Once EndAt passes, the later branches decide the state.
		if(this.releasedDungeon != null && releasedDungeon.BeginAt < now && releasedDungeon.EndAt > now)
		{ // 開催中のダンジョンを開放済みの場合
			this.buttonBg.color = COLOR_DUNGEON_ALREADY_RELEASED;

			UnityUtility.Deactive(buttonObj);
			UnityUtility.Active(statusIconObj);
			this.statusIcon.SetSprite("msd_rogo01");
			UnityUtility.Active(this.remainObj);
			string PARSE_FORMAT = StringUtility.TIME_REMAIN + "{0}";
			// Builds the time left from now until EndAt, prefixed by TIME_REMAIN. The long layout
			// chosen next makes room for this wider text.
			string remainText = GameUtility.GetLimitTimeString(now, this.releasedDungeon.EndAt, PARSE_FORMAT);
			UnityUtility.SetText(this.remain, remainText);
			this.SetRemainLength(true);

			//ロック
			this.IsTradeable = false;
		}
		else if(GameUtility.IsDungeonAvailable(model.dungeon.dungeon_id, now))
		{ // 開催中のダンジョンの場合
			this.buttonBg.color = COLOR_DUNGEON_ALREADY_OPENED;

			UnityUtility.Deactive(buttonObj);
			UnityUtility.Active(statusIconObj);
			this.statusIcon.SetSprite("msd_rogo03");
			UnityUtility.Deactive(remainObj);

			//ロック
			this.IsTradeable = false;
		}
		else
		{
			bool isInfinity = !model.IsLimited;
			int remainCount = model.RemainCount;

			// A limited entry whose RemainCount is 0 or less falls to the out-of-uses branch. For
			// example, IsLimited true with RemainCount 3 shows the button and a remain label
			// ending in 3.
			if (isInfinity || 0 < remainCount)
			{ // 解放可能の場合
				this.buttonBg.color = COLOR_DUNGEON_RELEASE_ENABLE;

				UnityUtility.Active(buttonObj);
				UnityUtility.Deactive(statusIconObj);
				// The model's own flag still decides, so an entry with uses left can remain
				// untradeable and masked.
				IsTradeable = model.IsTradeable;
				if (maskObj != null)
				{
					UnityUtility.Active(maskObj, !IsTradeable);
				}

				if (isInfinity)
				{
					UnityUtility.Deactive(remainObj);
				}
				else
				{
					UnityUtility.Active(remainObj);
					UnityUtility.SetText(remain, string.Format("{0}{1}", StringUtility.Menu.Tops.Trade.REMAIN, remainCount));
					this.SetRemainLength(false);
				}
			}
			else
			{ // 回数超過の場合
				this.buttonBg.color = COLOR_DUNGEON_DISABLE;

				UnityUtility.Deactive(buttonObj);
				UnityUtility.Active(statusIconObj);
				this.statusIcon.SetSprite("msd_rogo04");
				UnityUtility.Active(maskObj, true);
				UnityUtility.Deactive(remainObj);

				//ロック
				this.IsTradeable = false;
			}
		}

		// Runs after every branch, so an entry the dungeon filter rejects is always masked,
		// overriding whatever mask state the branch set.
		if (!MenuManager.Instance.DungeonFilter.IsFiltered(model))
		{
			maskObj.SetActive(true);
		}
	}

	public void Update()
	{ // 残り時間の表示を更新するために毎フレーム確認する必要がある
		this.UpdateRemain();
	}

	// 残り時間を表示する際のみ残り時間詰め
	private void SetRemainLength(bool isLong)
	{
		//文字列を長さに合わせる
		Vector3 changeRemainPos = remain.gameObject.transform.localPosition;
		// The long layout puts the text at x 72 and widens the arrow to 282. The short one uses 22
		// and 232, so both values shift by the same 50 units between layouts.
		Vector2 changeArrowSize = this.arrowSprite.dimensions;
		if (isLong == true)
		{
			changeRemainPos.x = 72f;
			changeArrowSize.x = 282f;
		}
		else
		{
			changeRemainPos.x = 22f;
			changeArrowSize.x = 232f;

		}
		remain.gameObject.transform.localPosition = changeRemainPos;
		this.arrowSprite.dimensions = changeArrowSize;

		// 矢印の色も変更する
		this.arrowSprite.color = isLong ? COLOR_ARROW_RED : COLOR_ARROW_PURPLE;
	}
}
