/*
 * Shows effects in front of the scene. Instance is looked up lazily and cleared on destroy. Play
 * moves an object to the FrontEffect layer, puts it under Anchor and starts its EffectController.
 */
using UnityEngine;

public class FrontEffectManager : SingletonMonoBehaviour
{
    private static readonly string TAG = "FrontEffectManager";
	public GameObject Anchor;

	private static FrontEffectManager instance = null;
	static public FrontEffectManager Instance {
		get {
			if(instance == null) {
				instance = GetManager<FrontEffectManager>();
			}
			return instance;
		}
	}

	protected override void OnDestroy() {
		instance = null;
	}

	void Awake () {
	}

	void Start() {
	}

    public void Play(GameObject obj, Vector3 pos)
    {
        GameUtility.ChangeLayersRecursively(obj, "FrontEffect");
        obj.transform.parent = Anchor.transform;
        // pos is local to Anchor, not a world position.
        obj.transform.localPosition = pos;

        // The object must carry an EffectController.
        var con = obj.GetComponent<EffectController>();
        con.Play();
    }
}
