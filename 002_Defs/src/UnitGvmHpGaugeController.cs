/*
 * Drives an HP display where one hit-point total is split across stacked bars of onegauge HP each.
 * Two values are tracked: on damage, now drops at once while effect trails behind it; on recovery,
 * effect jumps up while now catches up. animNow and animEff hold the values actually drawn.
 * OnDamage and OnRecover set the start and end points plus a delay. Update counts the delay down
 * and eases the animation, and SyncGauge pushes the drawn values to every GaugeController each
 * frame. Setup must run first, since it sets allmax, onegauge and the remain counter.
 */
using UnityEngine;

public class UnitGvmHpGaugeController: MonoBehaviour {
	public GameObject remainObj;

	private HpGaugeRemainController remainCtlr;
	private int g_index;
	private long allmax;
	private long now;
	private long effect;
	private float time;
	private float timer;

	private float delay;

	private long startNowx;
	private long endNowx;
	private long animNow;
	private long startEffx;
	private long endEffx;
	private long animEff;

	private bool isDamage;
	private bool isRecovery;

	public GaugeController[] gauges;
	public tk2dSlicedSprite bgbar;

	private GameUtility.Attr attr = GameUtility.Attr.None;//今のゲージの属性
    /// <summary>
    /// Setup replaces this with the smaller of maxhp and oneBarW, so one bar never holds more than
    /// the whole HP.
    /// </summary>
    private long onegauge = UnitHpGaugeController.GVM_ONE_GAUGE_HP;
    private readonly float delayTime = UnitHpGaugeController.AnimationDelayTime;
    private readonly float animTime  = UnitHpGaugeController.AnimationTime(GameUtility.Size.Large);

	public bool IsDamageAnimation { get { return isDamage; } }

	// Use this for initialization
	void Awake () {
		remainCtlr = remainObj.GetComponent<HpGaugeRemainController>();
		tk2dSlicedSprite[] bars = GetComponentsInChildren<tk2dSlicedSprite>();
		if(bars != null) {
			foreach(var v in bars) {
				if(v.name == "Bg") {
					bgbar = v;
				}
			}
		}
	}

	/// <summary>
	/// Clamps into 0..allmax; code that writes the now field directly skips this clamp.
	/// </summary>
	private long Now {
		get { return now; }
		set { 
			now = value;
			if(now < 0L) now = 0L;
			if(now > allmax) now = allmax;
		}
	}

	private long Effect {
		get { return effect; }
		set { 
			effect = value;
			if(effect < 0L) effect = 0L;
			if(effect > allmax) effect = allmax; 
		}
	}

	public void Setup(long maxhp, long sethp, long oneBarW , GameUtility.Attr gauge_attr) {
		attr = gauge_attr;
		allmax = maxhp;
		Now = sethp;
		startNowx = endNowx = now;
		animNow = now;
        onegauge = maxhp < oneBarW ? maxhp : oneBarW;

		Effect = now;
		startEffx = endEffx = now;
		animEff = now;
		
		delay = -1f;

		CalcIndex(now);
		remainCtlr.Build ((int)attr, now, allmax);
        remainCtlr.SetAttr (attr);
		remainCtlr.Change ( g_index , false , false);
	}

	// ゲージの色を指定属性にして描画する
	public void SetAttr(GameUtility.Attr set_attr) {
		attr = set_attr;
        remainCtlr.SetAttr (attr);
	}

	//今のhpのindexを求める, indexはOneGaugeHp単位にわけた全ゲージのうちどれか, index0のとき 0 ~ OneGaugeHp で最も右が index 1
	private void CalcIndex(long v)
	{
		// Example with onegauge 1000: v 2500 gives 2, and v 2000 gives 2 - 1 = 1, because an exact
		// multiple still belongs to the lower bar. v 0 gives -1, which is clamped to 0.
		g_index = (int)(v / onegauge - ((v % onegauge) == 0 ? 1 : 0));
		if( g_index < 0 )
			g_index = 0;
	}

	// Update is called once per frame
	void Update () 
	{
		float delta = Time.deltaTime;
		// While a delay is pending, the values stay put but SyncGauge still runs every frame.
		if(delay > 0) delay -= delta;
		else {
			AnimDamage(delta);
			AnimRecover(delta);
		}
		SyncGauge();
	}

