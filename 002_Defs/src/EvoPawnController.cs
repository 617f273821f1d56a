/*
 * Drives a pawn sprite, badge and shadow through frame-timed animations: an appearance that
 * squashes, stretches, launches the pawn along a curve and bounces it, a fade-out that lifts it
 * away, and an opening that hovers, shakes and dissolves it. Appearance and opening share one step
 * index and step timer; each step interpolates until its time runs out, then resets the timer and
 * moves on. Build must run first, since Play and PlayOpen read its rank and badge flag, and
 * FadeOut rises from the landing point Play sets. Each sequence ends by calling its stored
 * callback and clearing it.
 */
using UnityEngine;
using System;

public class EvoPawnController : MonoBehaviour
{
	// ローカル
	public GameObject pawnObj;
	// ポーンスプライトのオブジェクト
	public GameObject pawnSpriteObj;
	// ポーンのスプライト
	private tk2dSprite pawnSprite;
	// ポーンの特殊アバターバッジのオブジェクト
	public GameObject badgeSpriteObj;
	// ポーンの特殊アバターバッジのスプライト
	private tk2dSprite badgeSprite;
	// ポーンの影のオブジェクト
	public GameObject shadowObj;
	// ポーンの影のスプライト
	private tk2dSprite shadowSprite;
	// ジャンプ時のSE
	public AudioClip jumpSE;
	// ポーンの出現アニメフラグ
	private bool isPawnAnimation = false;
	// ポーンの出現アニメ用タイマー
	private float pawnAnimationTimer = 0f;
	// ポーンの出現アニメ用タイム
	private float pawnAnimationTime = 0f;
	// ポーンのジャンプ中か
	private bool isPawnJumpAnimation = false;
	// ポーンのジャンプ中用タイマー
	private float pawnJumpAnimationTimer = 0f;
	// ポーンのジャンプ中用タイム
	private float pawnJumpAnimationTime = 0f;
	// ポーンのフェードアウト中か
	private bool isFadeOutAnimation = false;
	// ポーンのフェードアウト用タイマー
	private float fadeOutAnimationTimer = 0f;
	// ポーンのフェードアウト用タイム
	private float fadeOutAnimationTime = 0.2f;
	// ポーン変化のコールバック
	private Action playEnd = null;
	// ポーンフェードアウトのコールバック
	private Action fadeEnd = null;
	// ギミック獲得開封画面終了のコールバック
	private Action openEnd = null;
	// ギミック獲得開封画面の報酬表示演出再生コールバック
	private Action openEffIn = null;
	// ポーンの出現アニメ用項目タイム
	private float[] pawnAnimTime = { 0.16f, 0.1f, 0.1f, 0.1f, 0.2f, 0.1f, 0.1f };
	// ポーンの開封アニメ用項目タイム
	private float[] openPawnAnimTime = { 0.6f, 0.1f, 0.55f, 0.2f };
	// ポーンの開封In演出用項目タイム
	private float[] openPawnInAnimTime = { 0.3f,	0.1f, 0.2f, 0.2f };
	// ポーンの開封アニメのサブアニメのループ数
	private readonly int openPawnAnim03Cnt = 3;
	// ポーンの開封アニメのサブアニメ03のシェイク回数
	private readonly int openPawnAnim03ShakeCnt = 4;
	// ポーンアニメ種類分の関数
	private delegate void PawnAnimAction();

	// ポーンのジャンプ表現終点座標
	private Vector3 pawnEndPos = Vector3.zero;
	// ポーンのジャンプ表現用移動途中座標
	private Vector3 offCurve = Vector3.zero;
	// ポーンのカラー
	private Color pColor = new Color(0.172f, 0.125f, 0.368f);

	// ポーンのアニメ状態の現在項目指定用
	private int pawnAnimState;
	// ポーンの開封アニメフラグ
	private bool isOpenPawnAnimation = false;
	// ポーンの開封アニメの開始座標指定用
	private Vector3 pawnDefPos = Vector3.zero;
	// ポーンの開封アニメのサブアニメ03のループカウンタ
	private int openPawnAnim03Counter;

	// ギミックの出現終点座標
	private Vector3 endPos;
	// 希少度ランク
	private GameUtility.RarityRank rarityRank;
	// 特殊装飾ドロップ品扱いのバッジ表示フラグ
	private bool hasBadge;
	// ギミック開封画面で出現演出時のフラグ
	private bool onInAnim;

