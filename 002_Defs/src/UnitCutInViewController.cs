/*
 * Plays a unit's skill cut-in overlay. Setup loads the unit's cut-in materials, activates either
 * the plain or the logo prefab and swaps matching materials into its bone animation; Show then
 * plays one of four clips at random. Tags sent by the animation start the skill action and play
 * the sound picked by the cut-in id, and the end of the clip asks the helper to hide the overlay.
 */
using System;
using UnityEngine;

public class UnitCutInViewController : MonoBehaviour, IGameOverlayView
	, IAnimationReceiver
{
	//アニメーションのプレファブの指定 
	[SerializeField]
	private GameObject	animPrefab;
	private GameObject	animObj;	

	//アニメーションのロゴプレファブの指定 
	[SerializeField]
	private GameObject	animInLogoPrefab;
	private GameObject	animInLogoObj;	

	//カットインのアニメーションのセットアップ
	AnimationController anim;

	//カットインの再生中に使うSE番号
	private int	cutin_id = 0;

	//カットインのセットアップ
	private IGameMain helper;
	private bool cached;

	void Awake()
	{

	}

	// Use this for initialization
	void Start()
	{

	}

	void Update()
	{
	}

	public void Build(IGameMain _helper, bool _cached)
	{
		helper = _helper;
		cached = _cached;
	}

	//ゲーム中にアニメーションが再生中かどうか
	public bool AnimPlaying { get { return false; } }

	//ゲーム中にアニメーションをキャッシュするかどうか
	public bool Cached { get { return cached; } }

	//カットインのユニットのセットアップ関数
	public void Setup(int unit_id, int cid, bool withLogo)
	{
		Material[] mats = UnitFactory.Instance.GetUnitCutinMaterials(unit_id);
		cutin_id = cid; 
		this.Setup(mats, withLogo);
	}

	//アニメーションの再生
	private void Setup(Material[] mats, bool withLogo)
	{
		// Without materials nothing is activated or swapped, so anim keeps whatever it pointed to
		// before.
		if (mats == null)
		{
			return;
		}

		// The logo prefab is used only with more than two materials, such as three materials with
		// withLogo true; two materials always give the plain prefab.
		this.SetAnim(mats.Length > 2 && withLogo);

		//カットインキャラクターのボーン情報を取得
		SmoothMoves.BoneAnimation bone_anim = anim.BoneAnim;
		//オリジナルのマテリアルの位置を取得
		bone_anim.RestoreOriginalMaterials();

		//bone_anim.mMaterialSourceからユニットのカットイン用のデータを取得
		//GetUnitCutinMaterialsで生成したマテリアルとアニメーションのmMaterialSourceから引っ張ってきたマテリアルの照合
		foreach (Material m in bone_anim.mMaterialSource)
		{
			foreach (Material mat in mats)
			{
				//indexがO以上かどうか
				if (mat.name.IndexOf(m.name) >= 0)
				{
					//マテリアルの差し替え
					bone_anim.SwapMaterial(m, mat);
				}
			}
		}
	}

	//アニメーションの再生
	private void SetAnim(bool withLogo = false)
	{
		// Exactly one of the two prefabs ends up active, and anim ends up on that prefab's
		// controller because each Active method assigns anim only when it activates.
		if (anim)
		{
			anim.DetachReceiver();
		}

		//カットインのアニメーションプレファブを生成
		this.ActiveAnim(!withLogo);
		//カットインのロゴプレファブを生成
		this.ActiveAnimInLogo(withLogo);
		anim.AttachReceiver(this);
	}

	//カットインのアニメーションプレファブを生成
	private void ActiveAnim(bool active)
	{
		if (active == false)
		{
			if (animObj)
			{
				UnityUtility.Deactive(animObj);
			}
			return;
		}

		if (!animObj)
		{
			animObj = Instantiate(animPrefab) as GameObject;
			animObj.transform.parent = gameObject.transform;
			animObj.transform.localPosition = Vector3.zero;
		}
		else
		{
			UnityUtility.Active(animObj);
		}

		anim = animObj.GetComponent<AnimationController>();
	}

	//カットインのロゴプレファブを生成
	private void ActiveAnimInLogo(bool active)
	{
		if (active == false)
		{
			if (animInLogoObj)
			{
				UnityUtility.Deactive(animInLogoObj);
			}
			return;
		}

		if (!animInLogoObj)
		{
			animInLogoObj = Instantiate(animInLogoPrefab) as GameObject;
			animInLogoObj.transform.parent = gameObject.transform;
			animInLogoObj.transform.localPosition = Vector3.zero;
		}
		else
		{
			UnityUtility.Active(animInLogoObj);
		}

		anim = animInLogoObj.GetComponent<AnimationController>();
	}

	//カットインのアニメーションを再生開始時
	public void Show(System.Action callback, bool animated, System.Action effectCallback)
	{
		string[] cutin_name = { "cutin01", "cutin02", "cutin03", "cutin04", };
		//カットイン名をランダムでそのまま設定
		name = cutin_name[UnityEngine.Random.Range(0, cutin_name.Length)];
		
		anim.PlayToDisable(name, delegate ()
		{
				//カットイン再生終了時
				helper.HideOverlay();
		});
	}

	//カットインのアニメーションを再生終了時
	public void Hide(System.Action callback)
	{
	        if (callback != null)
	        {
			callback();
                }
	}

	//アニメーションから届くメッセージで各演出の再生開始
	public void ReceiveMessage(AnimationController subject, string tag)
	{
		//スキル演出の再生開始
		if (tag == "skillPlay")
		{
			helper.PlayUnitSkillAction();
		}

		//カットイン演出のSE番号とSEの照合
		if (tag == "sePlay")
		{
			// cutin_id comes from the last public Setup call.
			AudioClip clip = GameFactory.Instance.LoadSe(cutin_id);
			SoundManager.Instance.PlayOneShot(clip);
		}
	}
}
