/*
 * Runs one slate object through its life: SetUp prepares it, Show drops it in, and Get or Remove
 * takes it away, each path ending in GameFactory.DestroySlate. SetUp picks a rank of 1 to 3 from
 * GamePlayManager's slate count, builds the animation clip names from it, and creates the slate
 * and its three effect children only on first use. On a player pickup the controller bounces the
 * anchor itself and waits for the animation's effect_in message, then destroys the slate once the
 * show effect has died out. An enemy pickup raises the anchor and destroys the slate from the
 * clip's end callback.
 */
using System;
using UnityEngine;

public class SlateController : MonoBehaviour, IAnimationReceiver
{
	public GameObject Anchor;

	public GameObject SlateAnchor;

	public GameObject slatePfb;

	private AnimationController slate;

	public GameObject msPfb;

	private EffectController ms;

	public GameObject rareSlateEffectPfb;

	private EffectController rareSlateEffect;

	public GameObject getShowEffectPfb;

	private EffectController getShowEffect;

	/// <summary>
	/// Set by the effect_in message; LateUpdate destroys the slate once getShowEffect is no longer
	/// alive.
	/// </summary>
	private bool isRemove;

	public AudioClip getSE;

	public AudioClip dropSE;

	/// <summary>
	/// Shared by both pickup animations; Get sets only one of the two flags per call.
	/// </summary>
	private float animationTimer;

	private readonly float getAnimTime01 = 0.3f;

	private readonly float getAnimTime02 = 0.16f;

	private readonly float animPosZ = -50f;

	private bool isPlayerGetAnim;

	private bool isEnemyGetAnim;

	/// <summary>
	/// False during the player rise and true during the settle that follows.
	/// </summary>
	private bool animCounter;

	private float alpha = 1f;

	protected Vector3 endPoint;

	/// <summary>
	/// 1 below 5 slates, 2 below 10, otherwise 3; ranks above 1 also run the rare effect.
	/// </summary>
	private int rank = 1;

	public void Pause(bool flag)
	{
		if (this.rareSlateEffect != null && this.rank > 1)
		{
			if (flag)
			{
				UnityUtility.PauseParticles(this.rareSlateEffect.gameObject, -1f);
			}
			else
			{
				UnityUtility.PlayParticles(this.rareSlateEffect.gameObject);
			}
		}
	}