	/// <summary>
	/// The jump lasts as long as appearance steps 2 to 4 combined, 0.1 + 0.1 + 0.2 = 0.4 s. It
	/// starts when step 2 ends, so it overlaps steps 3 and 4, and step 5 waits out the remaining
	/// 0.1 s.
	/// </summary>
	void Awake()
	{
		pawnSprite = pawnSpriteObj.GetComponent<tk2dSprite>();
		badgeSprite = badgeSpriteObj.GetComponent<tk2dSprite>();
		shadowSprite = shadowObj.GetComponent<tk2dSprite>();

		pawnJumpAnimationTime = pawnAnimTime[2] + pawnAnimTime[3] + pawnAnimTime[4];
	}

	// Use this for initialization
	void Start() 
	{

	}

	/// <summary>
	/// PawnAnimation runs before PawnJumpAnimation, so a jump started by step 2 already advances in
	/// that same frame.
	/// </summary>
	void Update()
	{
		float deltaTime = Time.deltaTime;

		PawnAnimation(deltaTime);

		PawnJumpAnimation(deltaTime);

		FadeOutAnimation(deltaTime);

		OpenPawnAnimation(deltaTime);
	}

	/// <summary>
	/// The current step's duration is looked up by pawnAnimState before dispatching, so the index
	/// must stay within 0 to 6; PawnAnim06 wraps it back to 0.
	/// </summary>
	private void PawnAnimation(float deltaTime)
	{
		if (false == isPawnAnimation) { return; }
		
		pawnAnimationTime = pawnAnimTime[pawnAnimState];
		pawnAnimationTimer += deltaTime;

		var funcList = new PawnAnimAction[] 
		{ 
			PawnAnim00,
			PawnAnim01,
			PawnAnim02,
			PawnAnim03,
			PawnAnim04,
			PawnAnim05,
			PawnAnim06,
		};

		PawnAnimAction funcAnim = funcList[pawnAnimState];
		if (null != funcAnim) { funcAnim(); }
	}

	/// <summary>
	/// The badge follows the pawn's color only while active, so a hidden badge keeps its last
	/// color.
	/// </summary>
	private void SetPawnColor(Color c)
	{
		pawnSprite.color = c;

		if(badgeSpriteObj.activeSelf)
		{
			badgeSprite.color = c;
		}
	}

