/*
 * Shows the dungeon run's running totals for coin, pawn, ticket and slate, and animates an icon
 * when a total changes. Start seeds the counters from GamePlayManager without animation, or
 * disables the object outside dungeons and in challenge play. Each Update copies the totals
 * through the private setters, which change the text only when a value differs. Pawn and ticket
 * gains are queued as counts and replayed as one bounce per item, while a slate change restarts a
 * spin. Update also moves the anchor when the left-hand setting changes.
 */
using UnityEngine;

public class GetItemsController : MonoBehaviour
{
	public GameObject coinObj;

	private UINumberTextController coinText;

	private int coin;

	public GameObject pawnObj;

	private tk2dTextMesh pawnText;

	private tk2dCustomSprite pawnSprite;

	private int pawn;

	/// <summary>
	/// The number of pawn bounces still pending; each unit of increase queues one.
	/// </summary>
	private int pawnAnimCnt;

	public GameObject ticketObj;

	private tk2dTextMesh ticketText;

	private tk2dCustomSprite ticketSprite;

	private int ticket;

	private int ticketAnimCnt;

	public GameObject slateObj;

	private UINumberTextController slateText;

	private tk2dCustomSprite slateSprite;

	private int slate;

	public GameObject Anchor;

	private bool isLeftHand;

	private bool isPawnAnimation;

	private float pawnAnimationTimer;

	private readonly float pawnAnimationTime = 0.2f;

	private bool isTicketAnimation;

	private float ticketAnimationTimer;

	private readonly float ticketAnimationTime = 0.2f;

	private bool isSlateAnimation;

	private float slateAnimationTimer;

	private readonly float slateAnimationTime = 0.6f;

	private int Coin
	{
		set
		{
			if (this.coin == value)
			{
				return;
			}
			this.coin = value;
			this.coinText.SetVal(this.coin, true);
		}
	}

	private int Pawn
	{
		set
		{
			if (this.pawn == value)
			{
				return;
			}
			// Adds the difference, so a pawn total going from 3 to 5 queues two bounces; a
			// decrease subtracts, and Update starts nothing while the count is not positive.
			this.pawnAnimCnt += value - this.pawn;
			this.pawn = value;
			this.pawnText.text = UnityUtility.NumString(this.pawn);
			this.pawnText.Commit();
		}
	}

	private int Ticket
	{
		set
		{
			if (this.ticket == value)
			{
				return;
			}
			this.ticketAnimCnt += value - this.ticket;
			this.ticket = value;
			this.ticketText.text = UnityUtility.NumString(this.ticket);
			this.ticketText.Commit();
		}
	}

	private int Slate
	{
		set
		{
			if (this.slate == value)
			{
				return;
			}
			// A slate change restarts the spin from zero, even in the middle of a spin.
			this.slateAnimationTimer = 0f;
			this.isSlateAnimation = true;
			this.slate = value;
			this.slateText.SetVal(this.slate, true);
		}
	}

	private void Awake()
	{
		this.coinText = this.coinObj.GetComponentInChildren<UINumberTextController>();
		this.pawnText = this.pawnObj.GetComponentInChildren<tk2dTextMesh>();
		this.pawnSprite = this.pawnObj.GetComponentInChildren<tk2dCustomSprite>();
		this.ticketText = this.ticketObj.GetComponentInChildren<tk2dTextMesh>();
		this.ticketSprite = this.ticketObj.GetComponentInChildren<tk2dCustomSprite>();
		this.slateText = this.slateObj.GetComponentInChildren<UINumberTextController>();
		this.slateSprite = this.slateObj.GetComponentInChildren<tk2dCustomSprite>();
	}

	private void Start()
	{
		// Outside dungeons, or in challenge play, the object is disabled and the counters are
		// never read.
		if (!GamePlayManager.IsDungeon || GamePlayManager.Instance.IsChallenge)
		{
			base.gameObject.SetActive(false);
			return;
		}
		// The fields are set directly rather than through the setters, so the starting values
		// trigger no animations.
		this.coin = GamePlayManager.Instance.ShowTotalCoin;
		this.coinText.SetVal(this.coin, false);
		this.pawn = GamePlayManager.Instance.ShowTotalPawn.Count;
		this.pawnText.text = UnityUtility.NumString(this.pawn);
		this.pawnText.Commit();
		this.ticket = GamePlayManager.Instance.ShowTotalTicket;
		this.ticketText.text = UnityUtility.NumString(this.ticket);
		this.ticketText.Commit();
		this.slate = GamePlayManager.Instance.ShowTotalSlate;
		this.slateText.SetVal(this.slate, false);
	}

