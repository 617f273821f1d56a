/*
 * Collects drop items as they spawn and later sends them all to the pawn counter. AddDropItem
 * creates, builds and shows an item, plays a drop sound and queues it. GetDropItem empties the
 * queue, launching each item 0.2 s after the one before, and counts them in countingSemaphore.
 * Each item's Finish decrements that count, and when it reaches zero the stored callback runs 0.8
 * s later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドロップアイテムのコントローラー
/// </summary>
public class DropItemRootController : GameMainSubController
{
    static readonly string TAG = "DropItemRootController";

    // 同時にいくつのアイテムを処理するか
    // コインドロップと、モンスターを倒して、次の湧きアイテム
    private int countingSemaphore = 0;

    // ドロップアイテム取得のコールバック, removeBlockを実行
    private System.Action getDropItemCallBack = null;

    public GameObject PawnCountObject;

    // ドロップした時SE
    public AudioClip DropSE;
    public AudioClip DropSoulSE;


    private Queue<DropItemController> dropItems = new Queue<DropItemController>();

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
    }


    public void AddDropItem(GameUtility.DropItem itemId, Vector2 pos, int val, List<BadgeModel> badgeList, int optionalVal = 0)
    {
        GameObject m = GameFactory.Instance.CreateDropItem(itemId, gameObject.transform, pos);
        DropItemController def = m.GetComponent<DropItemController>();
        def.Build(val, badgeList, optionalVal);
        def.In();

        // ドロップした時SE(目玉は、それぞれ出現時のSEがあるので、鳴らさない)
        if (itemId != GameUtility.DropItem.PlayerAwakenPt && itemId != GameUtility.DropItem.EnemyAwakenPt)
        {
            // 駒のソウルが混じっている場合は、それ用のSEを鳴らす
            if (badgeList != null && badgeList.Count > 0) {
                SoundManager.Instance.PlayOneShot(DropSoulSE);
            }
            else {
                SoundManager.Instance.PlayOneShot(DropSE);
            }
        }

        dropItems.Enqueue(def);
    }

    /// <summary>
    /// ドロップアイテムの取得
    /// </summary>
    public void GetDropItem( Action m)
    {
        if (dropItems.Count > 0) {

            // マスを削除する
            if (m != null) {
                // A null argument keeps any callback already stored.
                getDropItemCallBack = m;
            }

            // 取得処理開始
            countingSemaphore = 0;
            while (dropItems.Count > 0) {
                DropItemController item = dropItems.Dequeue();
                // Delays grow by 0.2 s per item: three items start at 0, 0.2 and 0.4 s, and the
                // count reaches 3 before any coroutine resumes.
                StartCoroutine(GetDropItemExec(item, countingSemaphore * 0.2f));
                countingSemaphore++;
            }
        }
        else {
            // ドロップアイテムがないので、即座に次の処理に移る
            if (m != null) { m(); }
        }
    }
    private IEnumerator GetDropItemExec(DropItemController item, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        // Without PawnCountObject, items fly to the world origin.
        Vector3 pos = PawnCountObject == null ? Vector3.zero : PawnCountObject.transform.position;
        item.Out(GetDropItemCallBack, pos);
    }


    /// <summary>
    /// ドロップアイテムの取得完了
    /// </summary>
    private void GetDropItemCallBack()
    {
        // Any call that leaves the count at zero or below schedules the message while a callback
        // is stored.
        if ((--countingSemaphore) <= 0) {
            if (getDropItemCallBack != null) {
                Invoke("GetDropItemMessage", 0.8f);  // 飛んできたアイテムを全部オブジェクトが受けたら、次のフィールド処理へ
            }
        }
    }
    private void GetDropItemMessage()
    {
        // Cleared before the call, so a callback stored while it runs is kept.
        Action p = getDropItemCallBack;
        getDropItemCallBack = null;
        if (p != null) { p(); }
    }

    /// <summary>
    /// ポーズ
    /// </summary>
    public void Pause(bool flag)
    {
        // Rotating the whole queue once pauses every queued item and leaves the order unchanged.
        // Items that GetDropItem has already dequeued are not reached.
        for (int i = 0, max = dropItems.Count; i < max; i++) {
            DropItemController item = dropItems.Dequeue();
            item.Pause(flag);
            dropItems.Enqueue(item);
        }
    }

}
