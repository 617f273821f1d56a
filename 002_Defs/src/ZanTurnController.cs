/*
 * Shows the remaining turn count and keeps it in step with GamePlayManager. UpdateUI hides the
 * whole object when the game has no turn limit; otherwise it reloads the count and the area and
 * endurance labels. SetZanTurn starts a short pop animation on each change. Update, unless paused,
 * runs that animation and colors the number by how close it is to the warning count. Setup must be
 * called before Start, because SetNum reads the offsets array that Setup creates.
 */
using UnityEngine;

/// <summary>
/// 残りターン表示
/// </summary>
public class ZanTurnController : MonoBehaviour, IZanTurn
{
	/// <summary>
	/// 消し飛ぶ残りのオブジェクトをまとめたもの
	/// </summary>
	public GameObject				leftBase;
	
	/// <summary>残りターン数のオブジェクト</summary>
	public GameObject numObj;
	private tk2dTextMesh numText;
	
	/// <summary>エリアの残りターンオブジェクト</summary>
	public GameObject areaLabel;
	/// <summary>耐久エリアのラベルオブジェクト</summary>
	public GameObject enduranceLabel;
	/// <summary>残りターン数の調整量</summary>
	private float[]					offsets;
	
	/// <summary>現在の残りターン数</summary>
	private int zanTurn;
	/// <summary>残りターンの警告数</summary>
	private int warningTurn;
	[SerializeField]
	private bool left;
	public		bool Left{ get{return left;} }

#region Runtime Parameter
	/// <summary>一時停止フラグ</summary>
	private bool					isPause = false;
	/// <summary>アニメーションフラグ</summary>
	private bool					isAnimation = false;
	/// <summary>アニメーションタイマ</summary>
	private float					animationTimer;
	/// <summary>残りターンオブジェクト調整用スケール</summary>
	private Vector3 defScale = Vector3.one;

	private readonly float animationTime = 0.25f;
	
#endregion
	
#region Public Method
	
	/// <summary>
	/// 一時停止
	/// </summary>
	/// <param name="flag"></param>
	public void Pause( bool flag ) {
		isPause = flag;
	}

	/// <summary>
	/// ターン残数の警告数を指定
	/// </summary>
	/// <param name="_warningTurn">Warning turn.</param>
	public void Setup( int _warningTurn ) {
		warningTurn = _warningTurn;
		// Offsets for one-, two- and three-digit counts; only the first two differ between
		// multiplayer and single play.
		if ( GamePlayManager.Instance.IsMpMode ){
			offsets = new float[ 3 ] { -75f, -95.0f, -119.0f };
		} else {
			offsets = new float[ 3 ] { -53f, -87.0f, -119.0f };
		}
	}
	
	public void SetZanTurn( int _zanTurn, bool forceUpdateUI = false ) {
		// Runs only on a change unless forced. UpdateUI loads GamePlayManager's count first, then
		// the passed value replaces it, so the shown number is _zanTurn.
		if (zanTurn != _zanTurn || forceUpdateUI) {
			UpdateUI();
			zanTurn = _zanTurn;
			SetNum (zanTurn);
			animationTimer	= 0.0f;
			isAnimation		= true;
		}
	}
#endregion

#region Unity Event
	
	void Awake ()
	{
		numText = numObj.GetComponent<tk2dTextMesh>();
	}
	
	private void Start() {
		UpdateUI();		
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	private void Update () {
		
		// ポーズ中
		if ( isPause ) {
			// Pausing freezes both the pop animation and the warning blink.
			return;	
		}
		
		DoAnimation();
		DoAlert();
		
	}

#endregion

#region Update

	/// <summary>
	/// 描画の更新処理
	/// </summary>
	private void UpdateUI(){
		if (GamePlayManager.Instance.HasLimitTurn) {
			gameObject.SetActive( true );
			// The current text scale becomes the base size that the pop animation returns to.
			defScale = numText.scale;
			zanTurn = GamePlayManager.Instance.ZanTurn;
			SetNum (zanTurn);
			numText.Commit();
			UnityUtility.Active(areaLabel,  GamePlayManager.Instance.HasAreaTurn && !GamePlayManager.Instance.IsEnduranceArea);
			enduranceLabel.SetActive(GamePlayManager.Instance.IsEnduranceArea);
		} else {
			gameObject.SetActive( false );
		}
	}	

	/// <summary>
	/// アニメーションのアップデート
	/// </summary>
	private void DoAnimation() {
		
		// 何もしない
		if ( !isAnimation ) {
			return;	
		}
		
		// 時間の経過を進める
		animationTimer += Time.deltaTime;
		
		// タイマー最大値未満のとき
		if ( animationTimer < animationTime ) {
			
			// Half sine over 0.25 s: the scale peaks at 1.3 at 0.125 s and falls back, and the end
			// branch then restores defScale exactly.
			float rate	= Mathf.Sin( 180.0f * animationTimer / animationTime * Mathf.Deg2Rad );
			// 拡大
			float scaleRate = Mathf.Lerp( 1.0f, 1.3f, rate );
			numText.scale = defScale * scaleRate;
			numText.Commit();

		} else {
			// デフォルトのサイズに戻す
			numText.scale = defScale;
			numText.Commit();
			animationTimer	= 0f;
			isAnimation 	= false;
		}
	}
	
	/// <summary>
	/// 警告時のアップデート
	/// </summary>
	private void DoAlert() {
		
		// 通常色
		if ( zanTurn > warningTurn ) {
			numText.color = new Color( 1.0f, 0.9411765f, 0.019607844f, 1.0f );
			numText.Commit();
			return;
			// 最終ターン
		} else if ( zanTurn == 0 ) {
			numText.color = new Color( 0.9647059f, 0.043137256f, 0.043137256f, 1.0f );
			numText.Commit();
			return;
		}
		
		// 警告ターン以下のときは色を点滅させる
		float kWarningBlinkingSpeed	= 2f;
		// The 2 Hz sine runs from -1 to 1 and Color.Lerp clamps its factor to 0..1. In each 0.5 s
		// cycle the normal color therefore holds for half the time and fades to the final-turn
		// color and back in the other half.
		float rate = Mathf.Sin( 2.0f * Mathf.PI * kWarningBlinkingSpeed * Time.time );
		Color color = Color.Lerp( new Color( 1.0f, 0.9411765f, 0.019607844f, 1.0f ), new Color( 0.9647059f, 0.043137256f, 0.043137256f, 1.0f ), rate );
		numText.color = color;
		numText.Commit();
		
	}
#endregion

#region Private Method
	/// <summary>
	/// 残りターン数を設定
	/// オフセットの調整もここで
	/// </summary>
	/// <param name='num'>
	/// Number.
	/// </param>
	private void SetNum ( int num ) {
		
		string turnText = UnityUtility.NumString (zanTurn);
		numText.text = turnText;
		numText.Commit();
		
		// The digit count picks leftBase's x offset; for example, 12 has two digits and uses
		// offsets[1], -95 in multiplayer or -87 otherwise. The array covers one to three digits.
		float posX	= offsets[ turnText.Length - 1 ];
		
		Vector3 basePos = leftBase.transform.localPosition;
		leftBase.transform.localPosition = new Vector3( posX, basePos.y, basePos.z );
	}
}
#endregion
