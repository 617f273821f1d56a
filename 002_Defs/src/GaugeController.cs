/*
 * Draws one layer of a stacked HP gauge: max HP is split into bars of fixed size, and g_index
 * picks which slice this controller shows. Awake finds the four child sprites by name. UpdateGauge
 * clamps the current and effect HP into this slice, sizes the HP, effect and blink sprites, and
 * picks colours by parity so that neighbouring layers alternate. SetAttr only recolours, using the
 * count and index kept from the last UpdateGauge.
 */
using UnityEngine;

public class GaugeController : MonoBehaviour
{
    public GameObject blinkObj;
    public GameObject currentObj;
    public GameObject effObj;

    public GameObject bgObj;

    private tk2dSlicedSprite hpbar;
    private tk2dSlicedSprite effbar;
    private tk2dSlicedSprite bgbar;
    private tk2dSlicedSprite blinkbar;

    /// <summary>
    /// Awake matches these names against the child sprites in IdType order.
    /// </summary>
    public string[] identifier = new string[] { "HpGauge", "ShowHpGauge", "Bg", "Blink_mask" };

    // 複数バーの表示
    private int nGauges;
    private int g_index;

    private long allmax;
    private long animNow;
    private long animEff;
    private GameUtility.Attr attr = GameUtility.Attr.None;

    private long onegauge = UnitHpGaugeController.GVM_ONE_GAUGE_HP;
    private readonly float blinkSpd = UnitHpGaugeController.blinkAnimationSpeed;

    private Vector2 defBarDim = Vector2.zero;

    private void Awake()
    {
        tk2dSlicedSprite[] hpbarSprites = GetComponentsInChildren<tk2dSlicedSprite>();

        if (hpbarSprites != null)
        {
            foreach (tk2dSlicedSprite hpbarSprite in hpbarSprites)
            {
                if (hpbarSprite.name == this.identifier[(int)IdType.Normal]) hpbar = hpbarSprite;
                else if (hpbarSprite.name == this.identifier[(int)IdType.Effect]) effbar = hpbarSprite;
                else if (hpbarSprite.name == this.identifier[(int)IdType.Bg]) bgbar = hpbarSprite;
                else if (hpbarSprite.name == this.identifier[(int)IdType.Blink]) blinkbar = hpbarSprite;
            }
        }
    }

    public void SetAttr(GameUtility.Attr set_attr)
    {
        this.attr = set_attr;

        ResetGaugeColor();
    }

    /// <summary>
    /// 自分のバーの中で、HPが回避UPの割合未満
    /// </summary>
    private bool isBlink
    {
        // Only layer 0, the lowest HP slice, blinks, and only while the effect bar is narrower
        // than DodgeUpHpRate of the full width.
        get { return (this.g_index == 0 && (this.effbar.dimensions.x / this.defBarDim.x) < GameUtility.DodgeUpHpRate); }
    }

