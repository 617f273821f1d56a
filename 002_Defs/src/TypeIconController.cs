/*
 * Shows up to two unit type icons. SetType scans bits 5 through 12 of typebits in order, gives the
 * first two set bits to type1Obj and type2Obj by sprite name, and records the used slots in
 * activeFlg. Hide turns both icons off without forgetting them, and Show turns back on only the
 * slots recorded there.
 */
using UnityEngine;

/// <summary>
/// Playerが持つuiエフェクトの表示非表示をつかさどる
/// </summary>
public class TypeIconController : MonoBehaviour {

    /// <summary>
    /// アイコン１
    /// </summary>
    public GameObject type1Obj;

    /// <summary>
    /// アイコン２
    /// </summary>
    public GameObject type2Obj;

    /// <summary>
    /// Bits 0 and 1 mark whether the first and second icon hold a type.
    /// </summary>
    private int activeFlg;

    void Awake () {
        type1Obj.SetActive (false);
        type2Obj.SetActive (false);
        activeFlg = 0;
    }

    public void Show () {
        if (type1Obj != null && (activeFlg & (1 << 0)) > 0 && !type1Obj.activeSelf) {
            type1Obj.SetActive (true);
        }
        if (type2Obj != null && (activeFlg & (1 << 1)) > 0 && !type2Obj.activeSelf) {
            type2Obj.SetActive (true);
        }
    }

    public void Hide () {
        if (type1Obj != null && type1Obj.activeSelf) {
            type1Obj.SetActive (false);
        }
        if (type2Obj != null && type2Obj.activeSelf) {
            type2Obj.SetActive (false);
        }
    }

    public void SetType (int typebits) {
        Hide ();

        int count = 0;
        GameObject[] types = new[] { type1Obj, type2Obj };
        foreach (var t in types) {
            t.SetActive (false);
        }
        activeFlg = 0;
        // With bits 6 and 9 set, type1 gets name 6, type2 gets name 9 and activeFlg becomes 3;
        // once both slots are filled the method returns, so any later set bit is ignored.
        for (int i = 5; i <= 12; ++i) {
            if ((typebits & (1 << i)) > 0) {
                types[count].SetActive (true);
                tk2dSprite spr = types[count].GetComponent<tk2dSprite> ();
                spr.spriteId = spr.GetSpriteIdByName (StringUtility.UNIT_TYPE_ICON_NAMES[i]);

                if (count < 32) {
                    activeFlg |= 1 << count;
                }
                if (++count >= types.Length) {
                    return;
                }
            }
        }
    }
}