	//gvm hpのためのパラメータindexから一つ目のゲージのindexを求める
	private void SyncGauge()
	{
		long offset = onegauge * ( g_index > 0 ? g_index : 0 );
		long endvalue = offset + onegauge;
		// Clamps animEff into the current bar's window. A value at or below offset makes CalcIndex
		// return one less, so the index steps down at most one bar per frame.
		long value = animEff <= offset ? offset : (animEff > endvalue ? endvalue : animEff);
		int currentidx = g_index;
		CalcIndex (value);

		//hp bar により手前に描画したいので、indexの大きいほうから配列を逆に見る
		for( int i = gauges.Length-1, j=0 ; i >= 0 ; --i, ++j )
			gauges[i].UpdateGauge( g_index - j, animNow, allmax, animEff, onegauge, bgbar.dimensions, attr );
		//残機演出
		if ( g_index >= 0 ) {
			// A drop in index moves the remain counter down with animation.
			if(g_index < currentidx) {
				remainCtlr.Change(g_index-1 , true , true);
			} else if(g_index > currentidx) {
				remainCtlr.Change(g_index+1 , true , true);
			}
		}
	}

	private void AnimDamage(float deltaTime)
	{
		if(!isDamage){
			return;
		}
		timer += deltaTime;
		if(timer < time){
			long dim = endEffx - startEffx;
			// Sine over 0..90 degrees followed by SmoothStep eases 0..1; halfway, sin 45° ≈ 0.707
			// and SmoothStep gives about 0.79.
			float dt = Mathf.SmoothStep( 0 , 1 , Mathf.Sin(90 * timer / time * Mathf.Deg2Rad));
			animEff = (long)((double)startEffx + (dim * dt));
			if(dim > 0 && animEff > endEffx || dim < 0 && animEff < endEffx){
				animEff = endEffx;
			}
		} else {
			animEff = endEffx;
			// Only when the trail finishes does effect catch up to now.
			effect = now;
			timer = 0;
			isDamage = false;
		}
	}

	private void AnimRecover(float deltaTime)
	{
		if(!isRecovery){
			return;
		}
		// timer and time are shared with AnimDamage; OnDamage and OnRecover cancel the other
		// animation, so only one advances them.
		timer += deltaTime;
		if(timer < time){
			long dim = endNowx - startNowx;
			float dt = Mathf.SmoothStep( 0 , 1 , Mathf.Sin(90 * timer / time * Mathf.Deg2Rad));
			animNow = (long)((double)startNowx + (dim * dt));
		} else {
			now = effect;
			timer = 0;
			isRecovery = false;
		}
	}

	public void OnDamage(long dmg , bool withAnimation)
	{
		if(isRecovery){
			now = effect;	//recover anim 再生中にdamage が入った場合はすっとばす
			timer = 0f;
			delay = 0f;	
			isRecovery = false;
		} 
		// Now clamps at 0, so damage beyond the remaining HP just empties the gauge.
		Now -= dmg;
		animNow = now;	//回復しないのでここで変えていい

		if(withAnimation)
		{
            SetBarColorDamaging();
			startEffx = effect;
			endEffx = now;
			time = animTime;
			// The trail waits delayTime before AnimDamage starts moving it.
			delay = delayTime;
			timer = 0;
			isDamage = true;
		} else {
			animEff = effect = now;
			delay = 0f;
			isDamage = false;
		}
	}

    private void SetBarColorDamaging() {
        foreach(var v in gauges){
            v.SetEffColor(new Color(220.0f / 255.0f, 220.0f / 255.0f, 200.0f / 255.0f, 1.0f));
        }
    }

    private void SetBarColorRecovering()
    {
        foreach (var v in gauges){
            v.SetEffColor( new Color(0.0f / 255.0f, 255.0f / 255.0f, 168.0f / 255.0f, 1.0f));
        }
    }

	public void OnRecover(long v , bool withAnimation)
	{
		if(isDamage){
			effect = now;	//damage anim 再生中にrecover が入った場合はすっとばす
			timer = 0f;
			delay = 0f;	
			isDamage = false;
		}

		// Effect clamps at allmax, so healing past the maximum is dropped.
		Effect += v;
		animEff = effect; //damageしないのでここで変えていい
		if(withAnimation){
            SetBarColorRecovering();
			startNowx = now;
			endNowx = effect;
			time = animTime;
			delay = delayTime;
			timer = 0;
			isRecovery = true;
		} else {
			now = effect;
			delay = 0f;
			isRecovery = false;
		}

		int before = g_index;
		// The index follows effect, which already holds the raised value, so the remain counter
		// moves up at once without waiting for the animation.
		CalcIndex (effect);
		
		//残機演出
		if ( g_index >= 0 ) {
			if( before < g_index ) {
				remainCtlr.Change(g_index-1 , false , true);
			}
		}
	}
}
