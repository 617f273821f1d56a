/*
 * Handles "full awaken" field items in two layers: static state shared by all units, and per-unit
 * state held by each instance. The static layer keeps one grid of placed items per stand. It
 * chooses free cells and fills them with skill-pillar items, lottery-drawn items and an occasional
 * lucky stun item, and it removes items again when a unit takes one. The instance layer keeps the
 * items a unit holds, such as stacked attack and shield bonuses or a pending stun, along with
 * their remaining turns, and saves, restores, copies and expires them. Placement goes
 * GetAwakenFieldItemPos, then CreateFieldAwakenItem; pickup goes GetAwakenFieldItemAt, then
 * GetFieldItem, then AttachAwakenFieldItemUnit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static GameUtility;

/// <summary>
/// Static members are shared by every instance and stay alive until ClearAwakenFieldItems or
/// RemoveAwakenFieldItemLotData resets them; each instance serves the single unit in m_cmnInfo.
/// </summary>
public class AwakenItemGenerate : AwakenBase
{
    //-------------------------------------------------
    //--全力覚醒機能で使用変数
    //-------------------------------------------------
    public static int AWK_FIELD_ITEM_CREATE_PER_UNIT_WHEN_AWAKEN = 3;     //全力覚醒時のフィールドアイテム生成数
    public static int AWK_FIELD_ITEM_CREATE_PER_UNIT_WHEN_TURN_START = 1; //ターン開始時のフィールドアイテム生成数
    /// <summary>
    /// Items created with onShow false wait here until ShowAwakenFieldItems shows them; the list is
    /// never set to null, so CreateFieldAwakenItem can always append to it.
    /// </summary>
    private static List<FieldItemController> st_hideAwakenFieldItems = new List<FieldItemController>();

    public static int AWK_FIELD_ITEM_ATKUP_TURN = 3;              //ATK上昇フィールドアイテムの有効ターン数　※常にアイテムを持っていたら気持ち悪いので弱めに設定
    public static int AWK_FIELD_ITEM_ATKUP_RATE_FIRST = 150;      //ATK上昇フィールドアイテムの上昇率　※効果倍率
    public static int AWK_FIELD_ITEM_ATKUP_RATE_ADD = 50;         //ATK上昇フィールドアイテムの上昇率のプラス加算値　※1個あたりの効果倍率
    public static int AWK_FIELD_ITEM_ATKUP_MAX_COUNT = 9;         //ATK上昇フィールドアイテムの獲得可能上限数　※NORMALの位置数

    public static int AWK_FIELD_ITEM_SHIELD_TURN      = 3;        //シールド付加フィールドアイテムの有効ターン数　※常にアイテムを持っていたら気持ち悪いので弱めに設定
    public static int AWK_FIELD_ITEM_SHIELD_RATE_FIRST = 8;       //シールド付加フィールドアイテムの付加率　※最大HPの割合
    public static int AWK_FIELD_ITEM_SHIELD_RATE_ADD = 8;         //シールド付加フィールドアイテムの付加率のプラス加算値　※1個あたりの効果倍率
    public static int AWK_FIELD_ITEM_SHIELD_MAX_COUNT = 9;        //シールド付加フィールドアイテムの獲得可能上限数　※NORMALの位置数

    public static int AWK_FIELD_ITEM_RECOVERY_VAL = 20;           //回復フィールドアイテム回復倍率
    public static int AWK_FIELD_ITEM_SKILLTURN_VAL = 1;           //スキルターンUPフィールドアイテム回復ターン数
    public static int AWK_FIELD_ITEM_STUN_VAL = 2;                //気絶フィールドアイテムの有効ターン数

    /// <summary>
    /// Compared in SetAwakenFieldItem against a draw from 0 to 999, so the value 1 lets only a draw
    /// of 0 create a stun item.
    /// </summary>
    public static int AWK_FIELD_ITEM_STUN_CREATE_PROB = 1;        // 気絶アイテム　生成確率



    public AwakenItemGenerate(ref CmnInfo _cmnInfo) : base(ref _cmnInfo)
    {
    }

    //-------------------------------------------------
    //--全力覚醒機能で使用関数
    //-------------------------------------------------
    /// <summary>
    /// 全力覚醒で作成するFieldItemのIDの判定
    /// </summary>
    public static bool IsAwakenFieldItemId(int id)
    {
        // Only ids strictly between None and Num count, so None and Num themselves are rejected,
        // and ids Atk through SkillPillar are accepted.
        return ((int)AwkFieldItemId.None < id) && (id < (int)AwkFieldItemId.Num);
    }

    /// <summary>
    /// 全力覚醒で作成するFieldItemのIDを渡した時にそのモデルを返す
    /// </summary>
    public static FieldItemMasterModel CreateAwakenFieldItemModel(int id)
    {
        // Stays null when the id is not an awaken id, so callers must check the result for null.
        FieldItemMasterModel model = null;
        if (IsAwakenFieldItemId(id))
        {
            model = new FieldItemMasterModel();
            model.id = id;
            switch (id)
            {
            // Attack and shield are multiplier items that last several turns; the value set here
            // is only the first-stack rate, and GetAwakenFieldItemUnitVal works out the stacked
            // rate.
            case (int)AwkFieldItemId.Atk:
                model.term = AWK_FIELD_ITEM_ATKUP_TURN; model.type = FieldItemType.Mul;
                model.val = AWK_FIELD_ITEM_ATKUP_RATE_FIRST;
                model.aim = FieldItemAim.AwkAtk;
                break;
            case (int)AwkFieldItemId.Shield:
                model.term = AWK_FIELD_ITEM_SHIELD_TURN; model.type = FieldItemType.Mul;
                model.val = AWK_FIELD_ITEM_SHIELD_RATE_FIRST;
                model.aim = FieldItemAim.AwkShield;
                break;
            // A term of 0 marks recovery, skill-turn and skill-pillar as items whose effect
            // happens at once when taken, while stun gets a term of 1.
            case (int)AwkFieldItemId.Recovery:
                model.term = 0; model.type = FieldItemType.Mul;
                model.val = AWK_FIELD_ITEM_RECOVERY_VAL;
                model.aim = FieldItemAim.AwkRecovery;
                break;
            case (int)AwkFieldItemId.SkillTurn:
                model.term = 0; model.type = FieldItemType.Add;
                model.val = AWK_FIELD_ITEM_SKILLTURN_VAL;
                model.aim = FieldItemAim.AwkSkillTurn;
                break;
            case (int)AwkFieldItemId.Stun:
                model.term = 1; model.type = FieldItemType.Add;
                model.val = AWK_FIELD_ITEM_STUN_VAL;
                model.aim = FieldItemAim.AwkStun;
                break;
            case (int)AwkFieldItemId.SkillPillar:
                model.term = 0; model.type = FieldItemType.Over;
                model.val = 0;
                model.aim = FieldItemAim.AwkSkillPillar;
                break;
            }
        }

        return model;
    }

    // 全力覚醒フィールドアイテム配置済みのアイテムコントローラの配置情報
    private static FieldItemController[][,] st_awakenFieldItems = null;
    public static FieldItemController[][,] AwakenFieldItems { get { return st_awakenFieldItems; } }

    // 変数初期化
    public static void InitAwakenFieldItems()
    {
        // The grid is built lazily, once for each set of stands; later calls keep the items that
        // are already placed, and ClearAwakenFieldItems sets it back to null so the next call
        // builds it again.
        if (st_awakenFieldItems == null)
        {
            st_awakenFieldItems = new FieldItemController[UnitController.STAND_NUM][,];
            for(int  i = 0; i < UnitController.STAND_NUM; i++)
            {
                // Indexed [col, row], and the same order is used by every lookup in this class.
                st_awakenFieldItems[i] = new FieldItemController[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            }
        }
    }

    // 全力覚醒フィールドアイテム配置情報の取得
    public static FieldItemController[,] GetAwakenFieldItems(int stand)
    {
        // Returns null both for a stand out of range and before any item has been created, so
        // callers treat "no grid" and "no item" the same way.
        if (st_awakenFieldItems == null || stand < 0 || UnitController.STAND_NUM <= stand)
        {
            return null;
        }
        return st_awakenFieldItems[stand];
    }

    /// <summary>
    /// 配置場所が正しいかの判定
    /// </summary>
    private static bool IsValidPos(int col, int row, FieldItemController[,] items)
    {
        // Bounds come from the grid itself, so any grid built by InitAwakenFieldItems is checked
        // with its own column and row sizes.
        return (0 <= col && col < items.GetLength(0) && 0 <= row && row < items.GetLength(1));
    }

    // 全力覚醒フィールドアイテムの取得
    public static FieldItemController GetAwakenFieldItem(int col, int row, int stand)
    {
        FieldItemController[,] items = GetAwakenFieldItems(stand);
        if (items == null || IsValidPos(col, row, items) == false)
        {
            return null;
        }
        return items[col, row];
    }

    //指定位置に全力覚醒フィールドアイテムが配置されているか
    public static bool ExistAwakenFieldItem(int col, int row)
    {
        // True if any stand has an item at the cell; if the grid has not been built yet, the
        // result is false.
        if (st_awakenFieldItems != null)
        {
            for (int stand = 0; stand < UnitController.STAND_NUM; ++stand)
            {
                if (st_awakenFieldItems[stand][col, row] != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // 全力覚醒フィールドアイテムの取得　※指定効果目のアイテムのみ取得
    public static FieldItemController GetAwakenFieldItem(int col, int row, int stand, FieldItemAim aim)
    {
        FieldItemController[,] items = GetAwakenFieldItems(stand);
        if (items == null || IsValidPos(col, row, items) == false)
        {
            return null;
        }
        FieldItemController item = items[col, row];
        // An item of another aim at the cell gives null, just like an empty cell.
        if (item != null && item.Aim == aim)
        {
            return item;
        }
        return null;
    }

    // フィールドに並んでいる全力覚醒フィールドアイテムの数を数える
    public static int AwakenFieldItemCount(FieldItemAim aim, int stand)
    {
        // Counts only the given stand's grid; SetAwakenFieldItemForTurnStart uses this to see how
        // many skill pillars are already placed.
        int count = 0;
        FieldItemController[,] fieldItems = GetAwakenFieldItems(stand);
        if (fieldItems != null)
        {
            for (int i = 0; i < fieldItems.GetLength(0); ++i)
            {
                for (int j = 0; j < fieldItems.GetLength(1); ++j)
                {
                    FieldItemController item = fieldItems[i, j];
                    if (item != null && item.Aim == aim)
                    {
                        ++count;
                    }
                }
            }
        }
        return count;
    }

    // 全力覚醒フィールドアイテムの削除
    public static void RemoveAwakenFieldItem(int col, int row, int stand, System.Action whenEnd = null)
    {
        FieldItemController[,] items = GetAwakenFieldItems(stand);
        if (items != null && IsValidPos(col, row, items))
        {
            FieldItemController item = items[col, row];
            if (item != null)
            {
                // The animated hide is started before the cell is cleared, and whenEnd is handed
                // to Hide so the caller can react when the hide ends.
                item.Hide(true, whenEnd);
                items[col, row] = null;
            }
        }
    }

    // 全力覚醒フィールドアイテムのクリア
    public static bool ClearAwakenFieldItems(bool animated)
    {
        if (st_awakenFieldItems == null)
        {
            return false;
        }

        // Set as soon as one item is hidden, so a true result means something visible was removed;
        // a false result means the grid was empty or did not exist.
        bool first_flag = false;
        for (int stand = 0; stand < UnitController.STAND_NUM; ++stand)
        {
            FieldItemController[,] items = st_awakenFieldItems[stand];
            if (items == null)
            {
                continue;
            }
            for (int i = 0; i < items.GetLength(0); ++i)
            {
                for (int j = 0; j < items.GetLength(1); ++j)
                {
                    FieldItemController item = items[i, j];
                    if (item != null)
                    {
                        item.Hide(animated, null);
                        items[i, j] = null;

                        first_flag = true; //表示しているものがあるなら隠れているものを表示する必要がある
                    }
                }
            }
        }

        //配列を破棄
        st_awakenFieldItems = null;

        return first_flag;
    }

    //アウェイクアイテムを出現
    public static void ShowAwakenFieldItems()
    {
        if( st_hideAwakenFieldItems == null ) return;
       
        for( int i = 0; i < st_hideAwakenFieldItems.Count; i++)
        {
            // A queued item that was removed or cleared before this call is skipped, so only items
            // still placed in a grid are shown.
            if (IsPlacedAwakenFieldItem(st_hideAwakenFieldItems[i]))
            {
                st_hideAwakenFieldItems[i].Show(true);
            }
        }
        // The queue is emptied even for skipped items, so each queued item gets at most one chance
        // to be shown.
        st_hideAwakenFieldItems.Clear();
    }

    // 配置情報に残っているアイテムか
    private static bool IsPlacedAwakenFieldItem(FieldItemController item)
    {
        if (st_awakenFieldItems == null || item == null)
        {
            return false;
        }
        // Searches every stand's grid by reference, not just one stand, because a queued item does
        // not record which grid it went into.
        foreach (FieldItemController[,] items in st_awakenFieldItems)
        {
            if (items == null)
            {
                continue;
            }
            foreach (FieldItemController placed in items)
            {
                if (placed == item)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //-------------------------------------------------
    // ランダムに出す用の変数
    //-------------------------------------------------
    private static int[][] st_awakenFieldItemLotIds  = null;
    /// <summary>
    /// Per stand, this is the position of the next draw in st_awakenFieldItemLotIds; once it
    /// reaches the array length, the table is reshuffled.
    /// </summary>
    private static int[] st_awakenFieldItemLotIndices  = null;
    /// <summary>
    /// The public setters let other code replace the tables; ResetAwakenFieldItemLot and
    /// GetAwakenFieldItemLotId replace a table that is too short or that yields id 0.
    /// </summary>
    public static int[][] AwakenFieldItemLotIds { get { return st_awakenFieldItemLotIds; } set { st_awakenFieldItemLotIds = value; } }
    public static int[] AwakenFieldItemLotIndices { get { return st_awakenFieldItemLotIndices; } set { st_awakenFieldItemLotIndices = value; } }
    /// <summary>
    /// Matches the four ids in AwakenFieldItemIds; Stun and SkillPillar are left out of the lottery
    /// and placed by their own paths in SetAwakenFieldItem.
    /// </summary>
    public static int AwakenFieldItemTypeNum { get { return 4; } } // 使用中アウェイクアイテムの種類数

    /// <summary>
    /// Each read builds a new array, so every stand shuffles its own copy and one stand's order
    /// never changes another's.
    /// </summary>
    private static int[] AwakenFieldItemIds {
        // ★使用中のアウェイクアイテムIDの列挙
        get { return new int[] {
                (int)AwkFieldItemId.Atk,
                (int)AwkFieldItemId.Shield,
                (int)AwkFieldItemId.Recovery,
                (int)AwkFieldItemId.SkillTurn,
            };
        }
    }


    // 並び位置の作成
    private static void CreateAwakenFieldItemLot()
    {
        // Works as a shuffle bag: each stand gets its own shuffled copy of the four ids, so every
        // four draws in a row give each type exactly once.
        st_awakenFieldItemLotIds = new int[UnitController.STAND_NUM][];
        st_awakenFieldItemLotIndices = new int[UnitController.STAND_NUM];

        for (int stand = 0; stand < UnitController.STAND_NUM; ++stand)
        {
            st_awakenFieldItemLotIds[stand] = AwakenFieldItemIds;
            ResetAwakenFieldItemLot(stand, false);
        }
    }
    // 並び位置のリセット
    private static void ResetAwakenFieldItemLot(int stand, bool renew = false)
    {
        // With renew false the current table is only reshuffled, unless it has fewer ids than
        // AwakenFieldItemTypeNum, in which case it is replaced with a fresh full list first.
        if (renew || st_awakenFieldItemLotIds[stand].Length < AwakenFieldItemTypeNum)
        {
            st_awakenFieldItemLotIds[stand] = AwakenFieldItemIds;
        }
        UnityUtility.Shuffle(st_awakenFieldItemLotIds[stand]);
        st_awakenFieldItemLotIndices[stand] = 0;
    }
    private static void ResetAwakenFieldItemLotIfNeed(int stand)
    {
        // The first draw builds the tables for all stands; later draws reshuffle only the stand
        // whose bag is used up, for example after four draws with the four-id list.
        if (st_awakenFieldItemLotIds == null)
        {
            CreateAwakenFieldItemLot();
        }
        else if (st_awakenFieldItemLotIndices[stand] >= st_awakenFieldItemLotIds[stand].Length)
        {
            ResetAwakenFieldItemLot(stand);
        }
    }
    // 全力覚醒で配置するステージ効果フィールドアイテムのIDの取得
    private static int GetAwakenFieldItemLotId(int stand)
    {
        ResetAwakenFieldItemLotIfNeed(stand);
        int id = st_awakenFieldItemLotIds[stand][st_awakenFieldItemLotIndices[stand]];
        // A zero id in the table leads to a forced renew and one new draw from the fresh list.
        if (id == 0)
        {
            ResetAwakenFieldItemLot(stand, true);
            id = st_awakenFieldItemLotIds[stand][st_awakenFieldItemLotIndices[stand]];
        }
        // The index moves forward after each draw, so the next call either reads the next id or
        // triggers a reshuffle.
        ++st_awakenFieldItemLotIndices[stand];
        return id;
    }

    /// <summary>
    /// ロットテーブルを破棄する
    /// </summary>
    public static void RemoveAwakenFieldItemLotData()
    {
        st_awakenFieldItemLotIds = null;
        st_awakenFieldItemLotIndices = null;
    }

    /// <summary>
    /// Clears the placement grid and both lot tables together but leaves st_hideAwakenFieldItems
    /// untouched.
    /// </summary>
    private static void ReleaseResources()
    {
        st_awakenFieldItems = null;
        st_awakenFieldItemLotIds = null;
        st_awakenFieldItemLotIndices = null;
    }

    //-------------------------------------------------
    //-------------------------------------------------
    //-------------------------------------------------

    //-------------------------------------------------
    //--ユニットで使用しているAwakeItemGenerate関数
    //-------------------------------------------------
    // ユニットが取得している覚醒フィールドアイテム
    private List<FieldItemUnitController> m_awakenFieldItemUnits;

    //覚醒フィールドアイテムの取得
    public FieldItemUnitController GetAwakenFieldItemUnit(FieldItemAim aim)
    {
        if (m_awakenFieldItemUnits == null)
        {
            return null;
        }
        // Returns the first entry whose aim matches, or null when the list has not been created
        // yet.
        for (int i = 0; i < m_awakenFieldItemUnits.Count; ++i)
        {
            if (m_awakenFieldItemUnits[i].Aim == aim)
            {
                return m_awakenFieldItemUnits[i];
            }
        }
        return null;
    }

    //覚醒フィールドアイテムの追加
    private void AddAwakenFieldItemUnit(FieldItemUnitController item)
    {
        // The list is created on first use, and adding the same controller twice is ignored.
        if (m_awakenFieldItemUnits == null)
        {
            m_awakenFieldItemUnits = new List<FieldItemUnitController>();
        }
        else if (m_awakenFieldItemUnits.Contains(item))
        {
            return;
        }
        m_awakenFieldItemUnits.Add(item);
    }

    //覚醒フィールドアイテムの倍率の取得
    public int GetAwakenFieldItemUnitVal(FieldItemAim aim)
    {
        // Only attack and shield have a stacked rate; every other aim, or a count of zero, gives
        // 0.
        int val = 0;
        FieldItemUnitController item = GetAwakenFieldItemUnit(aim);
        if (item == null)
        {
            return 0;
        }
        if (0 < item.AwakenVal)
        {
            if (aim == FieldItemAim.AwkAtk)
            {
                // Each extra stack adds the per-item rate: with AwakenVal 3, attack is 150 + 50 ×
                // 2 = 250 and shield is 8 + 8 × 2 = 24; at the cap of 9 they reach 550 and 72.
                val = AWK_FIELD_ITEM_ATKUP_RATE_FIRST + AWK_FIELD_ITEM_ATKUP_RATE_ADD * (item.AwakenVal - 1);
            }
            else if (aim == FieldItemAim.AwkShield)
            {
                val = AWK_FIELD_ITEM_SHIELD_RATE_FIRST + AWK_FIELD_ITEM_SHIELD_RATE_ADD * (item.AwakenVal - 1);
            }
        }
        return val;
    }

    // 石化等の変身のために、覚醒フィールドアイテムの生成ユニットの情報を別のユニットにコピーする処理
    public void CopyAwakenFieldItemUnit(UnitController targetUnit)
    {
        if (m_awakenFieldItemUnits == null)
        {
            return;
        }

        // Goes through the target's own ItemGenerate, so the copies are owned by the target and
        // take part in its turn countdown and removal.
        if (targetUnit.AwkCtrl != null)
        {
            var gen = targetUnit.AwkCtrl.ItemGenerate;
            if (gen != null)
            {
                for (int i = 0; i < m_awakenFieldItemUnits.Count; ++i)
                {
                    FieldItemUnitController awakenUnitItem = m_awakenFieldItemUnits[i];
                    FieldItemUnitController copyItem = gen.SetAwakenFieldItemUnit(awakenUnitItem.Id, awakenUnitItem.Aim);
                    if (copyItem != null)
                    {
                        // Turns and stack count are copied after SetAwakenFieldItemUnit, which
                        // replaces any increment it made on an entry the target already had, so
                        // the target ends up with the source's exact values.
                        copyItem.SetTurn(awakenUnitItem.RestTerm);
                        copyItem.AwakenVal = awakenUnitItem.AwakenVal;
                    }
                }
            }
        }
    }


    public override void Init()
    {
    }

    public override void Start()
    {
        //全力覚醒時のフィールドアイテム生成数設定　
        SetAwakenFieldItem(m_cmnInfo.fieldRoot, m_cmnInfo.unitRoot, (int)(m_cmnInfo.unit.Stand), 0, 0, 0, AWK_FIELD_ITEM_CREATE_PER_UNIT_WHEN_AWAKEN, 1, true);
}

    public override void Update()
    {
    }
    public override void UpdateView()
    {
    }
    public override void Load()
    {
    }
    public override void Save()
    {
        // Snapshots the held items into the model; ResumeAwakenFieldItemUnit restores from
        // separate id, rest-term and value arrays on the model.
        m_cmnInfo.unit.Model.AwkFieldItems = (m_awakenFieldItemUnits == null) ? null : m_awakenFieldItemUnits.ToArray();
    }
    public override void StartTurn(CALL_TIMING ct)
    {
    }
    public override void EndTurn(CALL_TIMING ct)
    {
    }

    // 覚醒フィールドアイテムの取得
    public void AttachAwakenFieldItemUnit(int id, FieldItemAim aim)
    {
        //画面にメッセージを出す
        m_cmnInfo.unit.ShowGetFieldItemText(id);

        SetAwakenFieldItemUnit(id, aim);

        // Stun items are handed to the opposing side in AttachStunFieldItemUnit, which plays its
        // own effect, so the pickup effect is skipped for them.
        if (aim != FieldItemAim.AwkStun)
        {
            m_cmnInfo.unit.PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.GetFieldItem), Vector2.zero, 0, UnitController.layer1);
        }
    }
    
    // 覚醒フィールドアイテムを取得する
    public FieldItemUnitController SetAwakenFieldItemUnit(int id, FieldItemAim aim)
    {
        // A new controller is created only when the unit holds nothing of this aim; otherwise the
        // existing one is stacked and its turns are refreshed.
        FieldItemUnitController item = GetAwakenFieldItemUnit(aim);
        if (item == null)
        {
            GameObject itemObj = GameFactory.Instance.CreateFieldItem4Unit(id, false, (aim == FieldItemAim.AwkStun) ? 0 : 1);
            itemObj.transform.parent = m_cmnInfo.unit.fieldItemRoot.transform;
            itemObj.transform.localPosition = Vector3.zero;
            item = itemObj.GetComponent<FieldItemUnitController>();
            // The finish receiver removes the item from this unit when the controller reports that
            // it has ended.
            item.AttachReceiver(AwakenFieldItemUnitFinish);
            AddAwakenFieldItemUnit(item);
        }
        else
        {
            FieldItemMasterModel model = MasterManager.Instance.GetFieldItem(id);
            if (model != null)
            {
                switch (model.aim)
                {
                case FieldItemAim.AwkAtk:
                    // The stack count is capped at AWK_FIELD_ITEM_ATKUP_MAX_COUNT, but SetTurn
                    // still runs, so taking the item again at the cap only renews its duration.
                    if (item.AwakenVal + 1 <= AWK_FIELD_ITEM_ATKUP_MAX_COUNT)
                    {
                        ++item.AwakenVal;
                    }
                    item.SetTurn(model.term);
                    break;
                case FieldItemAim.AwkShield:
                    if (item.AwakenVal + 1 <= AWK_FIELD_ITEM_SHIELD_MAX_COUNT)
                    {
                        ++item.AwakenVal;
                    }
                    item.SetTurn(model.term);
                    break;
                }
            }
        }
        // 表示フラグが立っていればアイテムオブジェクトを表示するために登録する
        m_cmnInfo.unit.RegisterFieldItemUnitShow(item);

        return item;
    }

    public void AwakenFieldItemUnitFinish(FieldItemUnitController item)
    {
        RemoveAwakenFieldItemUnit(item);
    }

    private void RemoveAwakenFieldItemUnit(FieldItemUnitController item)
    {
        if (item != null)
        {
            // 表示のキャンセル
            m_cmnInfo.unit.UnregisterFieldItemUnitShow(item);

            // The object is destroyed before the list entry is removed; the null check allows a
            // call even when the list has not been created.
            GameFactory.Instance.DestroyFieldItem4Unit(item.gameObject);
            if(m_awakenFieldItemUnits != null)
            {
                m_awakenFieldItemUnits.Remove(item);
            }
        }
    }

    public void RemoveAllAwakenFieldItemUnits()
    {
        if (m_awakenFieldItemUnits == null)
        {
            return;
        }
        // Walks backwards because RemoveAwakenFieldItemUnit removes each entry from the list it is
        // iterating.
        for (int i = m_awakenFieldItemUnits.Count - 1; i >= 0; --i)
        {
            RemoveAwakenFieldItemUnit(m_awakenFieldItemUnits[i]);
        }
        m_awakenFieldItemUnits.Clear();
    }
    
    //覚醒フィールドアイテムの復元
    public void ResumeAwakenFieldItemUnit()
    {
        int[] awakenFieldItemIds = m_cmnInfo.unit.Model.resumeAwakenFieldItemId;
        // No saved ids means the unit holds nothing, so the list is reset instead of being kept
        // from before.
        if (awakenFieldItemIds == null || awakenFieldItemIds.Length == 0)
        {
            m_awakenFieldItemUnits = null;
            return;
        }
        int[] awakenFieldItemRestTurns = m_cmnInfo.unit.Model.resumeAwakenFieldItemRestTerm;
        int[] awakenFieldItemVals = m_cmnInfo.unit.Model.resumeAwakenFieldItemVal;
        for (int i = 0; i < awakenFieldItemIds.Length; ++i)
        {
            int id = awakenFieldItemIds[i];
            FieldItemMasterModel model = MasterManager.Instance.GetFieldItem(id);
            // Goes through SetAwakenFieldItemUnit so restored items get the same object setup,
            // display registration and finish receiver as items picked up normally; index i reads
            // the three saved arrays in parallel.
            FieldItemUnitController item = SetAwakenFieldItemUnit(id, model.aim);
            if (item != null)
            {
                item.SetTurn(awakenFieldItemRestTurns[i]);
                item.AwakenVal = awakenFieldItemVals[i];
            }
        }
    }

    /// <summary>
    /// 覚醒フィールドアイテムの残りターン数の更新
    /// </summary>
    public void DecTurnFieldItemUnit()
    {
        if (m_awakenFieldItemUnits != null)
        {
            // Walks from the end so that, if an item ends and is removed during DecTerm, the
            // entries not yet visited do not shift.
            for (int i = m_awakenFieldItemUnits.Count - 1; i >= 0; --i)
            {
                m_awakenFieldItemUnits[i].DecTerm();
            }
        }
    }

    //指定位置に全力覚醒フィールドアイテムがあるか確認して存在するなら取得し、ダメージ演出の倍率を返す
    //存在しないなら0を返す
    public static float GetAwakenFieldItemAt(int col, int row, UnitController unit, bool isItemAbsorb)
    {
        float powerDamageRate = 0f;
        if(unit.AwkCtrl == null)
        {
            return powerDamageRate;
        }
        // Stands are checked in order, and the loop stops at the first grid with an item at the
        // cell, so one call takes at most one item.
        for (int stand = 0; stand < UnitController.STAND_NUM; ++stand)
        {
            FieldItemController[,] items = GetAwakenFieldItems(stand);
            if (items == null)
            {
                continue;
            }
            FieldItemController item = items[col, row];
            if (item == null)
            {
                continue;
            }
            // Only a living unit of the item's own stand gains its effect; the item is removed
            // even when a unit of another stand or a dead unit steps on it, and the rate then
            // stays 0.
            if (((int)unit.Stand == stand) && (unit.Grave == false))
            {
                int id = item.Id;
                powerDamageRate = unit.AwkCtrl.ItemGenerate.GetFieldItem(id);
            }
            item.Hide(true, null);
            items[col, row] = null;

            // Set whenever an item was removed here, whoever took it; with isItemAbsorb true the
            // flag becomes false.
            unit.DoItemAbsorbFlg = !isItemAbsorb;
            break;
        }

        return powerDamageRate;
    }

    public float GetFieldItem(int id)
    {
        float powerDamageRate = 0;
        // An id of 0 gives a rate of 0 without looking the item up.
        if (id == 0)
        {
            return powerDamageRate;
        }
        FieldItemMasterModel model = MasterManager.Instance.GetFieldItem(id);
        List<UnitController> sameSideUnits = null;
        // With the global ability, the whole side of the collecting unit shares the effect;
        // otherwise only the collector gets it.
        if (m_cmnInfo.unit.HasAbility(Ability.GlobalForceAwakenFlg))
        {
            sameSideUnits = UnityUtility.isPlayer(m_cmnInfo.unit.Stand) ? m_cmnInfo.unitRoot.GetPlayerUnits() : m_cmnInfo.unitRoot.GetEnemyUnits();
        }
        else
        {
            sameSideUnits = new List<UnitController>(1);
            sameSideUnits.Add(m_cmnInfo.unit);
        }
        // Any known aim returns 1.0, stun returns 0.8, and an unknown aim returns 0, which
        // GetAwakenFieldItemAt passes back as the rate for the damage effect.
        powerDamageRate = 1.0f;
        switch (model.aim)
        {
        case FieldItemAim.AwkAtk:
        {
            SoundManager.Instance.PlayOneShot(m_cmnInfo.unit.fieldItemGetSE);
            for (int i = 0; i < sameSideUnits.Count; ++i)
            {
                sameSideUnits[i].AwkCtrl.ItemGenerate.AttachAwakenFieldItemUnit(id, model.aim);
            }

        }
        break;
        case FieldItemAim.AwkShield:
        {
            SoundManager.Instance.PlayOneShot(m_cmnInfo.unit.fieldItemGetSE);
            for (int i = 0; i < sameSideUnits.Count; ++i)
            {
                sameSideUnits[i].AwkCtrl.ItemGenerate.AttachAwakenFieldItemUnit(id, model.aim);
            }
        }
        break;
        case FieldItemAim.AwkRecovery:
        {
            DamageType valType = DamageType.Val;
            // An Add item heals a flat amount, and any other type heals a percentage of max HP;
            // CreateAwakenFieldItemModel makes recovery a Mul item with value 20.
            switch (model.type)
            {
            case FieldItemType.Add:      valType = DamageType.Val; break;
            default:                      valType = DamageType.MaxHpPercent; break;
            }
            int recoveryPoint = model.val;
            for (int i = 0; i < sameSideUnits.Count; ++i)
            {
                sameSideUnits[i].ReceiveRecovery(m_cmnInfo.unitRoot.GetHeartRecoveryPoint(recoveryPoint, m_cmnInfo.unit.Stand), valType, true, true, (int)model.aim);
            }
        }
        break;
        case FieldItemAim.AwkSkillTurn:
        {
            SoundManager.Instance.PlayOneShot(m_cmnInfo.unit.fieldItemGetSE);
            int val = model.val;
            for (int i = 0; i < sameSideUnits.Count; ++i)
            {
                UnitController u = sameSideUnits[i];
                // The second argument is true for every unit other than the collector, so the
                // collector and its allies can be handled differently.
                u.GetFieldItem4SkillTurnVal(id, (u.Uid != m_cmnInfo.unit.Uid), val);
            }
        }
        break;
        case FieldItemAim.AwkStun:
        {
            powerDamageRate = 0.8f;
            // The stun is applied through a coroutine on unitRoot, so GetFieldItem returns before
            // the opposing units receive their stun items.
            m_cmnInfo.unitRoot.StartCoroutine(AttachStunFieldItemUnit(model, powerDamageRate));
        }
        break;
        default:
        {
            powerDamageRate = 0f;
        }
        break;
        }
        return powerDamageRate;
    }

    IEnumerator AttachStunFieldItemUnit(FieldItemMasterModel model, float effectTime)
    {

        // The stun targets the side opposite to the collector, and every unit on that side gets
        // the effect and the item.
        List<UnitController> stunUnits = UnityUtility.isPlayer(m_cmnInfo.unit.Stand) ? m_cmnInfo.unitRoot.GetEnemyUnits() : m_cmnInfo.unitRoot.GetPlayerUnits();
        bool needSE = false;
        for (int i = 0; i < stunUnits.Count; ++i)
        {
            GameObject go = GameFactory.Instance.CreateEffect(GameEffect.AwakenStun);
            if (go != null)
            {
                Vector3 localPos = stunUnits[i].GetLocalPosition();
                go.transform.localPosition = new Vector3(localPos.x, localPos.y, UnitController.layer1);
                EffectController ec = go.GetComponent<EffectController>();
                if (ec != null)
                {
                    ec.Play();
                    needSE = true;
                }
            }
        }
        // The sound plays only once, and only if at least one effect actually started.
        if (needSE)
        {
            SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.AwakenForceStun));
        }
        // The 0.8 seconds passed in as effectTime is used as the delay, so the stun items are
        // attached only after the effect has had time to play.
        yield return new WaitForSeconds(effectTime);
        for (int i = 0; i < stunUnits.Count; ++i)
        {
            stunUnits[i].AwkCtrl.ItemGenerate.AttachAwakenFieldItemUnit(model.id, model.aim);
        }
    }

    public static float StartAwakenStun(UnitRootController unitRoot)
    {
        return AwakenStunAction(unitRoot, false);
    }

    public static void RemoveAwakenStun(UnitRootController unitRoot)
    {
        AwakenStunAction(unitRoot, true);
    }

    private static float AwakenStunAction(UnitRootController unitRoot, bool removeOnly)
    {
        float playerRate = AwakenStunActionExec(unitRoot.GetPlayerUnits(), removeOnly);
        float enemyRate = AwakenStunActionExec(unitRoot.GetEnemyUnits(), removeOnly);
        // The rate is the highest found on either side, so a single stunned unit anywhere gives
        // 0.8.
        return Mathf.Max(playerRate, enemyRate);
    }

    private static float AwakenStunActionExec(List<UnitController> units, bool removeOnly)
    {
        float rate = 0;
        for (int i = 0; i < units.Count; ++i)
        {
            UnitController unit = units[i];
            if (unit.AwkCtrl == null) continue;
            // Units without an awaken controller are skipped, and the rate only ever goes up, so
            // the result is 0 or 0.8.
            float t = unit.AwkCtrl.ItemGenerate.AwakenStunActionUnit(removeOnly);
            if (rate < t)
            {
                rate = t;
            }
        }
        return rate;
    }

    public float AwakenStunActionUnit(bool removeOnly)
    {
        FieldItemUnitController unitItem = GetAwakenFieldItemUnit(FieldItemAim.AwkStun);
        if (unitItem == null)
        {
            return 0;
        }

        float rate = 0;
        // With removeOnly true the stun item is simply discarded; otherwise the unit is stunned to
        // its maximum, and its stun turns are set to AWK_FIELD_ITEM_STUN_VAL (2) before the item
        // is removed.
        if (removeOnly == false)
        {
            rate = 0.8f;
            m_cmnInfo.unit.AddStunWithEffect(m_cmnInfo.unit.Model.StunMax, 0, true, true, true, Attr.None);
            m_cmnInfo.unit.Model.StunTurn = AWK_FIELD_ITEM_STUN_VAL;
        }
        RemoveAwakenFieldItemUnit(unitItem);

        return rate;
    }

    //-------------------------------------------------
    //-------------------------------------------------
    //-------------------------------------------------

    /// <summary>
    /// ターン開始時の全力覚醒用フィールドアイテムの配置
    /// </summary>
    public static void SetAwakenFieldItemForTurnStart(FieldRootController fieldRoot, UnitRootController unitRoot, int stand, bool onShow)
    {
        //------ ステージ効果強化フィールドアイテムの生成 ------
        // このターンで作成するステージ効果の位置の作成
        int totalCultivateLv = unitRoot.AwakenUnitCount(stand, AwakenPowerType.SkillPillar);
        // The number of new pillars is the number of SkillPillar awaken units minus the pillars
        // already on the field: with 3 units and 1 placed it would be 2, which the clamp below
        // cuts to 1, and zero or less means no pillar is placed this turn.
        int seLyingNow = AwakenItemGenerate.AwakenFieldItemCount(FieldItemAim.AwkSkillPillar, stand); // 配置されているステージ効果アイテムの数
        int createSkillPillarNum = totalCultivateLv - seLyingNow;
        //ステージ効果強化アイテムは一個しか置けないようにする
        if (createSkillPillarNum > 1)
        {
            createSkillPillarNum = 1;
        }

        // このターンで配置するステージ効果アイテムのUIDとLvの取得
        int createSkillPillarUnitUid = 0;
        int createSkillPillarLv = 0;
        if (createSkillPillarNum > 0)
        {
            // Stand 0 reads the player units and any other stand reads the enemy units.
            List<UnitController> unitList = (stand == 0) ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
            int cultivateUid  = 0;
            int cultivateCol = GamePlayManager.F_COL;
            int cultivateRow = GamePlayManager.F_ROW;
            for (int i = 0; i < unitList.Count; ++i)
            {
                UnitController unit = unitList[i];
                // 優先順位 : Lv > col > row
                if (    unit.IsAwakenType(AwakenPowerType.SkillPillar) == false
                    ||  (createSkillPillarLv > unit.Model.AwkSkillPillarLv)
                    ||  (   (createSkillPillarLv == unit.Model.AwkSkillPillarLv)
                        &&  (   (cultivateCol < unit.Col)
                            ||  (    (cultivateCol == unit.Col)
                                &&  (cultivateRow < unit.Row)))))
                {
                    continue;
                }

                // すでに配置されているユニットなら無視
                bool found = false;
                // A unit whose pillar is still on the field is passed over, so the new pillar goes
                // to a unit that does not have one yet.
                FieldItemController[,] awakenFieldItems = GetAwakenFieldItems(stand);
                if (awakenFieldItems != null)
                {
                    for (int col = 0; col < awakenFieldItems.GetLength(0); ++col)
                    {
                        for (int row = 0; row < awakenFieldItems.GetLength(1); ++row)
                        {
                            FieldItemController fieldItem = awakenFieldItems[col, row];
                            if (fieldItem != null)
                            {
                                if (fieldItem.Aim == FieldItemAim.AwkSkillPillar)
                                {
                                    if (fieldItem.UnitUid == unit.Uid)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (found) break;
                    }
                }

                if (found == false)
                {
                    cultivateCol = unit.Col;
                    cultivateRow = unit.Row;
                    createSkillPillarLv = unit.Model.AwkSkillPillarLv;
                    cultivateUid = unit.Uid;
                }
            }

            int offSetLv = AwakenSkillPillar.GetOffsetLv(unitRoot, stand);
            int maxLv = AwakenSkillPillar.GetMaxLv(offSetLv);
            // The offset is added to the level, with a cap one below the maximum: for level 2,
            // offset 1 and maxLv 3, min(3, 2) gives 2.
            createSkillPillarLv = Mathf.Min(createSkillPillarLv + offSetLv, maxLv - 1);

            createSkillPillarUnitUid = cultivateUid;
        }

        // The count is used both as the number of lottery items and as the number of lucky-stun
        // draws, so for example two ItemGenerate units mean two items and two draws.
        int createItemNum = unitRoot.AwakenUnitCount(stand, AwakenPowerType.ItemGenerate) * AWK_FIELD_ITEM_CREATE_PER_UNIT_WHEN_TURN_START;
        SetAwakenFieldItem(fieldRoot, unitRoot, stand, createSkillPillarNum, createSkillPillarUnitUid, createSkillPillarLv, createItemNum, createItemNum, onShow);
    }


    /// <summary>
    /// 全力覚醒用フィールドアイテムの配置
    /// </summary>
    public static void SetAwakenFieldItem(FieldRootController fieldRoot, UnitRootController unitRoot, int stand, int createSkillPillarNum, int createSkillPillarUnitUid, int createSkillPillarLv, int createItemNum, int luckyItemLotCount, bool onShow, bool animated = false)
    {
        // Returns early only when all three counts are zero or less, so a call with only lucky
        // draws still goes ahead.
        if (createSkillPillarNum <= 0 && createItemNum <= 0 && luckyItemLotCount <= 0)
        {
            return;
        }

        // The free cells are worked out once; each placement removes its cell from the list, so no
        // two items in one call share a cell.
        List<Number2> validPos = GetAwakenFieldItemPos(fieldRoot, unitRoot, stand);
        if (validPos == null || validPos.Count < 1)
        {
            return;
        }

        int index = 0;
        bool first_flag = false;

        //ステージ効果強化コマの生成
        int seCreatedNum = 0;
        while (validPos.Count > 0 && seCreatedNum < createSkillPillarNum)
        {
            index = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, validPos.Count);
            Number2 pos = validPos[index];

            // ステージ効果強化を生成
            if (CreateFieldAwakenItem(fieldRoot, (int)AwkFieldItemId.SkillPillar, pos.col, pos.row, stand, createSkillPillarUnitUid, createSkillPillarLv, onShow, animated) == false)
            {
                // A failed creation ends this phase but not the later ones, which still use the
                // cells that remain.
                break;
            }

            // 他種他軍のフィールドアイテムは削除する
            if (RemoveFieldItemForAwakenItem(fieldRoot, pos.col, pos.row, stand))
            {
                first_flag = true;
            }


            ++seCreatedNum;
            validPos.RemoveAt(index);
        }

        //------ フィールドアイテムの生成 ------
        int cmnNum = 0;
        while (validPos.Count > 0 && cmnNum < createItemNum)
        {
            index = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, validPos.Count);
            Number2 pos = validPos[index];

            // Lottery items come from the stand's shuffle bag, and an id of 0 stops placement of
            // further items.
            int id = GetAwakenFieldItemLotId(stand);
            if (id == 0)
            {
                break;
            }
            if (CreateFieldAwakenItem(fieldRoot, id, pos.col, pos.row, stand, 0, 0, onShow) == false)
            {
                break;
            }

            // 他種他軍のフィールドアイテムは削除する

            if (RemoveFieldItemForAwakenItem(fieldRoot, pos.col, pos.row, stand))
            {
                first_flag = true;
            }

            ++cmnNum;
            validPos.RemoveAt(index);
        }

        // ラッキーアイテムの配置 ※同じアイテムが配置されていなければ、抽選回数分だけ1000分率で抽選する
        if (validPos.Count > 0 && luckyItemLotCount > 0 && 0 == AwakenFieldItemCount(FieldItemAim.AwkStun, stand))
        {
            for (int i = 0; i < luckyItemLotCount; ++i)
            {
                index = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, 1000);
				float itemProb = AWK_FIELD_ITEM_STUN_CREATE_PROB;
				if(DebugManager.Instance.IsDecisionActive(DebugManager.GamePart.AwkStunProb, GamePlayManager.Instance.CurrentTurn) == true){
					// A debug override can replace the probability, scaled by 10 onto the same
					// 0–999 scale: a value of 5 becomes 50, which lets draws 0 through 49 pass.
					itemProb = 10 * DebugManager.Instance.GetGamePartValue(DebugManager.GamePart.AwkStunProb, GamePlayManager.Instance.CurrentTurn);
				}
				if (index < itemProb)
                {
                    index = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, validPos.Count);
                    Number2 pos = validPos[index];

                    if (CreateFieldAwakenItem(fieldRoot, (int)AwkFieldItemId.Stun, pos.col, pos.row, stand, 0, 0, onShow))
                    {
                        // 他種他軍のフィールドアイテムは削除する
                        if (RemoveFieldItemForAwakenItem(fieldRoot, pos.col, pos.row, stand))
                        {
                            first_flag = true;
                        }

                        validPos.RemoveAt(index);
                        // At most one stun item is placed per call, so the remaining draws are
                        // skipped once one succeeds.
                        break;
                    }
                }
            }
        }

        if (first_flag)
        {
            // Runs once after all placements if any of them took an invisible field item through
            // RemoveFieldItemForAwakenItem.
            fieldRoot.SetInVisibleFItem(GamePlayManager.IsBattle, true);
        }
    }

	// 指定IDの全力覚醒用フィールドアイテムを配置する
	public static void SetAwakenFieldItemById(FieldRootController fieldRoot, UnitRootController unitRoot, int stand, AwakenItemGenerate.AwkFieldItemId itemId, int createItemNum, bool onShow, bool animated = false)
	{
		if ( createItemNum <= 0)
		{
			return;
		}
		
		List<Number2> validPos = GetAwakenFieldItemPos(fieldRoot, unitRoot, stand);
		if (validPos == null || validPos.Count < 1)
		{
			return;
		}
		
		int index = 0;
		bool first_flag = false;
		
		//------ フィールドアイテムの生成 ------
		int createdNum = 0;
		// Works like the item phase of SetAwakenFieldItem, but with a fixed id and no lottery,
		// skill pillar or lucky draw.
		while (validPos.Count > 0 && createdNum < createItemNum)
		{
			index = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, validPos.Count);
			Number2 pos = validPos[index];


			if (CreateFieldAwakenItem(fieldRoot, (int)itemId, pos.col, pos.row, stand, 0, 0, onShow, animated) == false)
			{
				break;
			}
			
			// 他種他軍のフィールドアイテムは削除する
			
			if (RemoveFieldItemForAwakenItem(fieldRoot, pos.col, pos.row, stand))
			{
				first_flag = true;
			}
			
			++createdNum;
			validPos.RemoveAt(index);
		}
		
		if (first_flag)
		{
			fieldRoot.SetInVisibleFItem(GamePlayManager.IsBattle, true);
		}
	}
	
    // 全力覚醒用フィールドアイテムの設置可能箇所の座標(list)を返す
    public static List<Number2> GetAwakenFieldItemPos(FieldRootController fieldRoot, UnitRootController unitRoot, int stand)
    {
        FieldItemController[,] awakenFieldItems = GetAwakenFieldItems(stand);
        List<Number2> validPos = new List<Number2>(1);
        for (int col = 0; col < GamePlayManager.F_COL; ++col)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; ++row)
            {
                // Only this stand's own awaken items block a cell; items of other stands may be
                // covered, and RemoveFieldItemForAwakenItem then removes them.
                if (awakenFieldItems != null && awakenFieldItems[col, row] != null)
                {
                    continue;
                }
                if (fieldRoot.VisibleFieldItems != null && fieldRoot.VisibleFieldItems[col, row] != null)
                {
                    continue;
                }
                if (unitRoot.GetUnit(col, row) != null)
                {
                    continue;
                }
                if (fieldRoot.ExistSlate(col, row))
                {
                    continue;
                }
                FieldController fc = fieldRoot.GetFieldController(col, row);
                // A cell is allowed when it has no field controller, when it has no object, or
                // when its object's id is force-placeable.
                if (fc == null || fc.FieldObj == null || (fc.FieldObj != null && fieldRoot.ForcePlaceable(fc.FieldObj.Id)))
                {
                    validPos.Add(new Number2(col, row));
                }
            }
        }

        return validPos;
    }

    // 全力覚醒用フィールドアイテムを作成して設置する
    public static bool CreateFieldAwakenItem(FieldRootController fieldRoot, int id, int col, int row, int stand, int unitUid = 0, int val = 0, bool onShow = false, bool animated = false)
    {
        GameObject fieldObj = fieldRoot.GetField(col, row);
        if (fieldObj == null)
        {
            return false;
        }

        GameObject itemObj = GameFactory.Instance.CreateFieldItem(id, true, unitUid, val);
        if (itemObj != null)
        {
            // Makes sure the grids exist before the store, since ClearAwakenFieldItems may have
            // dropped them.
            InitAwakenFieldItems();
            FieldItemController[,] awakenFieldItems = GetAwakenFieldItems(stand);
            AwakenFieldItemController ctrl = itemObj.GetComponent<AwakenFieldItemController>();
            ctrl.Stand = stand;

            float zOrder = -12f;
            if (ctrl.Aim == FieldItemAim.AwkSkillPillar)
            {
                // Pillars sit further back in z by column: at column 3 the z value is −12 − 0.3 =
                // −12.3, so pillars in different columns do not share a depth.
                zOrder -= col * 0.1f;
            }
            itemObj.transform.SetParent(fieldObj.transform);
            itemObj.transform.localPosition = new Vector3(0, 0, zOrder);
            FieldItemController item = ctrl;
            // The cell is recorded before the item is shown or queued, so a queued item counts as
            // placed when ShowAwakenFieldItems checks it.
            awakenFieldItems[col, row] = item;
            if (onShow)
            {
                item.Show(animated);
            }
            else
            {
                if (!st_hideAwakenFieldItems.Contains(item))
                {
                    st_hideAwakenFieldItems.Add(item);
                }
            }
            return true;
        }
        return false;
    }

    // 他種他軍のフィールドアイテムは削除するか
    private static bool RemoveFieldItemForAwakenItem(FieldRootController fieldRoot, int col, int row, int stand)
    {
        for (int i = 0; i < UnitController.STAND_NUM; ++i)
        {
            // Items of the placing stand are left alone; only other stands' awaken items at the
            // cell are hidden and cleared.
            if (i == stand)
            {
                continue;
            }
            FieldItemController[,] items = GetAwakenFieldItems(i);
            if (items == null)
            {
                continue;
            }
            FieldItemController item = items[col, row];
            if (item != null)
            {
                item.Hide(true, null);
                items[col, row] = null;
            }
        }

        bool first_flag = false;
        // The return value reports only whether an invisible regular field item was at the cell
        // and taken through GetInvisibleFieldItem, not whether other stands' items were removed.
        if (fieldRoot.InvisibleFieldItems != null && fieldRoot.InvisibleFieldItems[col, row] != null)
        {
            fieldRoot.GetInvisibleFieldItem(col, row);
            first_flag = true;
        }
        return first_flag;
    }


    // IDの列挙
    //  ※ 絶対に変更しないでください。
    public enum AwkFieldItemId
    {
        /// <summary>
        /// IsAwakenFieldItemId uses None as its exclusive lower bound, so values at or below it are
        /// rejected.
        /// </summary>
        None = 4000000, // マイナス値の精査にも使用するためにNoneを設定
        Atk = 4000001,
        Shield = 4000002,
        Recovery = 4000003,
        SkillTurn = 4000004,
        Stun = 4000005,
        SkillPillar = 4000006,
        /// <summary>
        /// Num is the exclusive upper bound for IsAwakenFieldItemId, so any id added just before it
        /// is accepted as an awaken id with no other change.
        /// </summary>
        Num = 4000007, // addは末端に足してください
    }
}
