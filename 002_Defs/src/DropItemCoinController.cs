/*
 * Drop item that shows a treasure box, opens it on Out, and pops coins with a rising number label.
 * In plays the box entry and idle animations; Out plays the open animation. That animation's
 * "item_in" message reaches ReceiveMessage, which credits the coins and starts the coin effect.
 * Timed Invokes then start the label after 0.4 s and close the box after 1.6 s, and the end of the
 * close animation calls Finish.
 */
using UnityEngine;

/// <summary>
/// ドロップアイテム：コイン
/// </summary>
public class DropItemCoinController : DropItemController, IAnimationReceiver
{
    static readonly string TAG = "DropItemCoinController";

    public GameObject TBoxPrefab;
    private GameObject TBox;
    private AnimationController tBoxAnim;

    public GameObject CoinRoot;
    public GameObject CoinObj;
    private GameObject coin;

    // コインの数値表示用
    public GameObject numTextObj;
    private tk2dTextMesh numText;

    // 宝箱開けた時SE
    public AudioClip openSE;

    // コインが出現した時SE
    public AudioClip appearSE;

    // コインの数値表示のアニメーションタイマー
    bool isNumTextAnimation;
    float numTextAnimationTimer;
    float numTextAnimationTime = 0.3f;


    public override void Pause(bool flag)
    {
        base.Pause(flag);
        UnityUtility.PauseAnimation(tBoxAnim, flag);
    }

    // Use this for initialization
    void Awake()
    {
        TBox = Instantiate(TBoxPrefab);
        TBox.transform.parent = gameObject.transform;
        TBox.transform.localPosition = Vector3.zero;
        tBoxAnim = TBox.GetComponent<AnimationController>();
        TBox.SetActive(false);

        coin = Instantiate(CoinObj);
        coin.transform.parent = CoinRoot.transform;
        coin.transform.localPosition = Vector3.zero;

        // コインの数値表示周り
        numText = numTextObj.GetComponent<tk2dTextMesh>();
        numTextObj.SetActive(false);
    }

    void OnEnable()
    {
        // Attached on every enable so that this object receives the box's messages again.
        tBoxAnim.AttachReceiver(this);

        isNumTextAnimation = false; // [IOSでCoinスプライトが移動しているバグ修正]
    }

    void OnDisable()
    {
        // [IOSの時ドロップ時にCoinアイコンが表示されるバグの修正]
        EffectController ec = coin.GetComponent<EffectController>();
        ec.Stop();
        numTextObj.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // While paused, the label stays where it is and its timer does not advance.
        if (isPause) return;

        // コイン数値表示のアニメーション
        if (!isNumTextAnimation) return;

        numTextAnimationTimer += Time.deltaTime;

        if (numTextAnimationTimer < numTextAnimationTime) {
            // Eases out over 0.3 s: at 0.15 s the angle is 45° and sin ≈ 0.707, so the label is
            // about 21.2 units up.
            float sin = Mathf.Sin((90f * numTextAnimationTimer) / numTextAnimationTime * Mathf.Deg2Rad);
            float y = Mathf.Lerp(0f, 30f, sin);
            numTextObj.transform.localPosition = new Vector3(0f, y, 0f);
        }
        else {
            // Snaps to the final 30-unit height, then hides the label 0.6 s later.
            numTextObj.transform.localPosition = new Vector3(0f, 30f, 0f);
            numTextAnimationTimer = 0f;
            isNumTextAnimation = false;
            Invoke("CoinNumHide", 0.6f);
        }

    }

    void CoinNumHide()
    {
        numTextObj.SetActive(false);
    }

    /// <summary>
    /// 宝箱が開いて出現
    /// </summary>
    public override void In()
    {
        tBoxAnim.Play("tbox_in");
        tBoxAnim.PushAnim("tbox_idle");
    }


    /// <summary>
    /// 宝箱を開いてコイン出現
    /// </summary>
    /// <param name="ePos">目標座標</param>
    public override void Out(DropItemHandler m, Vector3 ePos)
    {
        base.Out(m, ePos);
        // 宝箱開けた時SE
        SoundManager.Instance.PlayOneShot(openSE);
        tBoxAnim.Play("tbox_open");
    }

    public void ReceiveMessage(AnimationController subject, string tag)
    {
        if (tag == "item_in") {
            // コインが出現した時SE
            SoundManager.Instance.PlayOneShot(appearSE);

            // ANum is credited when the coin appears, not when the box closes.
            GamePlayManager.Instance.AddTreasureShowCoin(ANum);

            EffectController ec = coin.GetComponent<EffectController>();
            ec.Play();

            // コインの数値のポップアップは、最初は見えなくていい。コインのエフェクトが消えた後に演出出したい
            Invoke("StartTextAnimation", 0.4f);
            Invoke("Closed", 1.6f);

        }
    }

    void Closed()
    {
        tBoxAnim.PlayToDisable("tbox_out", ClosedCallBack);
    }

    void ClosedCallBack()
    {
        // Finish uses its default one-second delay before removal.
        Finish();
    }

    /// <summary>
    /// コインを数値表示のアニメーション
    /// </summary>
    void StartTextAnimation()
    {
        if (!numTextObj.activeSelf) {
            numTextObj.SetActive(true);
        }

        // 座標を元に戻しとく
        numTextObj.transform.localPosition = Vector3.zero;
        // コインの数表示
        numText.text = GamePlayManager.Instance.GetTreasureCoin(ANum, false).ToString();

        numText.Commit();

        isNumTextAnimation = true;
        numTextAnimationTimer = 0f;
    }


}