	/// <summary>
	/// Fades the tinted pawn from alpha 0 to 1 with SmoothStep over 0.16 s; at 0.08 s alpha is 0.5.
	/// </summary>
	private void PawnAnim00()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float p = Mathf.SmoothStep(0f ,1f, pawnAnimationTimer / pawnAnimationTime);
			SetPawnColor(new Color(pColor.r, pColor.g, pColor.b, p));
		}
		else
		{
			SetPawnColor(new Color(pColor.r, pColor.g, pColor.b, 1f));
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}

	/// <summary>
	/// Squashes height from 0.5 to 0.25 at width 0.5, eased out; Play set scale 0.5, so there is no
	/// jump at the start.
	/// </summary>
	private void PawnAnim01()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float x = Mathf.Sin(90f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			float fy = Mathf.Lerp(0.5f ,0.25f, x);
			pawnObj.transform.localScale = new Vector3(0.5f ,fy, 1f);
		}
		else
		{
			pawnObj.transform.localScale = new Vector3(0.5f ,0.25f, 1f);
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}

	/// <summary>
	/// Stretches with an ease-in, width 0.5 to 0.25 and height 0.25 to 0.5. Its end launches the
	/// jump: the timer is zeroed, the sound plays, and PawnJumpAnimation then owns the position
	/// while steps 3 and 4 keep reshaping the scale.
	/// </summary>
	private void PawnAnim02()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float x = 1f - Mathf.Cos(90f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			float fx = Mathf.Lerp(0.5f ,0.25f, x);
			float fy = Mathf.Lerp(0.25f ,0.5f, x);
			pawnObj.transform.localScale = new Vector3(fx ,fy, 1f);
		}
		else
		{
			pawnObj.transform.localScale = new Vector3(0.25f ,0.5f, 1f);
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
			
			pawnJumpAnimationTimer = 0f;
			SoundManager.Instance.PlayOneShot(jumpSE);
			isPawnJumpAnimation = true;
		}
	}

	private void PawnAnim03()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float x = Mathf.Sin(90f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			float fx = Mathf.Lerp(0.25f ,0.5f, x);
			float fy = Mathf.Lerp(0.5f ,1f, x);
			pawnObj.transform.localScale = new Vector3(fx ,fy, 1f);
		}
		else
		{
			pawnObj.transform.localScale = new Vector3(0.5f ,1f, 1f);
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}

	/// <summary>
	/// Reaches full scale while the shadow's alpha and scale both grow from 0 to 1 on the same
	/// ease.
	/// </summary>
	private void PawnAnim04()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float x = 1f - Mathf.Cos(90f * pawnAnimationTimer / pawnAnimationTime *Mathf.PI / 180f);
			float fx = Mathf.Lerp(0.5f ,1f, x);
			pawnObj.transform.localScale = new Vector3(fx ,1f, 1f);
			
			float s = Mathf.Lerp(0f, 1f, x);
			shadowSprite.color = new Color(1f ,1f, 1f, x);
			shadowSprite.scale = Vector3.one * s;
		}
		else
		{
			pawnObj.transform.localScale = new Vector3(1f ,1f, 1f);
			shadowSprite.color = new Color(1f ,1f, 1f, 1f);
			shadowSprite.scale = Vector3.one;
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}
	
	/// <summary>
	/// Holds its timer at 0 while the jump runs, so the bounce starts only after landing. sin of 0
	/// to 180 degrees rises and returns to 0, so the arc peaks 40 units above pawnEndPos at 0.05 s.
	/// </summary>
	private void PawnAnim05()
	{
		if(isPawnJumpAnimation)
		{
			pawnAnimationTimer = 0f;
		}
		else if (pawnAnimationTimer < pawnAnimationTime)
		{
			float x = Mathf.Sin(180f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			float posy = Mathf.Lerp(0f, 40f, x);
			pawnObj.transform.localPosition = new Vector3(pawnEndPos.x, pawnEndPos.y + posy, pawnEndPos.z);
		}
		else
		{
			pawnObj.transform.localPosition = pawnEndPos;
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}
	
	/// <summary>
	/// A lower 20-unit bounce; the sequence then clears its index and flag before calling playEnd.
	/// </summary>
	private void PawnAnim06()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float x = Mathf.Sin(180f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			float posy = Mathf.Lerp(0f, 20f, x);
			pawnObj.transform.localPosition = new Vector3(pawnEndPos.x, pawnEndPos.y + posy, pawnEndPos.z);
		}
		else
		{
			pawnObj.transform.localPosition = pawnEndPos;
			pawnAnimationTimer = 0f;
			pawnAnimState = 0;
			isPawnAnimation = false;

			if(null != playEnd)
			{
				// Cleared before the call so the callback runs once per Play.
				Action end = playEnd;
				playEnd = null;
				end();
			}
		}
	}

	/// <summary>
	/// Positions the pawn with GameUtility.BSplineCurve of the origin, pawnEndPos and offCurve at
	/// an eased-out fraction r, and blends its tint from pColor to white by the same r. At 0.2 s, r
	/// = sin 45° ≈ 0.71. The end snaps it to the landing point in white.
	/// </summary>
	private void PawnJumpAnimation(float deltaTime)
	{
		if(false == isPawnJumpAnimation) { return; }

		pawnJumpAnimationTimer += deltaTime;
		if (pawnJumpAnimationTimer < pawnJumpAnimationTime)
		{
			// 座標操作
			float r = Mathf.Sin(90f * pawnJumpAnimationTimer / pawnJumpAnimationTime * Mathf.PI / 180f);
			Vector3 pos = GameUtility.BSplineCurve(Vector3.zero, pawnEndPos, offCurve, r);
			pawnObj.transform.localPosition = pos;
			
			// カラー操作
			float cr = Mathf.Lerp(pColor.r, 1f, r);
			float cg = Mathf.Lerp(pColor.g, 1f, r);
			float cb = Mathf.Lerp(pColor.b, 1f, r);
			SetPawnColor(new Color(cr, cg, cb, 1f));
		}
		else
		{
			pawnObj.transform.localPosition = pawnEndPos;
			SetPawnColor(Color.white);
			pawnJumpAnimationTimer = 0f;
			isPawnJumpAnimation = false;
		}
	}

	/// <summary>
	/// Over 0.2 s the pawn rises toward 80 units above pawnEndPos while the pawn, badge and shadow
	/// fade and the shadow shrinks, all driven by one eased r. The height is taken from pawnEndPos,
	/// not the current position, so it depends on Play having set it.
	/// </summary>
	private void FadeOutAnimation(float deltaTime)
	{
		if(false == isFadeOutAnimation) { return; }

		fadeOutAnimationTimer += deltaTime;

		if(fadeOutAnimationTimer < fadeOutAnimationTime)
		{
			float r = Mathf.Sin(90f * fadeOutAnimationTimer / fadeOutAnimationTime * Mathf.PI / 180f);
			
			//座標
			float posY = Mathf.Lerp(0f, 80f, r);
			pawnObj.transform.localPosition = new Vector3(pawnEndPos.x, pawnEndPos.y + posY, pawnEndPos.z);

			// ポーンカラー
			SetPawnColor(new Color(1f, 1f, 1f, 1f - r));

			// ドロップの影
			shadowSprite.color = new Color(1f, 1f ,1f, 1f - r);
			shadowSprite.scale = Vector3.one * (1f - r);
		}
		else
		{
			fadeOutAnimationTimer = 0f;
			isFadeOutAnimation = false;

			if(null != fadeEnd)
			{
				fadeEnd();
				fadeEnd= null;
			}
		}
	}

	/// <summary>
	/// onInAnim selects the four entrance steps or the four opening steps, along with their
	/// durations. The last entrance step clears onInAnim and resets the index while
	/// isOpenPawnAnimation stays set, so the next frame continues with opening step 0.
	/// </summary>
	private void OpenPawnAnimation(float deltaTime)
	{
		if(false == isOpenPawnAnimation) { return; }
		
		PawnAnimAction[] funcList = null;
		if (onInAnim)
		{
			pawnAnimationTime = openPawnInAnimTime[pawnAnimState];
			funcList = new PawnAnimAction[]
			{ 
				OpenPawnInAnim01,
				OpenPawnInAnim02,
				OpenPawnInAnim03,
				OpenPawnInAnim04,
			};
		}
		else
		{
			pawnAnimationTime = openPawnAnimTime[pawnAnimState];
			funcList = new PawnAnimAction[]
			{ 
				OpenPawnAnim01,
				OpenPawnAnim02,
				OpenPawnAnim03,
				OpenPawnAnim04,
			};
		}

		pawnAnimationTimer += deltaTime;
		PawnAnimAction funcAnim = funcList[pawnAnimState];
		if (null != funcAnim) { funcAnim(); }
	}
	
	/// <summary>
	/// Pops the scale from 0.3 to 1.2 and the shadow from 0 to 0.7 over 0.3 s, forcing both opaque
	/// on every frame. It does not snap at the end; the next step starts from 1.2 regardless.
	/// </summary>
	private void OpenPawnInAnim01()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float r = Mathf.Sin(90f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			
			float scale = Mathf.Lerp(0.3f, 1.2f, r);
			pawnObj.transform.localScale = Vector3.one * scale;
			
			float shadowScale = Mathf.Lerp(0f, 0.7f, r);
			shadowSprite.scale = Vector3.one * shadowScale;

			SetPawnColor(Color.white);
			shadowSprite.color = Color.white;
		}
		else
		{
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}
	/// <summary>
	/// Over 0.1 s the pawn drops from the 60-unit offset that PlayOpen set onto pawnDefPos, and the
	/// shadow grows from 0.7 to 1.
	/// </summary>
	private void OpenPawnInAnim02()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			// 1 - cos runs from 0 to 1, so each Lerp goes from its start value to its end:
			// scale 1.2 to 1.0 and height 60 to 0 over the step.
			float r = 1f - Mathf.Cos(90f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			
			float scale = Mathf.Lerp(1.2f, 1f, r);
			pawnObj.transform.localScale = Vector3.one * scale;
			
			float shadowScale = Mathf.Lerp(0.7f, 1f, r);
			shadowSprite.scale = Vector3.one * shadowScale;
			
			float py = Mathf.Lerp(60f, 0f, r);
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + py, pawnDefPos.z);
		}
		else
		{
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}
	
	/// <summary>
	/// A 20-unit bounce over 0.2 s that ends snapped onto pawnDefPos.
	/// </summary>
	private void OpenPawnInAnim03()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float r = Mathf.Sin(180f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			float py = Mathf.Lerp(0f, 20f, r);
			
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + py, pawnDefPos.z);
		}
		else
		{
			pawnObj.transform.localPosition = pawnDefPos;
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}
	
	/// <summary>
	/// Only waits; once 0.2 s has passed it hands over to the opening steps.
	/// </summary>
	private void OpenPawnInAnim04()
	{
		if (pawnAnimationTimer > pawnAnimationTime)
		{
			pawnAnimationTimer = 0f;
			pawnAnimState = 0;
			onInAnim = false;
		}
	}

	/// <summary>
	/// Rises 120 units over 0.6 s as the shadow shrinks to 0.8; on arrival openEffIn fires once.
	/// </summary>
	private void OpenPawnAnim01()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			// 座標操作
			float r = Mathf.Sin((90f) * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			float py = Mathf.Lerp(0f, 120f, r);
			float shadowScale = Mathf.Lerp(1f, 0.8f, r);
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + py, pawnDefPos.z);
			shadowSprite.scale = Vector3.one * shadowScale;
		}
		else
		{
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + 120f, pawnDefPos.z);
			shadowSprite.scale = Vector3.one * 0.8f;

			if(null != openEffIn)
			{
				openEffIn();
				openEffIn = null;
			}

			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}
	
	/// <summary>
	/// Tilts pawnObj to -6 degrees over 0.1 s. The later steps leave this tilt in place.
	/// </summary>
	private void OpenPawnAnim02()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float r = Mathf.Sin((90f) * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			
			float pRot = Mathf.Lerp(0f, -6f, r);
			pawnObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, pRot));
		}
		else
		{
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}
	
	/// <summary>
	/// Runs 0.55 s cycles: the first half lifts the pawn from 120 to 140 while the shadow shrinks
	/// from 0.8 to 0.6, and the second half reverses both, so at 0.1375 s t = 0.5 and the height is
	/// 130. The shake rotates the sprite's own transform, not pawnObj; |sin| of four half-turns
	/// swings it between -6 and +6 four times per cycle, reaching +6 at 0.55/8 s. Counter values 0
	/// to 3 give four cycles, 2.2 s in total.
	/// </summary>
	private void OpenPawnAnim03()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			bool secondHalf = (pawnAnimationTimer > (pawnAnimationTime / 2));
			float t = secondHalf ? ((pawnAnimationTimer - pawnAnimationTime / 2) / (pawnAnimationTime / 2)) : (pawnAnimationTimer / (pawnAnimationTime / 2));
			
			float py = secondHalf ? Mathf.Lerp(140f, 120f, t) : Mathf.Lerp(120f, 140f, t);
			float sScale = secondHalf ? Mathf.Lerp(0.6f, 0.8f, t) : Mathf.Lerp(0.8f, 0.6f, t);

			// 左右のシェイクは別処理
			float shakeSin = Mathf.Abs(Mathf.Sin(180f * openPawnAnim03ShakeCnt * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f));
			float pRot = Mathf.Lerp(-6f, 6f, shakeSin);
			
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + py, pawnDefPos.z);
			pawnSprite.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, pRot));
			shadowSprite.scale = Vector3.one * sScale;
		}
		else if (openPawnAnim03Counter < openPawnAnim03Cnt)
		{
			pawnAnimationTimer = 0f;
			openPawnAnim03Counter++;
		}
		else
		{
			openPawnAnim03Counter = 0;
			pawnAnimationTimer = 0f;
			pawnAnimState = pawnAnimState + 1;
		}
	}
	
	/// <summary>
	/// Grows the scale to 1.4 while everything fades over 0.2 s, then stops the opening and calls
	/// openEnd once.
	/// </summary>
	private void OpenPawnAnim04()
	{
		if (pawnAnimationTimer < pawnAnimationTime)
		{
			float r = Mathf.Sin(90f * pawnAnimationTimer / pawnAnimationTime * Mathf.PI / 180f);
			
			//スケール
			float pScale = Mathf.Lerp(1f, 1.4f, r);
			pawnObj.transform.localScale = Vector3.one * pScale;
			
			// ポーンカラー
			SetPawnColor(new Color(1f, 1f, 1f, 1f - r));
			
			// ドロップの影
			shadowSprite.color = new Color(1f, 1f ,1f, 1f - r);
		}
		else
		{
			pawnAnimationTimer = 0f;
			pawnAnimState = 0;
			isOpenPawnAnimation = false;

			if(null != openEnd)
			{
				openEnd();
				openEnd = null;
			}
		}
	}

	public void Build(Vector3 _endPos, GameUtility.RarityRank _rarityRank, bool _hasBadge)
	{
		endPos = _endPos;
		rarityRank = _rarityRank;
		hasBadge = _hasBadge;
	}

	/// <summary>
	/// Resets every visual to the appearance start. The sprite name is the rank padded to two
	/// digits, so rank value 3 gives pawn_l03. The pawn begins transparent at half scale on the
	/// origin, and the shadow waits invisible at endPos.
	/// </summary>
	public void Play(Action _playEnd)
	{
		// ポーン化先の属性アイコンとカラーを設定

		pawnSprite.spriteId = pawnSprite.GetSpriteIdByName(string.Format("pawn_l{0:D2}", ((int)rarityRank)));

		UnityUtility.Active(badgeSpriteObj, hasBadge);

		// カラーのplayStart!
		SetPawnColor(new Color(pColor.r, pColor.g, pColor.b, 0f));
		
		// Transformをplayストート用に
		pawnObj.transform.localScale = Vector3.one * 0.5f;
		pawnObj.transform.localPosition = Vector3.zero;
		
		shadowSprite.color = new Color(1f, 1f, 1f, 0f);
		shadowObj.transform.localPosition = endPos;
		
		// 座標
		pawnEndPos = new Vector3(endPos.x, endPos.y, endPos.z - 0.1f);
		// pawnEndPos is endPos with z reduced by 0.1. offCurve sits halfway in x and z and 800 to
		// 1400 units above the landing height; for example, endPos (200, -100, 0) with a roll of
		// 1000 gives offCurve (100, 900, -0.05).
		float randomRange = UnityEngine.Random.Range(800f, 1400f);
		offCurve = new Vector3(pawnEndPos.x * 0.5f, pawnEndPos.y + randomRange, pawnEndPos.z * 0.5f);

		// 変化後のコールバック
		playEnd = _playEnd;

		// ポーン変化アニメの再生
		pawnAnimState = 0;
		pawnAnimationTimer = 0f;
		isPawnAnimation = true;
	}

	/// <summary>
	/// The pawn's current local position becomes the anchor for every opening step. With onInAnim
	/// the pawn starts transparent, at scale 0.3 and 60 units above the anchor; otherwise it starts
	/// fully shown at scale 1.
	/// </summary>
	public void PlayOpen(Action _openEffIn, Action _openEnd, bool _onInAnim = false)
	{
		// 終了時のコールバック
		openEnd = _openEnd;

		// 報酬を表示する演出再生時のコールバック
		openEffIn = _openEffIn;

		// 出現演出を行うかのフラグ
		onInAnim = _onInAnim;

		// 開封アニメの基準座標
		pawnDefPos = pawnObj.transform.localPosition;

		// ポーンのスプライトとバッジ表示のフラグ更新
		pawnSprite.spriteId = pawnSprite.GetSpriteIdByName(string.Format("pawn_l{0:D2}", ((int)rarityRank)));
		badgeSpriteObj.SetActive(hasBadge);

		if (onInAnim)
		{
			SetPawnColor(new Color(1f, 1f, 1f, 0f));
			shadowSprite.color = new Color(1f, 1f, 1f, 0f);
			pawnObj.transform.localScale = Vector3.one * 0.3f;
			shadowSprite.scale = Vector3.zero;
			
			pawnObj.transform.localPosition = new Vector3(pawnDefPos.x, pawnDefPos.y + 60f, pawnDefPos.z);
		}
		else
		{
			SetPawnColor(new Color(1f, 1f, 1f, 1f));
			shadowSprite.color = new Color(1f, 1f, 1f, 1f);
			pawnObj.transform.localScale = Vector3.one;
			shadowSprite.scale = Vector3.one;
		}

		// ポーンの開封アニメの再生
		pawnAnimState = 0;
		pawnAnimationTimer = 0f;
		isOpenPawnAnimation = true;
	}

	public void FadeOut( Action _fadeEnd)
	{
		fadeEnd = _fadeEnd;

		// ポーンのフェードアウトアニメスタート
		fadeOutAnimationTimer = 0f;
		isFadeOutAnimation = true;
	}
}
