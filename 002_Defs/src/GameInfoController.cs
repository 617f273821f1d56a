/*
 * Drives the turn banners. Each side has two sprites: A at full alpha and B at half alpha. A
 * sprite slides from the start point to the stop point while fading in, and on hide slides on to
 * the end point while fading out. ShowPlayerTurn and ShowEnemyTurn show that side's A sprite and
 * hide the other side's, then do the same for the B pair 0.1 s later via Invoke. Only the B
 * sprites carry the handler passed to Build, so Build must run before Start, which copies the
 * handler into them.
 */
using UnityEngine;

public class GameInfoController : MonoBehaviour
{
	public GameObject playerTurnA;
	public GameObject playerTurnB;
	public GameObject enemyTurnA;
	public GameObject enemyTurnB;

	public GameObject turnTextStartPoint;
	public GameObject turnTextStopPoint;
	public GameObject turnTextEndPoint;

	private GameInfoHandler turnShowed;

	private TurnSprite[] playerTurnSprites = new TurnSprite[2];
	private TurnSprite[] enemyTurnSprites = new TurnSprite[2];

	/// <summary>
	/// Because it starts at None, the first call to either Show method always goes through.
	/// </summary>
	private GameUtility.UnitStand stand = GameUtility.UnitStand.None;

	public delegate void GameInfoHandler();

	public void Build(GameInfoController.GameInfoHandler turnShowed)
	{
		this.turnShowed = turnShowed;
	}

	void Start()
	{
		Vector3 startPos = turnTextStartPoint.transform.localPosition;
		Vector3 stopPoint = turnTextStopPoint.transform.localPosition;
		Vector3 endPos = turnTextEndPoint.transform.localPosition;


		playerTurnSprites[0] = new TurnSprite(playerTurnA, 1f, startPos, stopPoint, endPos, null);
		playerTurnSprites[1] = new TurnSprite(playerTurnB, 0.5f, startPos, stopPoint, endPos, turnShowed);
		enemyTurnSprites[0] = new TurnSprite(enemyTurnA, 1f, startPos, stopPoint, endPos, null);
		enemyTurnSprites[1] = new TurnSprite(enemyTurnB, 0.5f, startPos, stopPoint, endPos, turnShowed);
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		for (int i = 0; i < 2; i++)
		{
			TurnSprite playerSprite = playerTurnSprites[i];
			TurnSprite enemySprite = enemyTurnSprites[i];

			playerSprite.UpDate(deltaTime);
			enemySprite.UpDate(deltaTime);
		}
	}

	public void ShowPlayerTurn()
	{
		// Calling again for the side already shown returns here and restarts nothing.
		if (UnityUtility.isPlayer(stand))
		{
			return;
		}

		stand = GameUtility.UnitStand.Player;

		playerTurnSprites[0].Show();
		enemyTurnSprites[0].Hide();

		this.Invoke("ShowPlayerTurnAfterDelay", 0.1f);
	}

	private void ShowPlayerTurnAfterDelay()
	{
		playerTurnSprites[1].Show();
		enemyTurnSprites[1].Hide();
	}

	public void ShowEnemyTurn()
	{
		if (UnityUtility.isEnemy(stand))
		{
			return;
		}

		stand = GameUtility.UnitStand.Enemy;

		playerTurnSprites[0].Hide();
		enemyTurnSprites[0].Show();

		this.Invoke("ShowEnemyTurnAfterDelay", 0.1f);
	}

	private void ShowEnemyTurnAfterDelay()
	{
		playerTurnSprites[1].Hide();
		enemyTurnSprites[1].Show();
	}

	private class TurnSprite
	{
		private GameObject textObject;
		private tk2dCustomSprite sprite;
		private Vector3 startPoint;
		private Vector3 stopPoint;
		private Vector3 endPoint;
		private Vector3 moveVector;
		private bool showed;
		private bool isShowAnimation;
		private bool isHideAnimation;
		private float animationTimer;
		private float maxAlpha;
		GameInfoHandler showedHandler;


		private float showAnimationTime = 0.6f;
		private float hideAnimationTime = 0.3f;
		private float alphaAnimationTime = 0.5f;

		public TurnSprite(GameObject textObj, float maxAlpha, Vector3 startPoint, Vector3 stopPoint, Vector3 endPoint, GameInfoHandler m)
		{
			this.textObject = textObj;
			this.sprite = textObj.GetComponentInChildren<tk2dCustomSprite>();
			// Each sprite starts fully transparent until its first Show.
			this.sprite.color = Color.clear;
			this.maxAlpha = maxAlpha;
			this.startPoint = startPoint;
			this.stopPoint = stopPoint;
			this.endPoint = endPoint;
			this.showed = false;
			this.showedHandler = m;
		}

		public void UpDate(float deltaTime)
		{
			this.ShowAnimation(deltaTime);
			this.HideAnimation(deltaTime);
		}

		private void ShowAnimation(float deltaTime)
		{
			if (!isShowAnimation)
			{
				return;
			}

			animationTimer += deltaTime;
			if (animationTimer < alphaAnimationTime)
			{
				// The sine of 90° times progress eases out: halfway through the 0.5 s fade, t is
				// about 0.707.
				float t = Mathf.Sin(90.0f * animationTimer / alphaAnimationTime * Mathf.Deg2Rad);
				float alpha = Mathf.Lerp(0f, maxAlpha, t);
				sprite.color = new Color(1f, 1f, 1f, alpha);
			}
			else
			{
				sprite.color = new Color(1f, 1f, 1f, maxAlpha);
			}

			// Alpha finishes at 0.5 s but position at 0.6 s; the handler fires only when the slide
			// ends.
			if (animationTimer < showAnimationTime)
			{
				float t = Mathf.Sin(90.0f * animationTimer / showAnimationTime * Mathf.Deg2Rad);
				Vector3 movePoint = t * moveVector;
				textObject.transform.localPosition = startPoint + movePoint;
			}
			else
			{
				textObject.transform.localPosition = stopPoint;
				isShowAnimation = false;

				if (showedHandler != null)
				{
					showedHandler();
				}
			}
		}

		private void HideAnimation(float deltaTime)
		{
			if (!isHideAnimation)
			{
				return;
			}

			animationTimer += deltaTime;
			// If Hide starts during a show, the show is stopped so it no longer advances the shared
			// timer.
			if (animationTimer < hideAnimationTime)
			{
				float t = Mathf.Sin(90.0f * animationTimer / hideAnimationTime * Mathf.Deg2Rad);
				float alpha = Mathf.Lerp(maxAlpha, 0f, t);
				// The hide slide always starts from stopPoint, so a sprite hidden mid-show jumps
				// to stopPoint before leaving.
				Vector3 movePoint = moveVector*t;
				sprite.color = new Color(1f, 1f, 1f, alpha);
				textObject.transform.localPosition = stopPoint + movePoint;
			}
			else
			{
				textObject.transform.localPosition = endPoint;
				sprite.color = Color.clear;
				isHideAnimation = false;
			}
		}

		public void Show()
		{
			// The showed flag makes Show and Hide idempotent, so repeated calls do not restart the
			// timer.
			if (showed)
			{
				return;
			}

			showed = true;

			textObject.transform.localPosition = startPoint;
			this.moveVector = stopPoint - startPoint;
			animationTimer = 0f;
			isShowAnimation = true;
		}

		public void Hide()
		{
			if (!showed)
			{
				return;
			}

			showed = false;

			this.moveVector = endPoint - stopPoint;
			animationTimer = 0f;
			isShowAnimation = false;
			isHideAnimation = true;
		}
	}
}
