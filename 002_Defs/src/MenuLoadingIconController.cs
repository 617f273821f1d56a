/*
 * Animates a ring of loading-indicator sprites: a bright band sweeps around the icons while the
 * ring fades in or out as a whole. Update moves the shared fade value activeOnOff toward 1 while
 * IsActive holds and toward 0 otherwise, and loops counter over AnimationDuration. DrawUpdate then
 * turns counter into a per-icon colour through GetColor and uses activeOnOff as every icon's
 * alpha. The ring counts as active only after SetActive(true), and only while WWWManager reports
 * loading and no overlay is playing.
 */
using UnityEngine;

public class MenuLoadingIconController : MonoBehaviour {
    // ---------------------------------------------------
    // serialize private
    
    [SerializeField] private GameObject[] iconObjs;
    
    // ---------------------------------------------------
    // private
    
    private static readonly Color DarkColor = new Color32(34, 20, 3, 255);
    /// <summary>
    /// The band fades from DarkColor to this colour and back again.
    /// </summary>
    private static readonly Color BrightColor = new Color32(254, 249, 212, 255);
    
    private const float PI2 = Mathf.PI * 2f;
    private const float SwitchingTime = 0.2f;
    private const float AnimationDuration = 0.8f;
    private const int DivisionNum = 8;
    /// <summary>
    /// Each of the 8 icons owns an arc of 2π/8 = π/4 rad. The band covers 1.5 arcs: it fades in
    /// over half an arc, stays bright for half an arc and fades out over half an arc.
    /// </summary>
    private const float DivisionRad = PI2 / DivisionNum;
    private const float FadeRad = DivisionRad * 0.5f;
    
    /// <summary>
    /// Filled in Awake from iconObjs in the same order, so index i here is index i of iconObjs.
    /// </summary>
    private tk2dSprite[] icons;
    /// <summary>
    /// Fade level from 0 (hidden) to 1 (fully shown). It is written straight into each icon's
    /// alpha.
    /// </summary>
    private float activeOnOff;
    private float counter;
    private bool isActive;
    
    // ---------------------------------------------------
    // MonoBehaviour
    
    private void Awake() {
        this.icons = new tk2dSprite[this.iconObjs.Length];
        for(int i = 0; i < this.icons.Length; ++i) {
            this.icons[i] = this.iconObjs[i].GetComponent<tk2dSprite>();
        }
        this.activeOnOff = 0f;
        // Draws once with alpha 0, so the icons start invisible before the first Update.
        this.DrawUpdate();
    }
    
    private void Update() {
        // When the ring is inactive and fully faded out, nothing is redrawn and counter stops
        // advancing until it becomes active again.
        if(!this.IsActive && Mathf.Approximately(activeOnOff, 0f)) {
            return;
        }
        
        float deltaTime = Time.deltaTime;
        
        // ActiveのON/OFF
        if(this.IsActive && Mathf.Approximately(this.activeOnOff, 1f)) {
            // nop
        } else if(this.IsActive) {
            // A full fade takes SwitchingTime (0.2 s). For example, a 0.05 s frame adds 0.05 / 0.2
            // = 0.25, and Min keeps the value from passing 1.
            this.activeOnOff = Mathf.Min(this.activeOnOff + deltaTime / SwitchingTime, 1f);
        } else {
            this.activeOnOff = Mathf.Max(this.activeOnOff - deltaTime / SwitchingTime, 0f);
        }
        
        // 光演出更新
        this.counter += deltaTime;
        // A loop rather than a single subtraction, so even a frame longer than 0.8 s still leaves
        // counter in the range [0, 0.8).
        while(AnimationDuration <= this.counter) {
            this.counter -= AnimationDuration;
        }
        
        // 描画
        this.DrawUpdate();
    }
    
    // ---------------------------------------------------
    // loading
    
    private bool IsActive {
        get {
            // All three conditions must hold. If loading finishes or an overlay starts playing,
            // the ring fades out even though isActive is still true.
            return this.isActive && WWWManager.Instance.IsLoading && !OverlayManager.Instance.Playing;
        }
    }
    
    public void SetActive(bool isActive_) {
        if(this.isActive == isActive_) {
            return;
        }
        this.isActive = isActive_;
    }
    
    // ---------------------------------------------------
    // draw
    
    private void DrawUpdate() {
        // counter stays below AnimationDuration, so this value is in [0, 1) and maps to one full
        // turn.
        float normalizedTime = this.counter / AnimationDuration;
        for(int i = 0; i < icons.Length; ++i) {
            Color iconColor = this.GetColor(i, normalizedTime);
            iconColor.a = this.activeOnOff;
            this.icons[i].color = iconColor;
        }
    }
    
    private Color GetColor(int idx, float normalizedTime) {
        // Indexes of 8 or more have no slot on the ring and stay dark.
        if(DivisionNum <= idx) { // ないはず
            return DarkColor;
        }
        
        // indexを反転
        // ここから先は下記の数値が真下から時計回りに配置されているとして扱う
        // 4 5 6 7 0 1 2 3
        idx = DivisionNum - idx - 1;
        
        // For example, the icon at array index 7 is reversed to 0. At normalizedTime 0.0625, rad =
        // 0.0625 × 2π = π/8, which equals FadeRad, so the icon falls in the bright range.
        float rad = normalizedTime * PI2;
        rad += PI2 / DivisionNum * idx;
        // normalizedTime is below 1 and the offset is at most 7π/4, so rad is below 4π and one
        // wrap is enough.
        if(PI2 <= rad) {
            rad -= PI2;
        }
        
        if(rad < FadeRad) {
            return Color.Lerp(DarkColor, BrightColor, rad / FadeRad);
        } else if(rad < DivisionRad) {
            return BrightColor;
        } else if(rad < DivisionRad + FadeRad) {
            return Color.Lerp(BrightColor, DarkColor, (rad - DivisionRad) / FadeRad);
        } else {
            return DarkColor;
        }
    }
}
