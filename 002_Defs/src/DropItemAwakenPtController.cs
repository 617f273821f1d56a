/*
 * Drop item that spawns a child DropAwakenPtController from awakenPtPrefab and flies it off to
 * credit awaken points to the player or the enemy, chosen by Type. In boots the child's move and
 * opens a 0.1 s gate; Out sets isStartOut. Update starts the flight only when both flags are set,
 * then clears them so it runs once.
 */
using System;
using UnityEngine;


/// <summary>
/// ドロップアイテム：目玉
/// </summary>
public class DropItemAwakenPtController : DropItemController
{
    public GameObject awakenPtPrefab;

    // 出現時SE
    public AudioClip seAwakenPtSpawn;


    private DropAwakenPtController awakenPt;    // 目玉オブジェクト
    private bool isOutOk;

    private bool isStartOut;


    public override void Pause(bool flag)
    {
        base.Pause(flag);

        if (awakenPt != null) {
            awakenPt.Pause(flag);
        }
    }

    // Use this for initialization
    void Awake()
    {
        GameObject ap = Instantiate(awakenPtPrefab);
        ap.transform.parent = gameObject.transform;
        ap.transform.localPosition = Vector3.zero;
        awakenPt = ap.GetComponent<DropAwakenPtController>();
        ap.SetActive(false);
    }

    void OnEnable()
    {
        // Hides the child each time this object is enabled, so it appears only after In activates
        // it.
        awakenPt.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {
        if (isStartOut && isOutOk) {

            // 出現時SE
            if(seAwakenPtSpawn != null)
            {
                SoundManager.Instance.PlayOneShot(seAwakenPtSpawn);
            }

            awakenPt.StartMove(delegate () {
                if (Type == GameUtility.DropItem.PlayerAwakenPt) {
                    GamePlayManager.Instance.playerAwakenPt.AddCount(ANum, true);   // プレイヤー 
                } else {
                    GamePlayManager.Instance.enemyAwakenPt.AddCount(ANum, true);    // 敵
                }
                // Credits ANum points, then Finish(0) fires the Out callback and schedules removal
                // with no delay.
                Finish(0f);
            });

            isStartOut = false;
            isOutOk = false;
        }
    }


    /// <summary>
    /// 開く
    /// </summary>
    public override void In()
    {
        awakenPt.gameObject.SetActive(true);
        awakenPt.transform.position = new Vector3(
            transform.localPosition.x,
            transform.localPosition.y,
            awakenPt.transform.position.z);
        awakenPt.BootMove(
            ANum,
            GamePlayManager.F_ROW * 6f,
            Type == GameUtility.DropItem.PlayerAwakenPt,
            OptionalVal != 0
            );

        // Clearing both flags here drops any Out that arrived before this In.
        isOutOk = false;
        isStartOut = false;
        Invoke("OutOK", 0.1f);
    }

    private void OutOK()
    {
        isOutOk = true;
    }

    public override void Out(DropItemHandler m, Vector3 ePos)
    {
        base.Out(m, ePos);
        isStartOut = true;
    }
}
