/*
 * Fits UI to screens whose aspect differs from GameManager's target resolution. SetFit picks one
 * of two paths. On screens as wide as the target or wider, it calls SetWidthFit to scale the
 * listed sliced sprites horizontally. On taller screens, it lengthens sprites, cameras, colliders
 * and scroll areas by the extra height and shifts top, bottom and centre elements. Both paths
 * remember what they last applied in the prev* fields and apply only the difference, so SetFit can
 * rerun on status-bar or screen-size events without compounding, while Reset clears those fields.
 */
using UnityEngine;


public class UIAspectFitController : MonoBehaviour
{
	private static readonly string TAG = "UIAspectFitController";
	[SerializeField]
	GameObject[] SlicedSprites = null;
	[SerializeField]
	GameObject[] TopObjects = null;
	[SerializeField]
	GameObject[] BottomObjects = null;
	[SerializeField]
	GameObject[] CameraObjects = null;
	[SerializeField]
	GameObject[] TopCameraObjects = null;
	[SerializeField]
	GameObject[] BottomCameraObjects = null;
	[SerializeField]
	GameObject[] BoxColliderObjects = null;
	[SerializeField]
	GameObject[] MoveUpAnchorObjects = null;
	[SerializeField]
	GameObject[] CenterCameraObjects = null;
	[SerializeField]
	GameObject[] CenterAnchorObjects = null;
	[SerializeField]
	GameObject[] scrollViewObjects = null;
	[SerializeField]
	GameObject[] widthFitSlicedSprites = null;
	[SerializeField]
	GameObject rightBackButtonBase = null;
	[SerializeField]
	GameObject rightBackBUttonImage = null;
	[SerializeField]
	GameObject leftBackButtonBase = null;
	[SerializeField]
	GameObject leftBackBUttonImage = null;

	/// <summary>
	/// The prev* fields hold what the last SetFit applied. Each run adds only current minus
	/// previous, so objects must still be in the state the last run left them.
	/// </summary>
	float prevOffsetCenter = 0.0f;	// 前回のセンター値
	float prevLen = 0.0f;
	float prevRightBackButtonLen = 0.0f;
	float prevLeftBackButtonLen = 0.0f;
	float prevWidthScale = 1.0f;
	float prevHalfDX = 0.0f;
	/// <summary>
	/// Set on disable so that OnEnable reruns SetFit to catch up on events missed while
	/// unsubscribed; it is false on the first enable because Awake has already fitted.
	/// </summary>
	bool resumeFromDisable = false;



	// プレファブから作成された際に、SetFitを呼び出す
	public void Reset()
	{
		// Zeroing the stored values makes the next SetFit apply the full extension rather than a
		// delta, which assumes the objects are back at their unfitted layout.
		prevOffsetCenter = 0.0f;
		prevLen = 0.0f;
		prevRightBackButtonLen = 0.0f;
		prevLeftBackButtonLen = 0.0f;
		prevWidthScale = 1.0f;
		prevHalfDX = 0.0f;
		SetFit();
	}

	// Use this for initialization
	void Awake()
	{
		SetFit();
	}

	void OnEnable()
	{
		DeviceUtility.OnStatusBarChanged += SetFit;
		GameManager.Instance.OnScreenSizeChanged += SetFit;
		if (resumeFromDisable) {
			SetFit();
			resumeFromDisable = false;
		}
	}

	void OnDisable()
	{
		// アプリケーションが終了する際は何もしない
		if (UnityUtility.IsQuitting) {
			return;
		}
		DeviceUtility.OnStatusBarChanged -= SetFit;
		GameManager.Instance.OnScreenSizeChanged -= SetFit;
		resumeFromDisable = true;
	}

