/*
 * Shows, for one unit, which of the eight cells around it in a 3x3 grid get attack arrows. Awake
 * caches each arrow's AttackArrowController into a grid indexed [x, y] and leaves the centre
 * empty. Setup walks the grid in the same order and either shows each arrow with the unit's range
 * value or hides it.
 */
using UnityEngine;

/// <summary>
/// Attack arrows controller.
/// </summary>
public class AttackArrowsController : MonoBehaviour {
    public GameObject[] attackArrowsObj;
    AttackArrowController[,] attackArrows = new AttackArrowController[3, 3];

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
        int index = 0;
        //左から右、下から上の順番です。
        for (int y = 0; y < 3; y++) {
            // The index is advanced in the loop header, so the centre cell still uses up a slot
            // when it is skipped. attackArrowsObj therefore needs nine entries, with index 4 as
            // the centre.
            for (int x = 0; x < 3; index++, x++) {
                if (x == 1 && y == 1) {
                    //中心点の場合は処理を飛ばす
                    continue;
                }
                attackArrows[x, y] = this.attackArrowsObj[index].GetComponent<AttackArrowController>();
            }
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update() {
    }

    /// <summary>
    /// Setup the specified model.
    /// </summary>
    /// <param name="model">Model.</param>
    public void Setup(UnitModel model) {
        //大きさを調整
        this.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        int index = 0;
        //左から右、下から上の順番です。
        for (int y = 0; y < 3; y++) {
            for (int x = 0; x < 3; x++, index++) {
                var obj = this.attackArrowsObj[index];
                var attackArrowController = this.attackArrows[x, y];

                // MvRge is indexed [y, x] while attackArrows is indexed [x, y]. The centre cell
                // has no controller, so it always reaches the hide branch.
                int count = GameUnitModel.ConvertMvRgeLength(model.MvRge[y, x]);
                // 矢印の数を取得
                if (attackArrowController != null && count > 0) {
                    obj.SetActive(true);
                    attackArrowController.SetUp(GameUtility.UnitStand.Player, count, model.MvRge[y, x], 0);
                }
                else if (obj!=null) {
                    obj.SetActive(false);
                }
            }
        }
    }
}