	private void Update()
	{
		if (!GamePlayManager.IsDungeon)
		{
			return;
		}
		// While SkillMovingPhase is above 1, the totals and all animations are paused.
		if (GamePlayManager.Instance.SkillMovingPhase > 1)
		{
			return;
		}
		this.Coin = GamePlayManager.Instance.ShowTotalCoin;
		this.Pawn = GamePlayManager.Instance.ShowTotalPawn.Count;
		this.Ticket = GamePlayManager.Instance.ShowTotalTicket;
		this.Slate = GamePlayManager.Instance.ShowTotalSlate;
		// isLeftHand starts false, so the anchor is moved only once the setting first differs from
		// that.
		if (this.isLeftHand != GameManager.Instance.isLeftHand)
		{
			this.isLeftHand = GameManager.Instance.isLeftHand;
			if (this.isLeftHand)
			{
				this.Anchor.transform.localPosition = new Vector3(40f, -45f, 0f);
			}
			else
			{
				this.Anchor.transform.localPosition = new Vector3(0f, -45f, 0f);
			}
		}
		// A queued bounce starts only after the previous one finishes, so several gains play one
		// after another.
		if (!this.isPawnAnimation && this.pawnAnimCnt > 0)
		{
			this.pawnAnimCnt--;
			this.pawnAnimationTimer = 0f;
			this.isPawnAnimation = true;
		}
		if (!this.isTicketAnimation && this.ticketAnimCnt > 0)
		{
			this.ticketAnimCnt--;
			this.ticketAnimationTimer = 0f;
			this.isTicketAnimation = true;
		}
		float deltaTime = Time.deltaTime;
		this.PawnAnimation(deltaTime);
		this.TicketAnimation(deltaTime);
		this.SlateAnimation(deltaTime);
	}

	private void PawnAnimation(float deltaTime)
	{
		if (!this.isPawnAnimation)
		{
			return;
		}
		this.pawnAnimationTimer += deltaTime;
		if (this.pawnAnimationTimer < this.pawnAnimationTime)
		{
			// The sine of 0 to 180 degrees rises and falls: at mid time d is 1 and the pawn
			// stretches to 1.4 times its height, then returns to 1.
			float d = Mathf.Sin(180f * this.pawnAnimationTimer / this.pawnAnimationTime * 0.017453292f);
			float d2 = Mathf.Lerp(1f, 1.4f, d);
			this.pawnSprite.scale = new Vector3(1f, d2, 1f);
		}
		else
		{
			this.pawnSprite.scale = Vector3.one;
			this.pawnAnimationTimer = 0f;
			this.isPawnAnimation = false;
		}
	}

	private void TicketAnimation(float deltaTime)
	{
		if (!this.isTicketAnimation)
		{
			return;
		}
		this.ticketAnimationTimer += deltaTime;
		if (this.ticketAnimationTimer < this.ticketAnimationTime)
		{
			float d = Mathf.Sin(180f * this.ticketAnimationTimer / this.ticketAnimationTime * 0.017453292f);
			// The ticket hops up to 14 units at the midpoint and comes back down to 0.
			float d2 = Mathf.Lerp(0f, 14f, d);
			this.ticketSprite.gameObject.transform.localPosition = new Vector3(0f, d2, 0f);
		}
		else
		{
			this.ticketSprite.gameObject.transform.localPosition = Vector3.zero;
			this.ticketAnimationTimer = 0f;
			this.isTicketAnimation = false;
		}
	}

	private void SlateAnimation(float deltaTime)
	{
		if (!this.isSlateAnimation)
		{
			return;
		}
		this.slateAnimationTimer += deltaTime;
		if (this.slateAnimationTimer < this.slateAnimationTime)
		{
			// Linear from 0 to 720 degrees, so two full turns about y in 0.6 seconds; at 0.3
			// seconds y is 360.
			float y = Mathf.Lerp(0f, 720f, this.slateAnimationTimer / this.slateAnimationTime);
			this.slateSprite.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, y, 0f));
		}
		else
		{
			this.slateSprite.gameObject.transform.localRotation = Quaternion.identity;
			this.slateAnimationTimer = 0f;
			this.isSlateAnimation = false;
		}
	}
}
