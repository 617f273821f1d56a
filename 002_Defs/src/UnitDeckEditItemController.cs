/*
 * Controls one unit icon on the deck edit screen. It shows the unit cell, one mark object shared
 * by the decked and explore states, a selection mark with pulsing alpha, a disabled cover, a label
 * and a favorite mark. Awake looks up the components from the assigned objects and hides the
 * marks. disableObj must be assigned, because Awake uses it without a null check. Update runs the
 * sideways shake started by Shake, then the selection alpha pulse. OnReset turns every mark off
 * through the property setters.
 */
using UnityEngine;

/// <summary>
/// デッキ編集画面用のアイコン制御.
/// </summary>
public class UnitDeckEditItemController : MonoBehaviour
{
	private static readonly float ShakeTime = 0.3f; // シェイクを続ける時間. 
	
	public GameObject unitObj;
	private UnitCellController unit;
	
	public GameObject deckedMarkObj; // デッキ編成済みマーク
	private tk2dSprite deckedMark;
	private DeckedBlinker deckedBlinker;
	
	public GameObject selectedMarkObj; // 選択マーク
	public tk2dSlicedSprite selectedMark;
	
	public GameObject disableObj; // 選択不可オブジェクト
	
	public GameObject labelObj;
	private tk2dTextMesh label;
	
	public GameObject anchor;
	
	public GameObject favoriteObj;

	public bool IsRemoveItem = false;

	private float shakeTimer = 0f;							// シェイクする時間. 
	private float rad = 0f;									// 選択UIのアルファアニメーション用

	bool isDecked = false;
	bool isExplore = false;
	
	
	public UnitModel unitModel
	{ get { return unit.unitModel; } }
	
	/// <summary>
	/// DeckedMark and ExploreMark switch the same deckedMarkObj and sprite. Whichever of them
	/// changes last decides whether the mark shows and which sprite it uses.
	/// </summary>
	public bool DeckedMark
	{
		get {return isDecked; }
		set
		{
			// The setter acts only when the value changes, so setting true twice does not apply
			// the sprite again.
			if (isDecked != value) {
				isDecked = value;
				deckedMarkObj.SetActive(value);
				
				if (value) {
					deckedMark.spriteId = deckedMark.GetSpriteIdByName("mmh_icon01");
				}
			}
		}
	}
	
	public bool ExploreMark
	{
		get {return isExplore; }
		set
		{
			if (isExplore != value) {
				isExplore = value;
				deckedMarkObj.SetActive(value);
				if (value) {
					deckedMark.spriteId = deckedMark.GetSpriteIdByName("mmh_icon04");
				}
			}
		}
	}
	
	public bool SelectedMark
	{
		get { if( selectedMarkObj == null ) return false; return selectedMarkObj.activeSelf; }
		// Resetting rad restarts the alpha pulse from the start of its phase each time the mark is
		// set.
		set { selectedMarkObj.SetActive(value); rad = 0.0f; }
	}
	
	public tk2dTextMesh Label
	{ get { return label; } }
	
	public bool Disabled
	{
		get { return disableObj.activeSelf; }
		set { disableObj.SetActive(value); }
	}
	
	public bool Favorite
	{
		set {
			if (favoriteObj != null) {
				favoriteObj.SetActive(value);
			}
		}
	}

	// Use this for initialization
	void Awake()
	{
		// デッキ編成済みマーク
		if (deckedMarkObj != null) {
			deckedMarkObj.SetActive(false);
			deckedMark = deckedMarkObj.GetComponent<tk2dSprite>();
			deckedBlinker = deckedMarkObj.GetComponent<DeckedBlinker>();
		}

		// 選択マーク
		if (selectedMarkObj != null) {
			selectedMarkObj.SetActive(false);
			selectedMark = selectedMarkObj.GetComponent<tk2dSlicedSprite>();
		}

		// 選択不可オブジェクト
		disableObj.SetActive(false);
		
		if (unitObj != null) {
			unit = unitObj.GetComponent<UnitCellController>();
		}

		if (labelObj != null) {
			label = labelObj.GetComponent<tk2dTextMesh>();
		}
	}

	// Update is called once per frame
	void Update()
	{
		// shakeTimer counts down from 0.3. Worked example: at 0.125 the scale is 2.5 and sin(2.5π)
		// is 1, so x is 2.5. At 0.15, sin(3π) is 0, so x is 0. The swing shrinks in a straight
		// line from 6 to 0, one cycle every 0.1 seconds, which gives three cycles in all.
		if( 0.0f < shakeTimer )
		{
			shakeTimer -= Time.deltaTime;
			Vector3 objLocalPos = this.anchor.transform.localPosition;

			if( shakeTimer <= 0.0f )
			{
				// When time runs out, x snaps back to 0 so the icon rests at its anchor.
				objLocalPos.x = 0.0f;
			}
			else
			{
				// 時間経過で減衰していくサイン波を使用.
				float scale = shakeTimer * 20.0f;
				objLocalPos.x = Mathf.Sin( shakeTimer * Mathf.PI * 20.0f ) * scale;
			}

			this.anchor.transform.localPosition = objLocalPos;
		}

		// 選択UIのアルファアニメーション.
		if( SelectedMark )
		{
			Color color             = this.selectedMark.color;
			// MenuUtility.SelectItemAlphaUpdater advances rad through the ref argument and returns
			// the alpha for this frame.
			color.a                 = MenuUtility.SelectItemAlphaUpdater( ref rad );
			this.selectedMark.color = color;
		}
	}


	/// <summary>
	/// ユニット情報のセットアップ.
	/// </summary>
	public void Setup(UnitModel unitModel)
	{
		unit.Setup(unitModel, false);

		if (favoriteObj != null) {
			// The favorite mark follows MenuManager's favorite list, looked up by the unit's Uid.
			favoriteObj.SetActive(MenuManager.Instance.FavoriteUnitContains(unitModel.Uid));
		}
	}

	public void SetLabel(string _label)
	{
		if (label != null) {
			label.text = _label;
			label.Commit();
		}
	}
	
	/// <summary>
	/// ラベルのグラデーション指定(x,y)
	/// </summary>
	public void SetLabelGradient(int x, int y)
	{
		if (label != null) {
			label.textureGradientX = x;
			label.textureGradientY = y;
			label.Commit();
		}
	}

	/// <summary>
	/// シェイク処理開始.
	/// </summary>
	public void Shake()
	{
		// Calling Shake during a shake resets it to the full 0.3 seconds.
		this.shakeTimer = ShakeTime;
	}

	/// <summary>
	/// デッキ編成済みマークの初期化
	/// </summary>
	public void ResetDeckedBlinker() {
		if (deckedBlinker != null) {
			deckedBlinker.Reset();
		}
	}

	/// <summary>
	/// 状態リセット.
	/// </summary>
	public void OnReset()
	{
		if (this.unit != null)
		{
			unit.Clear();
		}

		// Using the property setters, not the fields, makes the marks' GameObjects deactivate too.
		this.DeckedMark = false;
		this.ExploreMark = false;
		this.SelectedMark = false;
		this.Disabled = false;
		this.Favorite = false;

		ResetDeckedBlinker();
	}
}