    public void UpdateGauge(int index, long hp, long maxhp, long effv, long oneBarW, Vector2 onebarDim, GameUtility.Attr gauge_attr)
    {
        if (index < 0)
        {
            effbar.dimensions = Vector2.zero;
            hpbar.dimensions = Vector2.zero;
            blinkbar.dimensions = Vector2.zero;
            return;
        }

        this.g_index = (index < 0 ? 0 : index);

        this.animEff = effv;
        this.animNow = hp;
        this.attr = gauge_attr;
        this.allmax = maxhp;

        this.defBarDim = onebarDim;

        // maxhp and oneBarW should be positive, since onegauge divides. A max below one bar gives
        // a single bar, and nGauges rounds up: maxhp 2500 with oneBarW 1000 gives 3.
        this.onegauge = maxhp < oneBarW ? maxhp : oneBarW;

        this.nGauges = (int)((this.allmax / this.onegauge) + (this.allmax % this.onegauge == 0 ? 0 : 1));

        long minid1 = onegauge * (this.g_index > 0 ? this.g_index : 0);
        long maxid1 = minid1 + onegauge;

        // Values are clamped into this layer's range. For layer 1 with bars of 1000, the range is
        // 1000 to 2000: 1600 HP gives 0.6 of onebarDim.x, 500 gives 0, and 2300 gives a full bar.
        long effv_g = this.animEff <= minid1 ? minid1 : (this.animEff > maxid1 ? maxid1 : this.animEff);
        long animNow_g = this.animNow <= minid1 ? minid1 : (this.animNow > maxid1 ? maxid1 : this.animNow);

        long ov = 0;
        double t = 0;
        {
            {
                ov = effv_g - minid1;
                t = (double)ov / (double)this.onegauge;
                effbar.dimensions = new Vector2((long)(onebarDim.x * t), onebarDim.y);
            }
            {
                ov = animNow_g - minid1;
                t = (float)ov / (float)this.onegauge;
                hpbar.dimensions = new Vector2((long)(onebarDim.x * t), onebarDim.y);
            }

            // 色を変え
            hpbar.color = this.GetColor();
            // ブレンクの位置計算
            if (this.isBlink)
            {
                blinkbar.dimensions = hpbar.dimensions;
            }
            else
            {
                blinkbar.dimensions = new Vector2(0, onebarDim.y);
            }
        }

        // The blink alpha is |sin(time * blinkSpd)| and is only worked out here, so it changes
        // only when UpdateGauge is called.
        this.AnimBlink();
    }

    private Color GetColor()
    {
        // With 3 layers, indices 0 and 2 give 3 % 2 and 1 % 2, both 1, and use AttrColorTable.
        // Index 1 uses AttrGvmColorTable.
        int px1 = (this.nGauges - this.g_index) % 2;//px1 == 0 はドットの色
        if (px1 != 0)// 色はドットから違わせる
        {
            return GameUtility.AttrColorTable[(int)this.attr];
        }
        else
        {
            return GameUtility.AttrGvmColorTable[(int)this.attr];
        }
    }

    /// <summary>
    /// Layer k's background uses the other table from its own fill, which is the fill colour of
    /// layer k - 1. As this layer drains, it shows the next layer's colour; layer 0 sits on black.
    /// </summary>
    private Color GetBgColor()
    {
        int px1 = (this.nGauges - this.g_index) % 2;//px1 == 0 はドットの色
        if (this.g_index < 1)
        {
            return new Color(0f, 0f, 0f, 1f);
        }
        else if (px1 == 0)// 色はドットから違わせる
        {
            return GameUtility.AttrColorTable[(int)this.attr];
        }
        else
        {
            return GameUtility.AttrGvmColorTable[(int)this.attr];
        }
    }

    private void AnimBlink()
    {
        if (!this.isBlink) return;
        blinkbar.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(Time.time * this.blinkSpd)));
    }

    private bool IsBlinkActive()
    {
        // 回避UPする1左下付近だけ点滅する.
        if ((this.blinkbar.dimensions.x / this.bgbar.dimensions.x) < GameUtility.DodgeUpHpRate)
        {
            return ((this.g_index-1) == 0); // 点滅対象バーの前に描く
        }
        return false;
    }

    private void ResetGaugeColor()
    {
        this.hpbar.color = this.GetColor();

        // 角も色を変わる場合きに対応
        if (this.bgObj != null)
        {
            this.bgbar.color = this.GetBgColor();
        }
    }

    /// <summary>
    /// As with bgbar in ResetGaugeColor, the effect bar is only recoloured when effObj is assigned,
    /// but the colour goes to the sprite Awake found by name.
    /// </summary>
    public void SetEffColor(Color effcolor)
    {
        if (this.effObj != null)
            this.effbar.color = effcolor;
    }

    private enum IdType
    {
        Normal = 0,
        Effect,
        Bg,
        Blink,
        Length,
    }
}