	private void SetFit()
	{
		var currentScreen = GameManager.Instance.GetScaledScreen();
		// Aspects are height over width, so a smaller value means a wider screen; an equal aspect
		// takes the width branch.
		float targetAspect = GameManager.Instance.targetResolution.y / GameManager.Instance.targetResolution.x;
		float currentAspect = currentScreen.y / currentScreen.x;
		
		if (currentAspect <= targetAspect) {
			// 16:9より横長の画面の場合、画面の枠いっぱいまで伸ばします
			SetWidthFit();

		}else{
			float targetMarginY = GameManager.Instance.targetResolution.y;
			float scaledMarginTop = GameManager.Instance.GetScaledMarginTop();
			float scaledMarginBottom =  GameManager.Instance.GetScaledMarginBottom();

			// This is half the difference between the top and bottom margins; for example, top 40
			// and bottom 20 give 10. Centred items move by the change in this value since the last
			// run.
			float currentOffsetCenter = (scaledMarginTop - scaledMarginBottom) * 0.5f;
			float centerMoveY = currentOffsetCenter - prevOffsetCenter;
			prevOffsetCenter = currentOffsetCenter;

			float totalScreenLen = currentScreen.y - scaledMarginTop - scaledMarginBottom;	
			// This is the extra height beyond the target height once both margins are removed; it
			// is negative when the margins take more than the screen's extra room.
			float extendLen = totalScreenLen - targetMarginY;

			// 現状と前回を比べて、動いた長さを調べます。
			float len;
			len = extendLen;
			len -= prevLen;
			prevLen = extendLen;

			float half = len / 2.0f;
			// oth takes the remainder, so half + oth always equals len. For example, an extendLen
			// of 100 after a previous 60 gives a len of 40, moving top items up 20 and bottom
			// items down 20.
			float oth = len - half;

			// SlicedSpriteのサイズを拡大
			foreach (var _s in SlicedSprites) {
				if (_s == null) {
					continue;
				}
				var sprite = _s.GetComponent<tk2dSlicedSprite>();
				var dimensions = sprite.dimensions;
				sprite.dimensions = new Vector2(dimensions.x, dimensions.y + len);
			}

			// 上部ObjectのLocalPositionを調整
			foreach (var _o in TopObjects) {
				if (_o == null) {
					continue;
				}
				var localPosition = _o.transform.localPosition;
				_o.transform.localPosition = new Vector3(localPosition.x, localPosition.y + half, localPosition.z);
			}
			// TopObjectsと同様に、半分シフトされるようにAnchorの移動幅を調整
			foreach (var _o in MoveUpAnchorObjects) {
				if( _o == null )continue;
				tk2dCustomCameraAnchor ca = _o.GetComponent< tk2dCustomCameraAnchor >();
				ca.offset = new Vector2(  ca.offset.x,  ca.offset.y + half );
			}
			// 下部ObjectはLocalPositionを半分下に移動
			foreach (var _o in BottomObjects) {
				if (_o == null) {
					continue;
				}
				var localPosition = _o.transform.localPosition;
				_o.transform.localPosition = new Vector3(localPosition.x, localPosition.y - oth, localPosition.z);
			}
			// カメラをの高さを拡大
			foreach (var _o in CameraObjects) {
				if (_o == null) {
					continue;
				}
				var cam = _o.GetComponent<tk2dCustomCamera>();
				var y = cam.forceResolution;
				cam.AddForceResolution(0f, len);
			}
			// 上部UIなのでOffsetもhalf上に移動
			foreach (var _o in TopCameraObjects) {
				if (_o == null) {
					continue;
				}
				var cam = _o.GetComponent<tk2dCustomCamera>();
				cam.AddOffset(0f, half);
			}
			foreach (var _o in BottomCameraObjects) {
				if (_o == null) {
					continue;
				}
				var cam = _o.GetComponent<tk2dCustomCamera>();
				cam.AddOffset(0f, -oth);
			}
			// Cameraの伸ばした要素の分、タッチ判定(BoxCollider)も増やす
			foreach (var _o in BoxColliderObjects) {
				if (_o == null) {
					continue;
				}
				var _boxCol = _o.GetComponent<BoxCollider>();
				var _size = _boxCol.size;
				_boxCol.size = new Vector3(_size.x, _size.y + len, _size.z);
			}
			// 中央ポジションにあるカメラのOffsetをセンター分だけずらす
			foreach (var _o in CenterCameraObjects) {
				if (_o == null) {
					continue;
				}
				var cam = _o.GetComponent<tk2dCustomCamera>();
				var y = cam.DefOffset;
				cam.AddOffset(0f, -centerMoveY);
			}
			// 中央ポジションにあるAnchorもOffset分移動させる
			foreach (var _o in CenterAnchorObjects) {
				if (_o == null) {
					continue;
				}
				var _ca = _o.GetComponent<tk2dCustomCameraAnchor>();
				if (_ca != null) {
					_ca.offset = new Vector2(_ca.offset.x, _ca.offset.y - centerMoveY);
				} else {
					_o.transform.AddLocalPositionY(-centerMoveY);
				}
			}
			// scrollViewObjectsに登録されているやから
			foreach (var _o in scrollViewObjects) {
				if (_o == null) {
					continue;
				}
				var _scroll = _o.GetComponent<UIScrollViewController>();
				if (_scroll != null) {
					// Only one scroll component is adjusted: UIScrollViewController is preferred,
					// UIDragViewController is the fallback, and objects with neither are left as
					// they are.
					_scroll.AddListCameraTopPosition(-len);
				} else {
					var _scrollEx = _o.GetComponent<UIDragViewController>();
					if (_scrollEx != null) {
						_scrollEx.AddListCameraRectHeight(-len);
					}
				}
			}

			// 報酬受け取りボタン(BackButton)
			const float DefaultHeight = 87;// 基本のサイズのた87
			const float DefaultOffsetY = 55;// 基本ボタンGameObject位置y。手動で慣らしました。
			const float MinButtonSize = 114;// 最小のサイズ。最低114
			const float MaxButtonSize = 210;// 最大のサイズ。最大210

			// スタイル変更により情報バーの高さが変わるため対応
			var infoBarArea = DefaultHeight - DefaultOffsetY + extendLen;

			var cutHeight = Mathf.Max(infoBarArea - MaxButtonSize, 0f);
			infoBarArea = (infoBarArea - cutHeight);// ドックやロゴを超えないように調整

			if (rightBackButtonBase != null && rightBackBUttonImage != null)
			{
				tk2dSlicedSprite _rb = rightBackButtonBase.GetComponent<tk2dSlicedSprite>();
				Vector2 vec = _rb.dimensions;
				vec.y = Mathf.Max(infoBarArea, MinButtonSize);	// 最低は114
				_rb.dimensions = vec;

				// The button position follows the capped extension, extendLen - cutHeight (178 in
				// the example above), applied as a delta from the previous run like the other
				// stored values.
				var backLen = (extendLen - cutHeight);
				var plusLen = backLen - prevRightBackButtonLen;
				prevRightBackButtonLen = backLen;
				Vector3 pos = rightBackButtonBase.transform.localPosition;
				pos.y += plusLen;
				rightBackButtonBase.transform.localPosition = pos;

				// The tap height is the smaller of the sprite height and the base's local y, and
				// the image is placed at -minh/2, half that height below the base's origin.
				var minh = Mathf.Min(_rb.dimensions.y, pos.y);
				var imagePos = rightBackBUttonImage.transform.localPosition;
				imagePos.y = -minh / 2.0f;
				rightBackBUttonImage.transform.localPosition = imagePos;

				// タップ範囲を拡大
				var col = rightBackBUttonImage.GetComponent<BoxCollider>();
				col.size = new Vector3(_rb.dimensions.x, minh, 1.0f);
				col.center = new Vector3(-imagePos.x, 0f, 0f);
			}
			if (leftBackButtonBase != null && leftBackBUttonImage != null)
			{
				// Sizing and positioning match the right button, tracked with the left button's
				// own stored length.
				tk2dSlicedSprite _rb = leftBackButtonBase.GetComponent<tk2dSlicedSprite>();
				Vector2 vec = _rb.dimensions;
				vec.y = Mathf.Max(infoBarArea, MinButtonSize);	// 最低は114
				_rb.dimensions = vec;

				var backLen = (extendLen - cutHeight);
				var plusLen = backLen - prevLeftBackButtonLen;
				prevLeftBackButtonLen = backLen;
				Vector3 pos = leftBackButtonBase.transform.localPosition;
				pos.y += plusLen;
				leftBackButtonBase.transform.localPosition = pos;

				var minh = Mathf.Min(_rb.dimensions.y, pos.y);
				var imagePos = leftBackBUttonImage.transform.localPosition;
				imagePos.y = -minh / 2.0f;
				leftBackBUttonImage.transform.localPosition = imagePos;

				var col = leftBackBUttonImage.GetComponent<BoxCollider>();
				col.size = new Vector3(_rb.dimensions.x, minh, 1.0f);
				col.center = new Vector3(-imagePos.x, 0f, 0f);
			}
		}
	}

