/*
 * Drop item that shows a piece whose rarity is chosen from Type, then flies it to the target point
 * and credits it. In builds and shows the child DropPawnController, lowers this object by 50
 * units, and opens a 0.1 s gate once the child's entry ends. After Out, Update plays the child's
 * out step. Its callback starts OutAnimation, which moves and shrinks the object over 0.4 s before
 * calling Finish.
 */
using UnityEngine;

/// <summary>
/// ドロップアイテム：駒
/// </summary>
public class DropItemPawnController : DropItemController
{
    public GameObject PawnPrefab;
    private DropPawnController pawn;
    private bool isOutOk;

    private bool isStartOut;

    private float animationTimer;
    private float animationTime = 0.4f;
    private bool isOutAnimation;

    private Vector3 startMovePos;
    private Vector3 endMovePos;
    private Vector3 offMovePos;


    public override void Pause(bool flag)
    {
        base.Pause(flag);

        if (pawn != null) {
            pawn.Pause(flag);
        }
    }


    // Use this for initialization
    void Awake()
    {
        GameObject p = Instantiate(PawnPrefab);
        p.transform.parent = gameObject.transform;
        p.transform.localPosition = Vector3.zero;
        pawn = p.GetComponent<DropPawnController>();
        p.SetActive(false);
    }

    void OnEnable()
    {
        pawn.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {
        // 出現時の処理
        if (isStartOut && isOutOk) {

            // Both flags are cleared right after this, so the child's out step starts only once
            // per In.
            pawn.Out(delegate () {
                StartMoveOutAnimation();
            });

            isStartOut = false;
            isOutOk = false;
        }

        // 移動アニメーション
        OutAnimation(Time.deltaTime);
    }

    /// <summary>
    /// アニメーション処理
    /// </summary>
    private void OutAnimation(float deltaTime)
    {
        if (!isOutAnimation) return;

        animationTimer += deltaTime;

        if (animationTimer < animationTime) {
            // 座標移動のアニメーション
            float sin = Mathf.Sin((90f * animationTimer) / animationTime * Mathf.Deg2Rad);
            // The eased factor drives a curve through the offset point, which shares the start's x
            // and the end's y.
            Vector3 newPos = GameUtility.BSplineCurve(startMovePos, endMovePos, offMovePos, sin);
            gameObject.transform.position = newPos;

            // 縮小アニメーション
            gameObject.transform.localScale = Vector3.one * (0.2f + Mathf.Lerp(0.8f, 0f, sin));

        }
        else {
            animationTimer = 0f;
            isOutAnimation = false;
            // Restoring the scale leaves the object at full size if it is shown again.
            gameObject.transform.localScale = Vector3.one;

            // プレイヤーデータへ反映
            GamePlayManager.Instance.AddShowPawn((int)Type - 2);
            Finish(0f);
        }
    }


    /// <summary>
    /// レア度ランク取得
    /// </summary>
    /// <returns></returns>
    public static GameUtility.RarityRank GetRarityRank(GameUtility.DropItem itemType)
    {
        switch (itemType) {
            case GameUtility.DropItem.Pawn01:
                return GameUtility.RarityRank.Gold;
            case GameUtility.DropItem.Pawn02:
                return GameUtility.RarityRank.Silver;
            case GameUtility.DropItem.Pawn03:
                return GameUtility.RarityRank.Bronze;
            case GameUtility.DropItem.Pawn04:
            // Pawn04 and any other value fall through to Normal.
            default:
                return GameUtility.RarityRank.Normal;
        }
    }


    /// <summary>
    /// 開く
    /// </summary>
    public override void In()
    {
        pawn.gameObject.SetActive(true);
        // With no badge, the id 0 is passed.
        pawn.Build(GetRarityRank(Type), badgeModel != null ? badgeModel.id : 0);
        isOutOk = false;
        isStartOut = false;
        isOutAnimation = false;

        Vector3 pos = gameObject.transform.position;
        gameObject.transform.position = new Vector3(pos.x, pos.y - 50f, pos.z);
        pawn.In(delegate () {
            Invoke("OutOK", 0.1f);
        });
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

    private void StartMoveOutAnimation()
    {
        Vector3 p = gameObject.transform.position;
        startMovePos = new Vector3(p.x, p.y, p.z);
        // Start and end share the object's current z, so the flight stays in one plane.
        endMovePos = new Vector3(endPoint.x, endPoint.y, p.z);
        offMovePos = new Vector3(p.x, endPoint.y, p.z);
        animationTimer = 0f;
        isOutAnimation = true;
    }
}
