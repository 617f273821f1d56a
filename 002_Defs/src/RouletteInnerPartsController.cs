/*
 * Builds one roulette segment spanning degwidth degrees starting at offsetdeg. The segment is made
 * of 90-degree prefab pieces plus edge-patch copies, offset in depth by the segment index. A
 * reward cell or sprite icon is placed at the segment's mid angle. CreateParts destroys any
 * earlier objects first, so it can be called repeatedly. It also stores the prize index and reward
 * type that callers read. PumpItem starts a half-second scale pulse that Update drives; with
 * ExecuteInEditMode, Update also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RouletteInnerPartsController : MonoBehaviour {
    private static readonly string TAG = "RouletteInnerPartsController";
    public static readonly int ONE_PARTS_DEG = 90;
    public static readonly float Z_MARGIN = 0.2f;

    // ユニットのプレハブ
    public GameObject monsterCellPrefab = null;
    public GameObject iconPrefab = null;
    public GameObject[] parts = null;
    public GameObject[] edgePatcher = null;
    public GameObject effStonePrefab = null;
    private GameObject iconObj = null;
    private GameObject effStoneObj = null;
    private tk2dCustomSprite icon = null;
    private RewardItemController cell = null;
    private float itemTimer = 0f;
    private bool isItemPump = false;

    private int prizeIndex = 0; // 当選したindex

    // prizeIndex: 当選したインデックス
    public int PrizeIndex { get { return prizeIndex; } }
    // Prefab
    public GameObject[] prefabs = null;

    /// 報酬の種類
    private GameUtility.RewardType type = GameUtility.RewardType.Coin;
    public GameUtility.RewardType Type { get { return type; } }

    private bool IsUnit { get { return this.type == GameUtility.RewardType.Monster; } }
    /// <summary>
    /// Monster and BoxExpander rewards use a RewardItemController cell. Every other type uses a
    /// tk2dCustomSprite icon, and Update scales whichever of the two applies.
    /// </summary>
    private bool IsUseCell {
        get {
            return IsUnit || (this.type == GameUtility.RewardType.BoxExpander);
        }
    }

    void Start() {
    }

    /// <summary>
    /// DestroyImmediate is used so that objects are removed at once, including when CreateParts
    /// runs in the editor.
    /// </summary>
    private void UnloadParts() {
        if (parts != null) {
            for (int i = 0; i < parts.Length; i++) {
                DestroyImmediate(parts[i]);
                parts[i] = null;
            }
        }
        if (edgePatcher != null) {
            for (int i = 0; i < edgePatcher.Length; i++) {
                DestroyImmediate(edgePatcher[i]);
                edgePatcher[i] = null;
            }
        }
        if (effStoneObj != null) {
            DestroyImmediate(effStoneObj);
            effStoneObj = null;
        }
        if (iconObj != null) {
            DestroyImmediate(iconObj);
            iconObj = null;
        }
    }


    // 円の色を決める
    private int CircleColorIndex(GameUtility.RewardType itype, int index) {
        // 移動石の場合はLight固定.
        if (itype == GameUtility.RewardType.Stone) {
            // Stone rewards always use prefab 2. Other types alternate by segment index: odd idx
            // gives prefab 0 and even idx gives prefab 1.
            return 2;
        } else {
        return (index % 2 == 1) ? 0 : 1;
    }
    }

    // パーツを作って配置する
    public void CreateParts(int offsetdeg, int degwidth, int idx, RewardModel reward, int pIndex) {
        // One piece is made per started 90 degrees plus one, with one edge patch per seam.
        // Example: degwidth 120 gives 2 pieces and 1 edge.
        int partsnum = degwidth / ONE_PARTS_DEG + 1;
        int edgenum = partsnum - 1;
        int deg = degwidth;
        prizeIndex = pIndex;

        UnloadParts();

        parts = new GameObject[partsnum];
        if (edgenum > 0) {
            edgePatcher = new GameObject[edgenum];
        }

        // Segments are separated in depth by 0.2 per index, so overlapping segments do not share a
        // z.
        transform.localPosition = new Vector3(0, 0, - idx * Z_MARGIN);

        type = reward.type;
        int checkdeg = 0;

        for (int i = 0; i < partsnum; ++i) {
            int dist = (deg > ONE_PARTS_DEG) ? ONE_PARTS_DEG : deg;
            int diff = 0;
            // For a partial last piece, diff turns it back so it advances only by the remaining
            // degrees. Example: offset 0 and width 120 give rotations -90 and -120, so the second
            // piece overlaps the first by 60 degrees.
            if (deg < ONE_PARTS_DEG && i > 0) {
                diff = ONE_PARTS_DEG - deg;
            }
            Vector3 euler = Quaternion.Euler(0, 0, -offsetdeg - ONE_PARTS_DEG - checkdeg +  diff).eulerAngles;
            parts[i] = Instantiate(prefabs[CircleColorIndex(reward.type, idx)]) as GameObject;
            parts[i].transform.Rotate(euler);
            parts[i].transform.parent = transform;
            deg -= dist;
            checkdeg += dist;
            // This offset is applied relative to the segment, on top of the segment's own z
            // offset.
            parts[i].transform.localPosition = new Vector3(0, 0, - idx * Z_MARGIN);

            // エッジを作る
            if (edgenum > 0 && i > 0) {
                edgePatcher[i - 1] = Instantiate(prefabs[CircleColorIndex(reward.type, idx)]) as GameObject;
                // Each seam gets a copy of the piece rotated 2 degrees further and set 0.1 higher
                // in z than the pieces.
                edgePatcher[i - 1].transform.Rotate(euler + new Vector3(0, 0, 2));
                edgePatcher[i - 1].transform.parent = transform;
                edgePatcher[i - 1].transform.localPosition = new Vector3(0, 0, -idx * Z_MARGIN + 0.1f);
            }
        }

        // The icon sits on a circle of radius 135 at angle 90 - offset - width/2 - 4. Example:
        // offset 0 and width 120 give 26 degrees, so the position is (cos26*135, sin26*135, -20).
        const int radius = 135;

        // localRotationだと正しく角度が配置されないので,localPositionを指定する
        Vector3 pos = new Vector3(Mathf.Cos(Mathf.Deg2Rad *
            (ONE_PARTS_DEG - offsetdeg - (degwidth / 2) - 4)) * radius,
            Mathf.Sin(Mathf.Deg2Rad *
            (ONE_PARTS_DEG - offsetdeg - (degwidth / 2) - 4)) * radius,
            -20);

        // ドーナツとアイコンの間に表示される
        Vector3 euler2 = new Vector3(0.0f, 0.0f, (-offsetdeg - (degwidth / 2) - 4));

        if (IsUseCell) {
            iconObj = Instantiate(monsterCellPrefab) as GameObject;
            iconObj.transform.parent = transform;
            iconObj.transform.localPosition = pos;
            iconObj.transform.eulerAngles = euler2;
            cell = iconObj.GetComponent<RewardItemController>();
            // hideFrame is set before Setup.
            cell.hideFrame = true;
            cell.Setup(reward);
        } else {
            iconObj = Instantiate(iconPrefab) as GameObject;
            iconObj.transform.parent = transform;
            iconObj.transform.localPosition = pos;
            iconObj.transform.eulerAngles = euler2;
            icon = iconObj.GetComponent<tk2dCustomSprite>();
            icon.spriteId = icon.GetSpriteIdByName(SpriteNameHelper.GetLoginRouletteReward(type));
            // Stone icons also get a child effect, which is activated and played at once.
            if (reward.type == GameUtility.RewardType.Stone) {
                effStoneObj = Instantiate(effStonePrefab) as GameObject;
                effStoneObj.transform.parent = iconObj.transform;
                effStoneObj.transform.localPosition = Vector3.zero;
                UnityUtility.Active(effStoneObj);
                EffectController eff = effStoneObj.GetComponent<EffectController>();
                eff.Play();
            }
        }
    }

    public void ShowStoneEffect() {
        if (null != this.effStoneObj) {
            UnityUtility.Active(effStoneObj);
        }
    }

    public void HideStoneEffect() {
        if (null != this.effStoneObj) {
            UnityUtility.Deactive(effStoneObj);
        }
    }

    // Update is called once per frame
    void Update() {
        if (isItemPump) {
            itemTimer += Time.deltaTime;
            // The angle runs 90 degrees per 0.25 s, so the sine rises to 1 at 0.25 s and returns
            // to 0 at 0.5 s. Scale therefore goes from 1.1 up to 1.7 and back. Past 0.5 s the sine
            // turns negative, and Lerp clamps it to 1.1.
            float rad = 90.0f * itemTimer / 0.25f;
            rad *= Mathf.Deg2Rad;

            // 1.1 or 1.7
            float ratio = Mathf.Sin(rad);
            float scale = Mathf.Lerp(1.1f, 1.7f, ratio);


            // cell or icon is set only by CreateParts, so CreateParts must run before PumpItem.
            if (IsUseCell) {
                this.cell.transform.localScale = Vector3.one * scale;
            } else {
                this.icon.transform.localScale = Vector3.one * scale;
            }

            if (itemTimer / 0.5f >= 1.0f) {
                isItemPump = false;
            }
        }
    }

    public void PumpItem() {
        itemTimer = 0f;
        isItemPump = true;

        // A pump makes the stone effect visible again, whatever state HideStoneEffect left it in.
        if ( type == GameUtility.RewardType.Stone ) {
            UnityUtility.Active( effStoneObj );
        }
    }
}
