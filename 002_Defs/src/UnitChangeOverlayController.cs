/*
 * Wraps a unit-change animation that GameFactory creates in Awake and that is placed under
 * AnimRoot, forwarding Show and Hide to its IUnitChange component. When no such component was
 * found, both methods run the callback at once, so callers still get it.
 */
using UnityEngine;

public class UnitChangeOverlayController : MonoBehaviour, IGameOverlayView
{
    [SerializeField]
    private GameObject TestAnimPrefab;
    [SerializeField]
    private GameObject AnimRoot;


	//演出のセットアップ
	private IGameMain helper;
	private bool cached;
	private IUnitChange anim;


	public void Build(IGameMain _helper, bool _cached)
	{
		helper = _helper;
		cached = _cached;
	}

	//演出が再生中かどうか
	public bool AnimPlaying { get { return false; } }

	//演出使用時にキャッシュするかどうか
	public bool Cached { get { return cached; } }

	// Use this for initialization
	void Awake()
    {
        GameObject prefab = null;
        if (prefab == null)
		{
			prefab = GameFactory.Instance.CreateUnitChange();
		}
		if (prefab != null)
		{
			prefab.transform.parent = AnimRoot.transform;
			prefab.transform.localPosition = Vector3.zero;

			// Looked up by interface type, so any component on the prefab that implements
			// IUnitChange serves; the object is left inactive here.
			this.anim = prefab.GetComponent(typeof(IUnitChange)) as IUnitChange;
			prefab.SetActive(false);
		}
	}

    void Start ()
    {
   
	}

    void Update ()
    {
	}

	/// <summary>
	/// 演出を開始する
	/// <param name='callback'>演出終了時に呼ばれるコールバックメソッド</param>
	/// <param name='animated'>演出をするかどうか</param>
	/// <param name='effectCallback'>この間に演出をする場所</param>
	/// </summary>
    public void Show(System.Action callback, bool animated, System.Action effectCallback)
	{
		// Only the callback and a sound player are passed on; sounds the animation requests play
		// through SoundManager.
		if(anim != null)
		{
			//演出開始処理
			//演出終了時に呼ばれるメソッドを登録
			//演出でのSE再生メソッドを登録
			anim.Show(callback,
				(AudioClip se) => {
                    SoundManager.Instance.PlayOneShot(se);
				});
		} else if(callback != null)
		{
			//callbackを実行
			callback();
		}
	}

	/// <summary>
	/// 演出を隠して終了するメソッド
	/// </summary>
	/// <param name='callback'>演出終了時に呼ばれるコールバックメソッド</param>
	public void Hide(System.Action callback)
	{
		if(anim != null)
		{
			//anim(awakeAnimation)にcallbackが登録されているので演出の終了を待ってcallback();
			anim.Hide(callback);
		} else if(callback != null)
		{
			//callbackを実行
			callback();
		}
	}
}
