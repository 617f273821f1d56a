/*
 * Draws one numbered segment of a horizontal HP bar from four sprites: background, trailing effect
 * bar, current bar and blink bar. The object's name is parsed as the segment index, which picks
 * its colour table and whether it is shown at all. Setup places the segment offx pixels along the
 * full bar, leftward for the player side. The Current and EffValue setters turn a pixel position
 * on the full bar into this segment's visible width.
 */
using UnityEngine;

public class UnitHpGaugeBar : MonoBehaviour {
	public GameObject currentBarObj;
	public GameObject effBarObj;
	public GameObject blinkBarObj;
	public GameObject bgBarObj;
	/// <summary>
	/// DisableCheck collapses segments with index 3 or above to zero size.
	/// </summary>
	public readonly int ALL_BAR_NUM = 3;

    private tk2dSlicedSprite currentBar;
	private tk2dSlicedSprite effBar;
    private tk2dSlicedSprite blinkBar;
    private tk2dSlicedSprite bgBar;
	public  tk2dSlicedSprite CurrentBar{
		get{return currentBar;}
	}
	public  tk2dSlicedSprite EffBar{
		get{return effBar;}
	}
    public  tk2dSlicedSprite BlinkBar{
        get{return blinkBar;}
    }
    public  tk2dSlicedSprite BgBar{
        get{return bgBar;}
    }

	
	private Vector3 defaultPos;
	private float offx;
	private int index;
	private Vector2 allBarDim = Vector2.one;
	private float oneBarDimx = 1f;
    private float oneBarWidth = 1f;
    private GameUtility.UnitStand stand;
    private bool isOverlayBar;
    public Vector2 AllBarDim{
        get{return allBarDim;}
    }

    private void SyncObject(){
	    currentBar = currentBarObj.GetComponent<tk2dSlicedSprite>();
		blinkBar  = blinkBarObj.GetComponent<tk2dSlicedSprite>();
        effBar    = effBarObj.GetComponent<tk2dSlicedSprite>();
        bgBar     = bgBarObj.GetComponent<tk2dSlicedSprite>();

        // The background sprite's position and size at load define the full bar that every segment
        // slices from.
        defaultPos = bgBar.transform.localPosition;
        allBarDim = bgBar.dimensions;
        currentBar.dimensions = allBarDim;
        blinkBar.dimensions = allBarDim;
        bgBar.dimensions = allBarDim;
		effBar.dimensions = allBarDim;

        colorCurrent = GameUtility.AttrColorTable[0];
        colorEff = new Color(220.0f / 255.0f, 220.0f / 255.0f, 200.0f / 255.0f, 1.0f);
        colorBg = new Color(151.0f / 255.0f, 149.0f / 255.0f, 146.0f / 255.0f, 1.0f);
	}

	public void Awake () {
		// int.Parse throws unless the GameObject name is a plain integer such as 0, 1 or 2.
		index = int.Parse(this.name);
        SyncObject();

		//bug: 描画が上下逆になるので苦肉の策
		bgBarObj.transform.localPosition = new Vector3(bgBarObj.transform.localPosition.x, bgBarObj.transform.localPosition.y, -0.05f);
		// Depths step from -0.05 for bg through eff and current to -0.20 for blink, fixing the
		// draw order of the four layers.
		blinkBarObj.transform.localPosition = new Vector3(blinkBarObj.transform.localPosition.x, blinkBarObj.transform.localPosition.y, -0.20f);
		currentBarObj.transform.localPosition = new Vector3(currentBarObj.transform.localPosition.x, currentBarObj.transform.localPosition.y, -0.15f);
		effBarObj.transform.localPosition = new Vector3(effBarObj.transform.localPosition.x, effBarObj.transform.localPosition.y, -0.10f);
	}
	
    public void Setup(long firstHp , long allGaugeMaxHp , float offsetx, float oneBarw , GameUtility.Attr unitattr, GameUtility.UnitStand unitstand, bool _isOverlayBar = false){
        isOverlayBar = _isOverlayBar;
        // Adding 0.5 and truncating rounds positive widths to the nearest whole pixel, e.g. 99.6
        // becomes 100.
        oneBarWidth = (int)(oneBarw + 0.5f);
		offx = (int)(offsetx + 0.5f);
		stand = unitstand;
        SetAttr(unitattr);

        UpdateColor();

		//render region
		CalcGageSize ();
		CalcGagePos ();
		DisableCheck ();

		// Maps HP to a pixel position on the full bar, e.g. width 300 with firstHp 500 of 1000
		// gives 150. This must follow CalcGageSize, which sets the oneBarDimx that Current
		// subtracts.
		Current = (int)( allBarDim.x * ((double)firstHp/allGaugeMaxHp));
	}

