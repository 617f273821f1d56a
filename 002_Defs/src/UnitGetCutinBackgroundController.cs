/*
 * Sets up the background and effect for a unit cut-in. SetUp only records rare or normal and
 * raises a flag, and the next Update applies the matching sprite collection to every background
 * object. SetDefault and SetGacha move the two placement objects. OnEffect creates the effect
 * prefab once under effectRoot and plays it, and disabling this object stops the effect.
 */
using UnityEngine;

public class UnitGetCutinBackgroundController : MonoBehaviour
{
    public GameObject effectPfb;
    private EffectController effect;
    public GameObject effectRoot;

    public GameObject[] bgObjs;
    public GameObject place1Obj;
    public GameObject place2Obj;

    public GameObject normalSpriteCollection;
    public GameObject rareSpriteCollection;

    private bool isRare = false;
    private bool init = false;

    void OnDisable()
    {
        // エフェクト削除
        if (effect != null)
        {
            // The effect is only stopped; the reference is kept, and OnEffect reuses it as long as
            // it still exists.
            effect.Stop();
        }
    }

    void Awake()
    {
    }

    void Start()
    {
    }

    // セットアップ
    public void SetUp(bool _rare)
    {
        isRare = _rare;
        // The sprites are changed on the next Update rather than here.
        init = true;
    }

    // 背景テクスチャを変更
    private void SetBgTexture(bool isRare)
    {
        // SpriteCollection
        tk2dSpriteCollectionData collection = null;
        // Name
        string imgName = string.Empty;
        if (isRare)
        {
            collection = rareSpriteCollection.GetComponent<tk2dSpriteCollectionData>();
            // D2 pads to two digits, so index 1 gives "stbg_r01".
            imgName = "stbg_r{0:D2}";
        }
        else
        {
            collection = normalSpriteCollection.GetComponent<tk2dSpriteCollectionData>();
            imgName = "stbg{0:D2}";
        }

        // Nine entries, with the first two both using image 1; bgObjs may have at most nine
        // entries, or index[i] throws.
        int[] index = { 1, 1, 2, 3, 4, 5, 6, 7, 8 };

        int i = 0;
        foreach (var bg in bgObjs)
        {
            tk2dSprite sprite = bg.GetComponent<tk2dSprite>();
            sprite.SetSprite(collection, string.Format(imgName, index[i]));
            ++i;
        }
    }

    void Update()
    {
        if (init)
        {
            SetBgTexture(isRare);
            init = false;
        }
    }

    // 立ち絵の配置を新規購入ガチャ時に変更する
    public void SetDefault()
    {
        // The two placements sit 224 apart, with place2 at the origin.
        place1Obj.transform.localPosition = new Vector3(0f, 224f, 0f);
        place2Obj.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    // 立ち絵の配置を短間ガチャ時に変更する
    public void SetGacha()
    {
        // Both placements move 45 down, keeping the 224 gap between them.
        place1Obj.transform.localPosition = new Vector3(0f, 179f, 0f);
        place2Obj.transform.localPosition = new Vector3(0f, -45f, 0f);
    }

    // エフェクトを挟む
    public void OnEffect()
    {
        // エフェクト呼び出し
        if (effect == null)
        {
            GameObject tmp = GameObject.Instantiate(effectPfb) as GameObject;
            tmp.transform.parent = effectRoot.transform;
            tmp.transform.localPosition = Vector3.zero;
            // Gives the effect effectRoot's layer, so the same camera renders it.
            GameUtility.ChangeLayersRecursively(tmp, effectRoot.layer);
            effect = tmp.GetComponent<EffectController>();
        }
        effect.Play();
    }
}
