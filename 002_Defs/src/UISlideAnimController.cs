/*
 * Slides a list of cells and an optional frame object in and out along x, fading the cell sprites
 * and texts as they move. SetCell wraps each GameObject in a Container that records its shown
 * position and a hidden position offset by moveLength. Show and Hide queue up to animationLineNum
 * cells with staggered start delays, and Update advances them each frame. When the queue, or the
 * frame if one exists, stops playing, a callback snaps every cell to its final state, clears the
 * flag and runs the caller's action. Calling Show during Hide, or Hide during Show, reverses the
 * queued animations in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UISlideAnimController : MonoBehaviour
{
	private List<Container> containers = new List<Container>();

	public float moveLength;
	public int animationLineNum = 5;
	private float delayTime = 0.1f;
	private System.Action showedCallBack;
	private System.Action hidedCallBack;
	/// <summary>
	/// Holds the containers started by the last Show or Hide; Update advances only these, and the
	/// callbacks empty it.
	/// </summary>
	private Queue<Container> animationQue = new Queue<Container>();
	public GameObject boxObject;
	private Box box;
	private bool isShowAnimation;
	private bool isHideAnimation;


	/// <summary>
	/// Forgets the cells only; the queue, the flags and the callbacks are left untouched.
	/// </summary>
	public void Clear()
	{
		this.containers.Clear();
	}

	public bool IsShowAnimation
	{
		get{ return this.isShowAnimation; }
	}

	public bool Playing
	{
		get{ return this.isShowAnimation || this.isHideAnimation; }
	}


	// 初期化
	void Awake()
	{
		// A zero moveLength falls back to the screen width from GameManager.
		if(Mathf.Approximately(moveLength, 0.0f))moveLength = GameManager.Instance.GetScreen().x;
		// The frame wrapper is built only here, so a boxObject assigned after Awake is never
		// animated.
		if(boxObject != null)box = new Box(boxObject, moveLength);
	}

	void Update()
	{
		if(!isShowAnimation && !isHideAnimation)return;
		float deltaTime = Time.deltaTime;

		bool complete = true;
		// When a frame exists, completion is judged by the frame alone, and any cells still
		// waiting or moving are snapped into place by the callback.
		if(box != null)
		{
			if(box.Playing)complete = false;
		}
		else
		{
			foreach(var v in animationQue)
			{
				if(v.Playing)complete = false;
			}
		}

		// 全部のアニメーションが終わったら
		if(complete)
		{
			// Completion is reported on the frame after the last animation step, because the check
			// runs before the updates.
			if(isShowAnimation)ShowCallBack();
			else HideCallBack();
			return;
		}

		if(boxObject != null)
		{
			box.Update(deltaTime);
		}
		foreach(var v in animationQue)
		{
			v.Update(deltaTime);
		}
	}


	// コンテナーを設定
	public void SetCell<Type>(Type cells) where Type : System.Collections.IEnumerable
	{
		containers.Clear();
		// The foreach casts each element to GameObject, so the enumerable must hold only
		// GameObjects; earlier cells are dropped.
		foreach(GameObject cell in cells)
		{
			Container container = new Container(cell, moveLength);
			containers.Add(container);
		}
	}

	// 出現
	public void Show(bool animated, System.Action m)
	{
		Show(0, animated, m);
	}
	public void Show(int index, bool animated, System.Action m)
	{
		// The newest callback replaces any earlier one, even when this call only joins a show that
		// is already running.
		this.showedCallBack = m;

		// アニメーションが再生中ならアニメーションスキップ
		if(this.isShowAnimation)
		{
			if(!animated)ShowCallBack();
			return;
		}
		this.isShowAnimation = true;

		// 非表示アニメーションの再生中　なら　通常の処理
		if(this.isHideAnimation)
		{
			// The same queued cells and frame turn around from their current point; no new window
			// is chosen.
			this.isHideAnimation = false;
			if(box != null)box.Show(animated);
			foreach(var v in animationQue)
			{
				v.Show(animated);
			}
			if(!animated)ShowCallBack();
		}
		else
		{
			// アニメーションを再生数を限定する
			int animationCount = Mathf.Min(animationLineNum, containers.Count);
			// 配列オーバーしちゃう時は 数を減らす
			index = Mathf.Min(index, containers.Count - animationCount);

			// With 8 cells, animationLineNum 5 and index 6, animationCount is 5 and index becomes
			// min(6, 3) = 3, so cells 3–7 animate and cells 0–2 appear at once.
			int count = 0;
			for(int i = 0; i < containers.Count; i++)
			{
				Container container = containers[i];

				if(index <= i && i < index + animationCount)
				{
					animationQue.Enqueue(container);
					if(animated)
					{
						// Alpha is zeroed first so the cell does not show at full opacity while it
						// waits.
						container.SetAlpha(0.0f);
						// Delays spread delayTime over the batch; with 5 cells they are 0, 0.02,
						// 0.04, 0.06 and 0.08.
						container.WaitTime = count * (delayTime / animationCount);
						container.Show(true);
					}
					else
					{
						container.Show(false);
					}
					count++;
				}
				else
				{
					container.Show(false);
				}
			}

			// ボックスの出現はここでする
			if(animated)
			{
				if(box != null)box.Show(true);
			}
			else
			{
				// An unanimated show finishes synchronously, so the callback runs before Show
				// returns.
				ShowCallBack();
			}
		}
	}

	// 消滅させる
	public void Hide(bool animated, System.Action m)
	{
		Hide(0, animated, m);
	}
	public void Hide(int index, bool animated, System.Action m)
	{
		this.hidedCallBack = m;

		// アニメーションが再生中ならアニメーションスキップ
		if(this.isHideAnimation)
		{
			if(!animated)HideCallBack();
			return;
		}
		this.isHideAnimation = true;

		// 出現アニメーションの再生中　なら　通常の処理
		if(this.isShowAnimation)
		{
			this.isShowAnimation = false;
			if(box != null)box.Hide(animated);
			foreach(var v in animationQue)
			{
				v.Hide(animated);
			}
			if(!animated)HideCallBack();
		}
		else
		{
			// Unlike Show, index is not pulled back: with 8 cells, 5 lines and index 6, only cells
			// 6 and 7 animate. Other cells stay as they are until HideCallBack hides them all.
			int animationCount = (animationLineNum > containers.Count - index) ? containers.Count - index : animationLineNum;
			int count = 0;
			for(int i = index; i < index + animationCount; i++)
			{
				Container container = containers[i];
				animationQue.Enqueue(container);
				if(animated)
				{
					container.WaitTime = count * (delayTime / animationCount);
					container.Hide(true);
				}
				else
				{
					container.Hide(false);
				}
				count++;
			}
			// ボックスの消滅はここでする
			if(animated)
			{
				if(box != null)box.Hide(true);
			}
			else
			{
				HideCallBack();
			}
		}
	}


	// 出現アニメーションのコールバック
	private void ShowCallBack()
	{
		// Every cell and the frame are put in the shown state without animation, and only then is
		// the flag cleared and the action run.
		animationQue.Clear();
		if(box != null)box.Show(false);
		if(containers != null)for(int i = 0; i < containers.Count; i++)
		{
			Container container = containers[i];
			container.Show(false);
		}
		this.isShowAnimation = false;
		if(showedCallBack != null)showedCallBack();
	}

	// 消滅アニメーションのコールバック
	private void HideCallBack()
	{
		// Mirrors ShowCallBack for the hidden state.
		animationQue.Clear();
		if(box != null)box.Hide(false);
		if(containers != null)for(int i = 0; i < containers.Count; i++)
		{
			Container container = containers[i];
			container.Hide(false);
		}
		this.isHideAnimation = false;
		if(hidedCallBack != null)hidedCallBack();
	}

	/// <summary>
	/// Applies the alpha to all cells at once, scaled per sprite by its recorded alpha; the frame
	/// is not touched.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		if(containers == null)return;
		for(int i = 0; i < containers.Count; i++)
		{
			Container container = containers[i];
			container.SetAlpha(alpha);
		}
	}

	public void ClearCallback()
	{
		this.showedCallBack = null;
		this.hidedCallBack = null;
	}


	// コンテナのアニメーション克
	private class Container
	{
		/// <summary>
		/// Holds the per-cell slide and fade state.
		/// </summary>
		private readonly float maxAlpha = 1.0f;

		private GameObject obj;
		private Vector3 showPos;
		private Vector3 hidePos;
		private float length;

		private tk2dBaseSprite[] sprites;
		/// <summary>
		/// Stores each sprite's alpha at construction; SetAlpha multiplies by it so sprites that
		/// start translucent keep their ratio.
		/// </summary>
		private float[] spritesAlpha;
		private tk2dTextMesh[] texts;

		private float animationTimer;
		private float animationTime = 0.3f;
		/// <summary>
		/// 0 means idle, 1 showing and 2 hiding; ShowAnimation and HideAnimation each act only on
		/// their own value.
		/// </summary>
		private int isAnimation;
		private float waitTime;

		// コンストラクタ
		public Container(GameObject obj, float moveLength)
		{
			this.obj = obj;
			this.showPos = obj.transform.localPosition;
			this.hidePos = new Vector3(showPos.x + moveLength, showPos.y, showPos.z);
			this.sprites = obj.GetComponentsInChildren<tk2dBaseSprite>(true);
			UpdateSpritesAlpha();
			this.texts = obj.GetComponentsInChildren<tk2dTextMesh>(true);
			// The timer starts full, so the first animated Show or Hide, which flips it to
			// animationTime minus itself, begins at 0.
			this.animationTimer = this.animationTime;
		}
		public bool Playing
		{
			// A cell still in its start delay counts as playing.
			get{ return isAnimation > 0 || waitTime > 0.0f; }
		}

		public float WaitTime
		{
			get
			{
				return this.waitTime;
			}
			set
			{
				this.waitTime = value;
				// Clamped at zero so Update's repeated subtraction stops at 0 once the delay is
				// over.
				if(this.waitTime < 0.0f)this.waitTime = 0.0f;
			}
		}

		// アニメーション
		public void Update(float deltaTime)
		{
			this.WaitTime -= deltaTime;

			ShowAnimation(deltaTime);
			HideAnimation(deltaTime);
		}

		// 出現設定
		private void ShowAction()
		{
			// Uses an ease-out curve, x = sin(t / T × 90°); for example, t 0.15 of T 0.3 gives
			// about 0.707, which SmoothStep turns into an alpha of about 0.79.
			float x = Mathf.Sin(animationTimer / animationTime * 90.0f * Mathf.Deg2Rad);
			obj.transform.localPosition = Vector3.Lerp(hidePos, showPos, x);
			SetAlpha(Mathf.SmoothStep(0.0f, maxAlpha, x));
		}

		// 出現アニメーション
		private void ShowAnimation(float deltaTime)
		{
			// Nothing moves until the start delay has run out.
			if(isAnimation != 1 || this.waitTime > 0.0f)return;
			animationTimer += deltaTime;

			if(animationTimer < animationTime)
			{
				ShowAction();
			}
			else
			{
				// 位置合わせ
				obj.transform.localPosition = showPos;
				SetAlpha(1.0f);
				animationTimer = animationTime;
				isAnimation = 0;
			}
		}

		// 消滅アニメーション
		private void HideAnimation(float deltaTime)
		{
			if(isAnimation != 2 || this.waitTime > 0.0f)return;
			animationTimer += deltaTime;

			if(animationTimer < animationTime)
			{
				// 位置変更
				float x = Mathf.Sin(animationTimer / animationTime * 90.0f * Mathf.Deg2Rad);
				obj.transform.localPosition = Vector3.Lerp(showPos, hidePos, x);
				SetAlpha(Mathf.SmoothStep(maxAlpha, 0.0f, x));
			}
			else
			{
				// 位置合わせ
				obj.transform.localPosition = hidePos;
				SetAlpha(0.0f);
				animationTimer = animationTime;
				isAnimation = 0;
			}
		}

		public void Show(bool animated)
		{
			if(animated)
			{
				// Mirroring the timer lets a show that interrupts a hide resume from T − t: after
				// 0.1 of 0.3 spent hiding, the show starts at 0.2. The pose is applied at once.
				animationTimer = animationTime - animationTimer;
				ShowAction();
				isAnimation = 1;
			}
			else
			{
				SetAlpha(1.0f);
				obj.transform.localPosition = showPos;
				isAnimation = 0;
			}
		}

		public void Hide(bool animated)
		{
			if(animated)
			{
				// Uses the same mirroring as Show, but the pose is applied only on the next
				// update.
				animationTimer = animationTime - animationTimer;
				isAnimation = 2;
			}
			else
			{
				SetAlpha(0.0f);
				obj.transform.localPosition = hidePos;
				isAnimation = 0;
			}
		}

		public void SetAlpha(float alpha)
		{
			if(sprites != null)for(int i = 0; i < sprites.Length; i++)
			{
				tk2dBaseSprite sprite = sprites [i];
				// Inactive sprites are skipped and keep whatever alpha they had.
				if(sprite != null && sprite.gameObject.activeInHierarchy)
				{
					float subAlpha = spritesAlpha[i];
					Color color = sprite.color;
					sprite.color = new Color(color.r, color.g, color.b, subAlpha * alpha);
				}
			}

			if(texts != null)for(int i = 0; i < texts.Length; i++)
			{
				tk2dTextMesh sprite = texts [i];
				if(sprite != null && sprite.gameObject.activeInHierarchy)
				{
					Color color = sprite.color;
					// Texts take the alpha directly, with no stored ratio, and Commit applies the
					// colour change to the text mesh.
					sprite.color = new Color(color.r, color.g, color.b, alpha);
					sprite.Commit();
				}
			}
		}

		private void UpdateSpritesAlpha()
		{
			// Called only from the constructor, so the ratios reflect the colours at SetCell time.
			this.spritesAlpha = new float[sprites.Length];
			for(int i = 0; i < sprites.Length; i++)
			{
				this.spritesAlpha [i] = sprites [i].color.a;
			}
		}
	}

	// 外枠(背景など)
	private class Box
	{
		private GameObject obj;
		private Vector3 showPos;
		private Vector3 hidePos;
		private float length;

		private float animationTimer;
		private float animationTime = 0.3f;
		/// <summary>
		/// Uses the same states and sine easing as Container, but with no fade and no start delay.
		/// </summary>
		private int isAnimation;

		// コンストラクタ
		public Box(GameObject obj, float moveLength)
		{
			this.obj = obj;
			this.showPos = obj.transform.localPosition;
			this.hidePos = new Vector3(showPos.x + moveLength, showPos.y, showPos.z);
			this.animationTimer = this.animationTime;
		}

		public bool Playing
		{
			get{ return isAnimation > 0; }
		}

		// アニメーション
		public void Update(float deltaTime)
		{
			ShowAnimation(deltaTime);
			HideAnimation(deltaTime);
		}

		// 出現アニメーション
		private void ShowAnimation(float deltaTime)
		{
			if(isAnimation != 1)return;
			animationTimer += deltaTime;

			if(animationTimer < animationTime)
			{
				float x = Mathf.Sin(animationTimer / animationTime * 90.0f * Mathf.Deg2Rad);
				obj.transform.localPosition = Vector3.Lerp(hidePos, showPos, x);
			}
			else
			{
				// 位置合わせ
				obj.transform.localPosition = showPos;
				animationTimer = animationTime;
				isAnimation = 0;
			}
		}

		// 消滅アニメーション
		private void HideAnimation(float deltaTime)
		{
			if(isAnimation != 2)return;
			animationTimer += deltaTime;

			if(animationTimer < animationTime)
			{
				// 位置変更
				float x = Mathf.Sin(animationTimer / animationTime * 90.0f * Mathf.Deg2Rad);
				obj.transform.localPosition = Vector3.Lerp(showPos, hidePos, x);
			}
			else
			{
				// 位置合わせ
				obj.transform.localPosition = hidePos;
				animationTimer = animationTime;
				isAnimation = 0;
			}
		}

		public void Show(bool animated)
		{
			if(animated)
			{
				animationTimer = animationTime - animationTimer;
				isAnimation = 1;
			}
			else
			{
				obj.transform.localPosition = showPos;
				isAnimation = 0;
			}
		}

		public void Hide(bool animated)
		{
			if(animated)
			{
				animationTimer = animationTime - animationTimer;
				isAnimation = 2;
			}
			else
			{
				obj.transform.localPosition = hidePos;
				isAnimation = 0;
			}
		}
	}
}
