using UnityEngine;

public class UnitGraveController : MonoBehaviour
{
	public GameObject graveObj;     //! <墓オブジェクトのルート
	public tk2dSprite graveSprite;  //! <墓の画像
	public GameObject showEffect;   //! <ユニット復活演出オブジェクト

	private float animationTimer = 0.0f;    //! <アニメーション開始からの時間
	private bool isShowAnimation = false;   //! <出現アニメーション中かどうか
	private bool isHideAnimation = false;   //! <退場アニメーション中かどうか
	private float ShowAnimTime = 0.32f;     //! <出現アニメーションの所用時間[s]
	private float HideAnimTime = 0.6f;      //! <退場アニメーションの所用時間[s]

	#region Property
	public bool IsAnimation
	{
		get { return isShowAnimation || isHideAnimation; }
	}
	public bool IsShown
	{
		// The grave counts as shown while its alpha is above zero, even partway through a fade.
		get { return !Mathf.Approximately( graveSprite.color.a, 0.0f ); }
	}
	#endregion

	#region public関数
	void Awake()
	{
	}

	/// <summary>
	/// 初期化処理を行います
	/// </summary>
	/// <param name='stand'>
	/// スタンド
	/// </param>
	public void Setup( GameUtility.UnitStand stand )
	{
		if(UnityUtility.isPlayer( stand ))
			graveSprite.spriteId = graveSprite.GetSpriteIdByName( "stone_pawn01" );
		else
			graveSprite.spriteId = graveSprite.GetSpriteIdByName( "stone_pawn02" );
		// The grave starts fully transparent, so it stays hidden until Show is called.
		graveSprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

		this.isShowAnimation = false;
		this.isHideAnimation = false;
		this.animationTimer = 0f;
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		float deltaTime = Time.deltaTime;
		// Only one of these two methods acts in a given frame, because Show and Hide each clear
		// the other flag.
		this.ShowAnimation( deltaTime );
		this.HideAnimation( deltaTime );
	}

	/// <summary>
	/// 墓の表示を行います。
	/// </summary>
	/// <param name='soon'>
	/// 即時フラグ
	/// </param>
	public void Show( bool soon )
	{
		// 即時？
		if(soon)
			this.graveSprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		else
		{
			this.isShowAnimation = true;
			this.isHideAnimation = false;
			this.animationTimer = 0f;
		}
	}

	/// <summary>
	/// 墓の非表示を行います
	/// </summary>
	/// <param name='soon'>
	/// 即時フラグ
	/// </param>
	public void Hide( bool soon )
	{
		// Hiding immediately also stops any running animation, so the alpha stays at zero.
		if(soon)
		{
			this.isShowAnimation = false;
			this.isHideAnimation = false;
			this.graveSprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		}
		else
		{
			this.isShowAnimation = false;
			this.isHideAnimation = true;
			this.animationTimer = 0f;
		}
	}
	#endregion

	#region privateメソッド
	/// <summary>
	/// ユニットの出現演出を行います
	/// </summary>
	/// <param name='deltaTime'>
	/// FrameUpdateでの経過時間
	/// </param>
	private void ShowAnimation( float deltaTime )
	{
		if(!this.isShowAnimation)
			return;

		// ストップウォッチ加算
		this.animationTimer += deltaTime;

		float x = this.transform.localPosition.x;
		float y = 0f;
		float z = this.transform.localPosition.z;
		float ratio = ( this.animationTimer >= ShowAnimTime ) ? 1.0f : this.animationTimer / ShowAnimTime;

		// 出現中
		float alpha = 1.0f;

		// まだ出てない？
		if(ratio < 1.0)
		{
			float risingRate = 1.0f - ratio;			// 下が0.0に、上が1.0に近づく
			// The grave rises from 48 units above down to y = 0 while it fades in. At the halfway
			// point it sits at y = 24 with alpha 0.5.
			y = 48 * risingRate;
			alpha = ratio;
		}
		// 出終わった？
		else
		{
			// The appearance effect plays once, on the first frame after ShowAnimTime has passed.
			this.StartShowEffect();
			this.isShowAnimation = false;
		}

		this.transform.localPosition = new Vector3( x, y, z );
		this.graveSprite.color = new Color( 1.0f, 1.0f, 1.0f, alpha );
	}
 
	/// <summary>
	/// ユニットの撤退演出を行います
	/// </summary>
	/// <param name='deltaTime'>
	/// FrameUpdateでの経過時間
	/// </param>
	private void HideAnimation( float deltaTime )
	{
		if(!isHideAnimation)
			return;

		// ストップウォッチ加算
		this.animationTimer += deltaTime;

		float x = this.transform.localPosition.x;
		float y = 0f;
		float z = this.transform.localPosition.z;
		float ratio = (this.animationTimer >= HideAnimTime) ? 1.0f : this.animationTimer / HideAnimTime;

		// まだ消えない？
		float alpha = 0f;
		// The grave stays at y = 0 and fades out linearly over 0.6 seconds. After that the alpha
		// stays at 0.
		if(ratio < 1.0)
		{
			float risingRate = 1.0f - ratio;			// 下が0.0に、上が1.0に近づく
			y = 0;
			alpha = risingRate;
		}
		// 消えた？
		else
		{
			this.isHideAnimation = false;
		}
		this.transform.localPosition = new Vector3( x, y, z );
		this.graveSprite.color = new Color( 1.0f, 1.0f, 1.0f, alpha );
	}

	/// <summary>
	/// 出現演出用のエフェクトを再生する。
	/// </summary>
	private void StartShowEffect()
	{
		EffectController ec = this.showEffect.GetComponent<EffectController>();
		ec.Play();
	}
	#endregion
}
