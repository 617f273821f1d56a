/*
 * Controls a left or right arrow button that switches the unit detail view. When activated or
 * deactivated it fades its base sprite and arrow in or out. While it is both active and enabled,
 * it pulses a second glowing arrow. The button works only when the switch is both active and
 * enabled. The arrows face left for the left-side button and are mirrored again in awaken mode.
 */
using UnityEngine;

/// <summary>
/// ユニット情報画面左右切り替え用コントローラ.
/// </summary>
public class UnitDetailSwitchController : MonoBehaviour
{
	private const float FadeTime = 0.2f; // 表示切り替え演出にかかる時間.
	private const float MoveTime = 1.0f; // 可変時間移動の基準.

	[SerializeField] private bool isLeft = false; // 表示装飾が左か右かどうか. 
	[SerializeField] private GameObject arrowObj; // 表示装飾矢印アイコン.
	private tk2dSprite arrowSprite;
	[SerializeField] private GameObject blinkArrowObj;
	private tk2dSprite blinkArrowSprite;
	private tk2dSprite baseSprite;

	private tk2dUIButton button;

	private float counter = 0; // 矢印アニメーション. 時間経過でサイン波になる用の期間.

	private bool isEnable;
	private bool isAwaken;
	private bool isActive = true;

	private float activeOnOff = 1.0f;

	/// <summary>
	/// クラスを有効化の設定.
	/// </summary>
	/// <param name="isActive_">True アクティブにする.</param>
	public void SetActive(bool isActive_)
	{
		if (this.isActive == isActive_) {
			return;
		}

		this.isActive = isActive_;
		// Restarts the glow cycle from zero each time the active state changes.
		this.counter = 0;

		this.SetButtonDisable();

		if (this.arrowSprite != null) {
			if (!this.isActive) {
				ResetBrightness();
			}
			// Example: a left-side arrow in awaken mode gives -1 × -1 = 1, so it faces right.
			float scaleX = this.isLeft ? -1 : 1;
			if (this.isAwaken) {
				scaleX *= -1.0f;
			}
			this.arrowSprite.scale = new Vector3(scaleX, 1);
			this.blinkArrowSprite.scale = new Vector3(scaleX, 1);
		}
	}

	/// <summary>
	/// ユニットが切り替えが出来るかどうかの情報を設定.
	/// </summary>
	/// <param name="isEnable_">True 可能.</param>
	///	<param name="isAwaken_">True 覚醒切り替え.</param>
	public void SetSwitch(bool isEnable_, bool isAwaken_)
	{
		if (this.isEnable != isEnable_) {
			this.counter = 0;
		}

		this.isEnable = isEnable_;
		this.isAwaken = isAwaken_;

		this.SetButtonDisable();

		if (this.arrowSprite != null) {
			// The sprite shows whether switching is possible.
			this.arrowSprite.SetSprite(this.isEnable ? "mms_arrow02_awk" : "mms_arrow03_awk");
			float scaleX = this.isLeft ? -1 : 1;
			if (this.isAwaken) {
				scaleX *= -1.0f;
			}
			this.arrowSprite.scale = new Vector3(scaleX, 1);
			this.blinkArrowSprite.scale = new Vector3(scaleX, 1);
		}

		// 切り替え出来ない場合はライトアップは送らない.
		if (!this.isEnable)
		{
			ResetBrightness();
		}
	}

	// Use this for initialization
	void Awake()
	{
		this.baseSprite = this.gameObject.GetComponent<tk2dSprite>();
		this.arrowSprite = this.arrowObj.GetComponent<tk2dSprite>();
		this.blinkArrowSprite = this.blinkArrowObj.GetComponent<tk2dSprite>();
		this.button = this.GetComponent<tk2dUIButton>();
	}

	private void Start()
	{
		SetButtonDisable();
		SetSwitch(this.isEnable, this.isAwaken);

		// スプライト、アローの表示制御.
		this.activeOnOff = 0.0f;
		// Both sprites start transparent with activeOnOff at 0, so Update fades them in once the
		// switch is active.
		this.baseSprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		this.arrowSprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
	}
	
	// Update is called once per frame
	void Update()
	{
		// 有効化/無効化の表示を制御.
		if ( this.isActive && this.activeOnOff != 1.0f )
		{
			// Adding deltaTime divided by 0.2 fills to 1 in 0.2 seconds, about 0.083 per frame at
			// 60 frames per second.
			this.activeOnOff = Mathf.Min( this.activeOnOff + Time.deltaTime / FadeTime, 1.0f );
			Color color = new Color( 1.0f, 1.0f, 1.0f, this.activeOnOff );
			this.baseSprite.color = color;
			this.arrowSprite.color = color;
		}
		else if ( !this.isActive && this.activeOnOff != 0.0f )
		{
			this.activeOnOff = Mathf.Max( this.activeOnOff - Time.deltaTime / FadeTime, 0.0f );
			this.baseSprite.color = new Color( 1.0f, 1.0f, 1.0f, this.activeOnOff );
			// During fade-out only the base fades; the arrow disappears at once.
			this.arrowSprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		}
		else if ( this.isActive && this.isEnable )
		{
			this.counter += Time.deltaTime;
			if (MoveTime < this.counter)
			{
				// Taking 1 away wraps the counter. This matches MoveTime only because MoveTime is
				// 1.0.
				this.counter--;
			}

			SetBrightness(this.counter / MoveTime);
		}
	}

	private void SetButtonDisable() {
		if (this.button != null) {
			this.button.Disable = !(this.isActive && this.isEnable);
		}
	}

	/// <summary>
	/// 発光していく矢印の制御.
	/// </summary>
	/// <param name="progress">0.0から1.0間の数値</param>
	private void SetBrightness(float progress) 
	{
		if (this.blinkArrowSprite == null) {
			return;
		}

		// 円運動させて矢印の透明度を動かす.
		float alpha = Mathf.Sin(Mathf.PI * progress);
		this.blinkArrowSprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}

	/// <summary>
	/// 発光していく矢印のリセット.(非発光の状態に戻す)
	/// </summary>
	private void ResetBrightness()
	{
		if (this.blinkArrowSprite == null) {
			return;
		}
		
		this.blinkArrowSprite.color = new Color(1.0f, 1.0f, 1.0f, 0);
	}

}