	private string animName
	{
		get
		{
			// Example: rank 2 gives "tablet02_"; a suffix such as in, idle, out, out1 or out2
			// completes the clip name.
			return string.Format("tablet{0:D2}_", this.rank);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		this.PlayerGetAnimation(deltaTime);
		this.EnemyGetAnimation(deltaTime);
	}

	private void PlayerGetAnimation(float deltaTime)
	{
		if (!this.isPlayerGetAnim)
		{
			return;
		}
		this.animationTimer += deltaTime;
		if (!this.animCounter)
		{
			if (this.animationTimer < this.getAnimTime01)
			{
				// Sine ease-out over 0.3 s from 0 to 172; at half time, sin 45° ≈ 0.707 gives y ≈
				// 121.6.
				float ease = Mathf.Sin(90f * this.animationTimer / this.getAnimTime01 * Mathf.Deg2Rad);
				float y = Mathf.Lerp(0f, 172f, ease);
				this.SlateAnchor.transform.localPosition = new Vector3(0f, y, this.animPosZ);
			}
			else
			{
				this.SlateAnchor.transform.localPosition = new Vector3(0f, 172f, this.animPosZ);
				this.animCounter = true;
				this.animationTimer = 0f;
			}
		}
		else if (this.animationTimer < this.getAnimTime02)
		{
			// The cosine runs from 1 to 0 over 0.16 s, so y settles from 172 down to 142 and ends
			// there.
			float ease = Mathf.Cos(90f * this.animationTimer / this.getAnimTime02 * Mathf.Deg2Rad);
			float y = Mathf.Lerp(142f, 172f, ease);
			this.SlateAnchor.transform.localPosition = new Vector3(0f, y, this.animPosZ);
		}
		else
		{
			this.SlateAnchor.transform.localPosition = new Vector3(0f, 142f, this.animPosZ);
			this.animationTimer = 0f;
			this.animCounter = false;
			this.isPlayerGetAnim = false;
		}
	}

	private void EnemyGetAnimation(float deltaTime)
	{
		if (!this.isEnemyGetAnim)
		{
			return;
		}
		this.animationTimer += deltaTime;
		// Same ease as the player rise, but to 132 with no settle; destruction comes from the out2
		// clip callback, not from here.
		if (this.animationTimer < this.getAnimTime01)
		{
			float ease = Mathf.Sin(90f * this.animationTimer / this.getAnimTime01 * Mathf.Deg2Rad);
			float y = Mathf.Lerp(0f, 132f, ease);
			this.SlateAnchor.transform.localPosition = new Vector3(0f, y, this.animPosZ);
		}
		else
		{
			this.SlateAnchor.transform.localPosition = new Vector3(0f, 132f, this.animPosZ);
			this.animationTimer = 0f;
			this.isEnemyGetAnim = false;
		}
	}

	private void LateUpdate()
	{
		if (this.isRemove && !this.getShowEffect.IsAlive)
		{
			this.isRemove = false;
			GameFactory.Instance.DestroySlate(base.gameObject);
		}
	}

	public void SetUp(bool showed)
	{
		this.isRemove = false;
		this.animationTimer = 0f;
		this.isPlayerGetAnim = false;
		this.isEnemyGetAnim = false;
		this.animCounter = false;
		this.SlateAnchor.transform.localPosition = new Vector3(0f, 0f, 0f);
		// The rank uses the count at SetUp time; for example, a count of 7 gives rank 2.
		if (GamePlayManager.Instance.SlateCnt < 5)
		{
			this.rank = 1;
		}
		else if (GamePlayManager.Instance.SlateCnt < 10)
		{
			this.rank = 2;
		}
		else
		{
			this.rank = 3;
		}
		// Each child is built only once and parented to an anchor, so later SetUp calls reuse it;
		// the slate also registers this object to receive its animation messages.
		if (this.slate == null)
		{
			GameObject slateObj = UnityEngine.Object.Instantiate<GameObject>(this.slatePfb);
			slateObj.transform.parent = this.SlateAnchor.transform;
			slateObj.transform.localPosition = Vector3.zero;
			this.slate = slateObj.GetComponent<AnimationController>();
			this.slate.AttachReceiver(this);
		}
		this.slate.gameObject.SetActive(false);
		if (this.ms == null)
		{
			GameObject msObj = UnityEngine.Object.Instantiate<GameObject>(this.msPfb);
			msObj.transform.parent = this.Anchor.transform;
			msObj.transform.localPosition = new Vector3(0f, -18f, 0f);
			this.ms = msObj.GetComponent<EffectController>();
		}
		if (this.rareSlateEffect == null)
		{
			GameObject rareEffectObj = UnityEngine.Object.Instantiate<GameObject>(this.rareSlateEffectPfb);
			rareEffectObj.transform.parent = this.SlateAnchor.transform;
			rareEffectObj.transform.localPosition = new Vector3(0f, 0f, -1f);
			this.rareSlateEffect = rareEffectObj.GetComponent<EffectController>();
		}
		if (this.getShowEffect == null)
		{
			GameObject showEffectObj = UnityEngine.Object.Instantiate<GameObject>(this.getShowEffectPfb);
			showEffectObj.transform.parent = this.SlateAnchor.transform;
			showEffectObj.transform.localPosition = new Vector3(0f, 0f, -1f);
			this.getShowEffect = showEffectObj.GetComponent<EffectController>();
		}
		// An already-shown slate skips the drop: it goes straight to idle and ms stops; otherwise
		// only ms plays.
		if (showed)
		{
			this.slate.Play(this.animName + "idle", null);
			if (this.rank > 1)
			{
				this.rareSlateEffect.Play();
			}
			this.ms.Stop();
		}
		else
		{
			this.ms.Play();
		}
	}

	public void Show()
	{
		this.slate.Play(this.animName + "in", null);
		if (this.rank > 1)
		{
			this.rareSlateEffect.Play();
		}
		SoundManager.Instance.PlayOneShot(this.dropSE);
		this.ms.Stop();
		this.alpha = 1f;
		this.slate.SetAlpha(this.alpha);
	}

	public void Get(GameUtility.UnitStand stand)
	{
		// Done before a pickup flag is set, because SetAlpha ignores calls while a pickup
		// animation runs.
		this.SetAlpha(1f);
		if (UnityUtility.isPlayer(stand))
		{
			this.slate.Play(this.animName + "out1", null);
			this.isPlayerGetAnim = true;
		}
		else
		{
			this.slate.Play(this.animName + "out2", delegate
			{
				if (this.rank > 1)
				{
					this.rareSlateEffect.Stop();
				}
				GameFactory.Instance.DestroySlate(base.gameObject);
			});
			this.isEnemyGetAnim = true;
		}
	}

	public void Remove(bool animated)
	{
		if (this.rank > 1)
		{
			this.rareSlateEffect.Stop();
		}
		if (animated)
		{
			this.slate.PlayToDisable(this.animName + "out", delegate
			{
				GameFactory.Instance.DestroySlate(base.gameObject);
			});
		}
		else
		{
			this.slate.Stop();
			GameFactory.Instance.DestroySlate(base.gameObject);
		}
	}

	public void ReceiveMessage(AnimationController subject, string tag)
	{
		if (tag == "effect_in")
		{
			// This tag triggers the count update, the pickup sound and the show effect, then hands
			// destruction to LateUpdate.
			GamePlayManager.Instance.AddShowTotalSlate();
			if (this.rank > 1)
			{
				this.rareSlateEffect.Stop();
			}
			SoundManager.Instance.PlayOneShot(this.getSE);
			this.getShowEffect.Play();
			this.isRemove = true;
		}
	}

	public void SetAlpha(float _alpha)
	{
		if (this.isPlayerGetAnim || this.isEnemyGetAnim)
		{
			return;
		}
		// Values equal to the current alpha are not resent to the slate animation.
		if (this.slate != null && this.alpha != _alpha)
		{
			this.alpha = _alpha;
			this.slate.SetAlpha(this.alpha);
		}
	}
}
