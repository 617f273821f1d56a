/*
 * Builds the challenge-condition display for a floor: a row of icons and a text label beside them.
 * Awake caches the icon sprites, the label mesh and the label's starting position. Setup lets
 * SetIcon fill icons from the floor's technical type and parameters and gets back how many it
 * used. It then hides the unused icons, shifts the label right past the used ones, and sets the
 * text from GetLabelWithContinue, which wraps GetLabel and adds the no-continue note. For combined
 * condition types, SetIcon and GetLabel read the same parameters in different roles.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 挑戦条件のテキストを制御するコントローラ
/// </summary>
public class TechnicalConditionTextController : MonoBehaviour
{
    /// <summary>
    /// アイコン画像用のオブジェクト
    /// </summary>
    public GameObject[] iconObjs;

    /// <summary>
    /// アイコン画像用のスプライト
    /// </summary>
    private tk2dSprite[] icons;

    /// <summary>
    /// テキスト用のオブジェクト
    /// </summary>
    public GameObject labelObj;

    /// <summary>
    /// テキスト用のテキストメッシュ
    /// </summary>
    private tk2dTextMesh label;

    /// <summary>
    /// テキスト用のオリジナル座標
    /// </summary>
    private Vector3 labelOriginalPos = Vector3.zero;

    private static readonly string TAG = "TechnicalConditionTextController";

    /// <summary>
    /// Raises the awake event.
    /// </summary>
    private void Awake()
    {
        // iconObjs and icons share indices, so Setup can toggle iconObjs[i] for the sprite written
        // at icons[i]. The icon helpers fill this array from index 0 upward.
        this.icons = new tk2dSprite[this.iconObjs.Length];
        for (var i = 0; i < this.icons.Length; ++i)
        {
            this.icons[i] = this.iconObjs[i].GetComponent<tk2dSprite>();
        }
        // The position is captured once, so Setup always offsets from this base and repeated Setup
        // calls do not move the label further.
        this.labelOriginalPos = this.labelObj.transform.localPosition;
        this.label = this.labelObj.GetComponent<tk2dTextMesh>();
    }

    public void Setup(DungeonMasterModel dungeonMasterModel, FloorMasterModel floorMasterModel)
    {
        // The returned count is the number of icons filled from index 0, and it drives both the
        // hiding loop and the label offset below.
        var cnt = SetIcon(floorMasterModel.techType, floorMasterModel.techPrm1, floorMasterModel.techPrm2, floorMasterModel.techPrm3, floorMasterModel.techPrm4, floorMasterModel.techPrm5);
        // Icons beyond the count used are hidden. Used icons are activated here.
        for (int i = 0; i < icons.Length; ++i)
        {
            iconObjs[i].SetActive(i < cnt);
        }

        // The label moves 32 units per shown icon. For example, three icons place it at the
        // original x plus 96, and zero icons leave it in place.
        labelObj.transform.localPosition = labelOriginalPos + new Vector3(cnt * 32, 0, 0);
        // Only techPrm1 and techPrm2 reach the label text; prm3 to prm5 are read only by the
        // ability icons.
        label.text = GetLabelWithContinue(floorMasterModel.techType, floorMasterModel.techPrm1, floorMasterModel.techPrm2, floorMasterModel.IsNoContinue);
        label.Commit();
    }

    /// <summary>
    /// ノーコンが有るなら追記したラベル文字列を、無いならダンジョン設定通りにラベル文字列を返す
    /// </summary>
    /// <param name="type"></param>
    /// <param name="prm1"></param>
    /// <param name="prm2"></param>
    /// <param name="nocon">noconの有無</param>
    /// <returns></returns>
    private string GetLabelWithContinue(int type, int prm1, int prm2, bool nocon = false)
    {
        // Traced cases: no-continue with label X gives "X / " followed by the no-continue text.
        // No-continue with a null or empty label gives just the no-continue text. Without
        // no-continue the label is used as is. If the result has zero length, StringUtility.NONE
        // is returned instead of an empty string.
        var sb = new System.Text.StringBuilder();
        var label = GetLabel(type, prm1, prm2);
        if (nocon)
        {
            if (!string.IsNullOrEmpty(label))
            {
                sb.AppendFormat("{0} / ", label);
            }
            sb.Append(StringUtility.TECHNICAL_DUNGEON_NO_CONTINUE);
        }
        else
        {
            sb.Append(label);
        }

        if (sb.Length > 0)
        {
            return sb.ToString();
        }
        return StringUtility.NONE;
    }

    private string GetLabel(int type, int prm1, int prm2)
    {
        // Each type maps to a fixed text or a format string filled with parameters through
        // UnityUtility.NumString. Unknown types fall to default and return string.Empty, which
        // GetLabelWithContinue turns into NONE or the bare no-continue text.
        switch (type)
        {
            case GameWebAPI.TechnicalType.NONE:
                return StringUtility.EMPTY;
            //属性指定
            case GameWebAPI.TechnicalType.ATTR:
                // For attribute, type and ability conditions, prm1 equal to
                // TECHNICAL_CONDITION_DISABLE picks the inhibit text; any other value picks the
                // only or include-only text.
                if (prm1 == GameUtility.TECHNICAL_CONDITION_DISABLE)
                {
                    return StringUtility.TECHNICAL_DUNGEON_COND_INHIBIT;
                }
                else
                {
                    return StringUtility.TECHNICAL_DUNGEON_COND_ONLY;
                }
            //レアリティ上限
            case GameWebAPI.TechnicalType.RECRA:
                // prm1 and prm2 act as the two rarity bounds, and zero means a bound is absent.
                // With both set, RARITY1 gets both. With only prm1, RARITY2 gets prm1. Otherwise
                // RARITY3 gets prm2, and this also happens when both are zero.
                if (prm1 != 0 && prm2 != 0)
                {
                    return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_RARITY1, UnityUtility.NumString(prm1), UnityUtility.NumString(prm2));
                }
                else if (prm1 != 0)
                {
                    return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_RARITY2, UnityUtility.NumString(prm1));
                }
                else
                {
                    return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_RARITY3, UnityUtility.NumString(prm2));
                }
            //パーティコスト上限
            case GameWebAPI.TechnicalType.COST:
                return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_COST, UnityUtility.NumString(prm1));
            //タイプ指定
            case GameWebAPI.TechnicalType.TYPE:
                if (prm1 == GameUtility.TECHNICAL_CONDITION_DISABLE)
                {
                    return StringUtility.TECHNICAL_DUNGEON_COND_INHIBIT;
                }
                else
                {
                    return StringUtility.TECHNICAL_DUNGEON_COND_INC_ONLY;
                }
            //アビリティ指定
            case GameWebAPI.TechnicalType.ABI:
                // NOTE: ハードのアビリティ指定以外で使いそうもない表現になっているのは、従来のWEB版と同じ表現に合わせるため。
                if (prm1 == GameUtility.TECHNICAL_CONDITION_DISABLE)
                {
                    return StringUtility.TECHNICAL_DUNGEON_COND_INHIBIT;
                }
                else
                {
                    return StringUtility.TECHNICAL_DUNGEON_COND_INC_ONLY;
                }
            //上限MON数
            case GameWebAPI.TechnicalType.MON_CNT:
                return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_MON_CNT, UnityUtility.NumString(prm1));
            //レアリティ上限＋上限MON数
            case GameWebAPI.TechnicalType.RECRA_MON_CNT:
                return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_MON_CNT_RARITY, UnityUtility.NumString(prm1), UnityUtility.NumString(prm2));
            //パーティコスト上限＋上限MON数
            case GameWebAPI.TechnicalType.COST_MON_CNT:
                return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_MON_CNT_COST, UnityUtility.NumString(prm1), UnityUtility.NumString(prm2));
            //タイプ指定＋上限MON数
            case GameWebAPI.TechnicalType.TYPE_MON_COUNT:
                // In the type and ability variants combined with a unit count, prm1 is used by
                // SetIcon for icons, so the count comes from prm2 here. Plain MON_CNT reads the
                // count from prm1.
                return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_MON_CNT, UnityUtility.NumString(prm2));
            //アビリティ指定＋上限MON数
            case GameWebAPI.TechnicalType.ABI_MON_COUNT:
                return string.Format(StringUtility.TECHNICAL_DUNGEON_COND_MON_CNT, UnityUtility.NumString(prm2));
            //不明
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Scans bits 5 through 12 of prm and gives each set bit one icon whose type id is the bit
    /// number minus 5. For example, bits 5 and 7 set give icons for ids 0 and 2 and a return value
    /// of 2.
    /// </summary>
    private int SetIconType(int prm)
    {
        var cnt = 0;
        for (var i = 5; i <= 12; ++i)
        {
            if ((prm & 1 << i) != 0)
            {
                icons[cnt++].SetSprite(SpriteNameHelper.GetMtypeById(i - 5));
            }
        }
        return cnt;
    }

    /// <summary>
    /// Fills icons from up to four ability ids in order and returns how many were shown. Abilities
    /// with any group ids are deduplicated by group; abilities with no groups are always shown.
    /// </summary>
    private int SetIconAbilitySimple(int abi1, int abi2, int abi3, int abi4)
    {
        var sprCnt = 0;
        var gids = new HashSet<int>(UnityUtility.IntComparer);
        int[] abis = { abi1, abi2, abi3, abi4 };

        var __cnt__ = abis.Length;
        for (var __i__ = 0; __i__ < __cnt__; ++__i__)
        {
            var abiId = abis[__i__];
            // The capacity check also skips any remaining ids once every icon slot holds a sprite,
            // so the count never exceeds icons.Length.
            if (abiId == -1 || sprCnt >= icons.Length)
            {
                // パラメータ無し.
                continue;
            }

            var abMdl = MasterManager.Instance.GetAbilitiyData(abiId);
            // Example: ability A has gid_1=3 and is shown, recording group 3. Ability B has only
            // gid_1=3, so all its nonzero groups are already seen and it is skipped. Ability C has
            // gid_1=3 and gid_2=4 and is shown, because group 4 is new.
            if (abMdl.gid_1 != 0 || abMdl.gid_2 != 0)
            {
                // NOTE: アビリティグループを持つなら例外的にアイコンスプライトが重複する可能性がある
                if ((abMdl.gid_1 == 0 || gids.Contains(abMdl.gid_1))
                    && (abMdl.gid_2 == 0 || gids.Contains(abMdl.gid_2)))
                {
                    // 両方のアビリティグループが、前のカウントまでに決まっていたなら、アイコンスプライトが重複するので、表示をスキップする
                    continue;
                }
            }
            icons[sprCnt++].SetSprite(SpriteNameHelper.GetAbilityById(abiId));
            // Groups are recorded only after an icon is shown, so a skipped ability never adds
            // groups.
            if (abMdl.gid_1 != 0)
            {
                gids.Add(abMdl.gid_1);
            }
            if (abMdl.gid_2 != 0)
            {
                gids.Add(abMdl.gid_2);
            }
        }

        return sprCnt;
    }

    /// <summary>
    /// アイコンの表示処理
    /// </summary>
    /// <param name="type">攻略条件のタイプ</param>
    /// <param name="prm1">パラメータ1</param>
    /// <param name="prm2">パラメータ2</param>
    /// <param name="prm3">パラメータ3</param>
    /// <param name="prm4">パラメータ4</param>
    /// <param name="prm5">パラメータ5</param>
    /// <returns>アイコンの表示数</returns>
    private int SetIcon(int type, int prm1, int prm2, int prm3, int prm4, int prm5)
    {
        // Types without icons leave cnt at 0, which makes Setup hide every icon and keep the label
        // at its original position.
        var cnt = 0;
        switch (type)
        {
            case GameWebAPI.TechnicalType.NONE:
                break;
            //属性指定
            case GameWebAPI.TechnicalType.ATTR:
                // Bits 0 to 4 of prm2 each select the attribute with that index. For example, prm2
                // with bits 0 and 3 set shows attributes 0 and 3 and gives a count of 2.
                for (var i = 0; i < 5; ++i)
                {
                    if ((prm2 & 1 << i) != 0)
                    {
                        CoreUnitModel.SetAttr(icons[cnt++], (GameUtility.Attr)i);
                    }
                }
                break;
            //レアリティ上限
            case GameWebAPI.TechnicalType.RECRA:
                break;
            //パーティコスト上限
            case GameWebAPI.TechnicalType.COST:
                break;
            //タイプ指定
            case GameWebAPI.TechnicalType.TYPE:
                cnt = this.SetIconType(prm2);
                break;
            //アビリティ指定
            case GameWebAPI.TechnicalType.ABI:
                // Plain ability conditions take their ability ids from prm2 through prm5.
                cnt = this.SetIconAbilitySimple(prm2, prm3, prm4, prm5);
                break;
            //上限MON数
            case GameWebAPI.TechnicalType.MON_CNT:
                break;
            //レアリティ上限＋上限MON数
            case GameWebAPI.TechnicalType.RECRA_MON_CNT:
                break;
            //パーティコスト上限＋上限MON数
            case GameWebAPI.TechnicalType.COST_MON_CNT:
                break;
            //タイプ指定＋上限MON数
            case GameWebAPI.TechnicalType.TYPE_MON_COUNT:
                // In the combined variants prm1 carries the type mask or the first ability id,
                // because GetLabel reads prm2 as the unit count. ABI_MON_COUNT therefore passes
                // prm1, prm3, prm4 and prm5.
                cnt = this.SetIconType(prm1);
                break;
            //アビリティ指定＋上限MON数
            case GameWebAPI.TechnicalType.ABI_MON_COUNT:
                cnt = this.SetIconAbilitySimple(prm1, prm3, prm4, prm5);
                break;
            //不明
            default:
                break;
        }
        return cnt;
    }
}