	// 画面の左右に余白を作らず、横に延ばすメソッドです。
	void SetWidthFit()
	{
		var _g = GameManager.Instance;
		// 16:9未満にはしない(ピクセルずれ防止)
		if( _g.ScreenAspect <=  GameManager.DefaultAspect ){ return; }
		
		// 画面のピクセル情報
		var pixel = GameManager.Instance.GetScreenPixels();
		// basewidthとの差分（＝余白）
		var halfDX = (pixel.x - GameManager.DefaultScreenX) / 2;
		float widthScale = pixel.x / GameManager.DefaultScreenX;
		// For example, with a default width of 640 and 800 screen pixels, halfDX is 80 and
		// widthScale is 1.25; moveDX is the change in halfDX since the last run.
		float moveDX = halfDX - prevHalfDX;

		// Spriteの幅をスケール調整し、アンカー次第でpositionを調整
		foreach (var _s in widthFitSlicedSprites)
		{
			if (_s == null )
			{
				continue;
			}
			var sprite = _s.GetComponent<tk2dSlicedSprite>();
			var dimensions = sprite.dimensions;
			// Width grows by pixel.x / DefaultScreenX; only the change from the previous run's
			// scale is applied.
			var newdimensions = (dimensions.x*widthScale)/prevWidthScale;
			sprite.dimensions = new Vector2(newdimensions, dimensions.y);

			if (sprite.anchor == tk2dBaseSprite.Anchor.UpperLeft
			    || sprite.anchor == tk2dBaseSprite.Anchor.MiddleLeft
			    || sprite.anchor == tk2dBaseSprite.Anchor.LowerLeft)
			{
				var localPosition = sprite.transform.localPosition;
				// Left-anchored sprites shift left by moveDX, right-anchored ones shift right, and
				// centre-anchored ones are only resized. scale.x divided by its absolute value is
				// ±1, which flips the direction for mirrored sprites.
				localPosition.x -= (moveDX*sprite.scale.x)/Mathf.Abs(sprite.scale.x);
				sprite.transform.localPosition = localPosition;
			}
			else if (sprite.anchor == tk2dBaseSprite.Anchor.UpperRight
			    || sprite.anchor == tk2dBaseSprite.Anchor.MiddleRight
			    || sprite.anchor == tk2dBaseSprite.Anchor.LowerRight)
			{
				var localPosition = sprite.transform.localPosition;
				localPosition.x += (moveDX*sprite.scale.x)/Mathf.Abs(sprite.scale.x);
				sprite.transform.localPosition = localPosition;
			}
		}
		// These values are stored only after the loop, so every sprite in one run uses the same
		// previous scale.
		prevWidthScale = widthScale;
		prevHalfDX = halfDX;
	}
	
}