	public void SetAttr(GameUtility.Attr _attr){
        // Segment 0 uses the base attribute colour; segment n uses row n-1 of the HP-up table, so
        // each stacked bar gets its own shade.
        colorCurrent = index == 0 ? GameUtility.AttrColorTable[(int)_attr] : GameUtility.AttrColorTableHpUp[index - 1][(int)_attr];
        UpdateColor();
    }

    private void UpdateColor(){
        // colorBg and colorCurrent read back from the sprites themselves, so this re-applies the
        // colours already on them.
        bgBar.color = colorBg;
        currentBar.color = colorCurrent;
    }

	private void CalcGageSize() {
		oneBarDimx = offx;
        currentBar.dimensions = new Vector2(oneBarWidth, allBarDim.y);
        blinkBar.dimensions = new Vector2(oneBarWidth, allBarDim.y);
		effBar.dimensions = new Vector2(oneBarWidth, allBarDim.y);
        bgBar.dimensions = new Vector2(oneBarWidth, allBarDim.y);
	}

	private void CalcGagePos(){
		float add = 0f;
		if(UnityUtility.isPlayer(stand)){
			// Player-side segments shift leftward from defaultPos; all others shift rightward.
			add = -oneBarDimx;
		}else{
			add =  oneBarDimx;
		}
        currentBarObj.transform.localPosition = new Vector3(defaultPos.x + add, defaultPos.y, currentBarObj.transform.localPosition.z);
        blinkBarObj.transform.localPosition = new Vector3(defaultPos.x + add, defaultPos.y, blinkBarObj.transform.localPosition.z);
        effBarObj.transform.localPosition = new Vector3(defaultPos.x + add, defaultPos.y, effBarObj.transform.localPosition.z);
        bgBarObj.transform.localPosition = new Vector3(defaultPos.x + add, defaultPos.y, bgBarObj.transform.localPosition.z);
	}

	private void DisableCheck(){
		if(index >= ALL_BAR_NUM){
			currentValue = 0;
			effValue = 0;
            currentBar.dimensions = new Vector2(0.0f, 0.0f);
            blinkBar.dimensions = new Vector2(0.0f, 0.0f);
			effBar.dimensions = new Vector2(0.0f, 0.0f);
            bgBar.dimensions = new Vector2(0.0f, 0.0f);
        }
        if(index > 0){
            // 0番以外はblinkいならないよ
            blinkBarObj.SetActive(false);
        }
        if(index == 0){
			// Segment 0's background shows only as a black backing for an overlay bar.
			bgBarObj.SetActive (isOverlayBar);
            if(isOverlayBar){
                bgBar.color = Color.black;
            }
        }
	}

	private int oneMax;//ひとつのバーの最大値
	private int currentValue;
	private int effValue;

	public int OneMax{
		get{return oneMax;}
		set{oneMax = value;}
	}

	public int Current
	{
		get{return currentValue;}
		set{
			// Before Awake has fetched the sprites, the value is discarded rather than stored.
			if(currentBar != null && blinkBar != null){
				currentValue = value;
				// Example: with oneBarDimx 100 and oneBarWidth 100, value 150 gives w 50, value
				// 250 is capped at 100, and value 80 floors at 0. Each segment therefore fills
				// only its own slice of the full bar.
				int w = (int)(value - oneBarDimx);
                if (w > oneBarWidth) {
                    w = (int)oneBarWidth;
                }
				else if (w < 0) {
					w = 0;
				}
				Vector2 d = new Vector2(w, allBarDim.y);
				currentBar.dimensions = d;
                // The blink bar always mirrors the current bar's width.
                blinkBar.dimensions = d;
			}
		}
	}

	public int EffValue
	{
		get{return effValue;}
		set{
			
			if(effBar != null){
				effValue = value;
				// Uses the same slicing as Current, applied to the trailing bar only.
				int w = (int)( value - oneBarDimx);
                if (w > oneBarWidth) {
                    w = (int)oneBarWidth;
                } else if (w < 0) {
					w = 0;
				}
				Vector2 d = new Vector2(w, allBarDim.y);
				effBar.dimensions = d;
			}
		}
	}

    /// <summary>
    /// These colour properties keep no field of their own; they read and write the sprite colour
    /// directly, so SyncObject must have run first.
    /// </summary>
    public Color colorCurrent{
        get { return currentBar.color;}
        set {
            currentBar.color = value;
        }
    }

    public Color colorEff{
        get { return effBar.color;}
        set {
            effBar.color = value;
        }
    }

    public Color colorBg {
        get { return bgBar.color; }
        set {
            bgBar.color = value;
        }
    }
}
