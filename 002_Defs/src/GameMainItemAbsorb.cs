/*
 * Pulls field items toward units that have an item-absorb ability and applies them. DoItemAbsorb
 * records the eligible units per entry of AbiFilterItemAbsorb, then walks the entries from last to
 * first and, for each unit, claims the awaken items, visible items and slates in its ability area.
 * Each claimed cell is marked in checkFlags so no two units take the same cell. A unit with claims
 * gets its own DoUnitItemAbsorb coroutine that animates and applies its items. The shared
 * semaphore counts running coroutines, and the main coroutine waits for it to reach zero, or for a
 * timeout, before invoking its callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ext;

public class GameMainItemAbsorb : GameMainModule
{
    /// <summary>
    /// Each item's travel time is drawn between these two bounds; moveEndTimeMax also caps the
    /// whole pull animation in DoUnitItemAbsorb.
    /// </summary>
    private const float moveEndTimeMin = 0.5f;
    private const float moveEndTimeMax = 1.0f;
    private const float moveDegree = 150.0f;
    /// <summary>
    /// The eased ratio is the linear ratio cubed, so items start slowly and speed up near the unit;
    /// for example, 0.5 becomes 0.125.
    /// </summary>
    private const float moveRatioPow = 3.0f;
    /// <summary>
    /// Pause after applying each pulled item, subtracted from the final wait, so a recovery item
    /// takes 1 second in total, the same as a visible-item pickup in GameMainGetFieldItem.
    /// </summary>
    private const float effectInterval = 0.15f;

    /// <summary>
    /// Enum order is also the order SortItemAbsorb applies items in: lower values are applied
    /// first.
    /// </summary>
    private enum ItemAbsorbType
    {
        None,
        Recovery,
        AwkRecovery,
        Slate,
        AwkAtk,
        AwkShield,
        AwkSkillTurn,
        AwkStun,
    }
    /// <summary>
    /// One item's pull animation: its board cell, object, start and end positions in the item
    /// parent's local space, and the precomputed polar form of the path.
    /// </summary>
    private struct ItemAbsorbInfo
    {
        public ItemAbsorbType type;
        public GameUtility.Number2 pos;
        public GameObject obj;
        public Vector3 posStart;
        public Vector3 posEnd;
        public Vector3 originalScale;
        public float moveAngleBefore;
        public float moveAngleAfter;
        public float moveDist;
        public float moveEndTime;

        public ItemAbsorbInfo(ItemAbsorbType _type, GameUtility.Number2 _pos, GameObject _obj, Vector3 _posStart, Vector3 _posEnd, Vector3 _originalScale)
        {
            type = _type;
            pos = _pos;
            obj = _obj;
            posStart = _posStart;
            posEnd = _posEnd;
            originalScale = _originalScale;

            float dx = posStart.x - posEnd.x;
            float dy = posStart.y - posEnd.y;
            // Atan2 takes dx first, so the angle is measured from the +y axis; DoUnitItemAbsorb
            // uses Sin for x and Cos for y to match, so at ratio 0 the offset is exactly (dx, dy)
            // and the item sits at posStart. Example: start (0, 10) and end (0, 0) give angle 0
            // and distance 10.
            moveAngleBefore = Mathf.Atan2(dx, dy);
            // The angle sweeps a further 150 degrees while the radius shrinks to zero, so the item
            // spirals into the unit instead of moving in a straight line.
            moveAngleAfter = moveAngleBefore + 150.0f * Mathf.Deg2Rad;
            moveDist = Mathf.Sqrt((dx * dx) + (dy * dy));
            // Random per item, so items pulled together arrive at slightly different times.
            moveEndTime = Random.Range(moveEndTimeMin, moveEndTimeMax);
        }
    }

    /// <summary>
    /// Count of running DoUnitItemAbsorb coroutines; it is incremented before each one starts and
    /// decremented at its end.
    /// </summary>
    private int semaphore;
    /// <summary>
    /// Cells already claimed in the current run, indexed [col, row]; the array is allocated on the
    /// first claim.
    /// </summary>
    private bool[,] checkFlags;

    public GameMainItemAbsorb()
    {
    }

    /// <summary>
    /// Resets claims from an earlier run on this instance; does nothing before the array exists.
    /// </summary>
    private void ClearCheckFlags()
    {
        if (checkFlags != null)
        {
            for (int i = 0; i < GamePlayManager.F_COL; ++i)
            {
                for (int j = 0; j < GamePlayManager.F_ROW; ++j)
                {
                    checkFlags[i, j] = false;
                }
            }
        }
    }

    protected override void DoAction()
    {
        handler.RunCoroutine(DoItemAbsorb(() =>
        {
            Finish();
        }));
    }
    /// <summary>
    /// Comparison delegate passed to List.Sort in DoUnitItemAbsorb.
    /// </summary>
    private System.Comparison<ItemAbsorbInfo> cds = SortItemAbsorb;
    private IEnumerator DoItemAbsorb(System.Action whenEnd)
    {
        // 吸収能力リスト
        int[] itemAbsorbFilter = handler.AbilityRange.AbiFilterItemAbsorb;

        // とりあえず能力持ちを検索する
        Dictionary<int, GameUtility.Number2[]> listOffsetsNormal = handler.FieldRoot.AbilityAreaOffset;
        Dictionary<int, GameUtility.Number2[]> listOffsetsLarge = handler.FieldRoot.AbilityAreaOffsetLarge;
        List<UnitController>[] filterUnits = null;
        for (int i = 0; i < GamePlayManager.F_COL; ++i)
        {
            for (int j = 0; j < GamePlayManager.F_ROW; ++j)
            {
                UnitController unit = handler.UnitRoot.GetUnitController(i, j);
                if (unit == null)
                {
                    continue;
                }

                // DoItemAbsorbFlg is consumed here for every unit on the board, even units that
                // are then skipped, so a mark set by an earlier module counts for this one run
                // only.
                bool backupFlg = unit.DoItemAbsorbFlg;
                unit.DoItemAbsorbFlg = false;

                // Units that already ran a move skill are skipped unless they were marked, e.g. by
                // picking up an item in GameMainGetFieldItem; dead units and graves never absorb.
                if ((unit.SkipCheckStompFieldSkill && !backupFlg) || unit.Dead || unit.Grave)
                {
                    continue;
                }

                for (int absIdx = 0; absIdx < itemAbsorbFilter.Length; ++absIdx)
                {
                    int abilityValue = itemAbsorbFilter[absIdx];
                    if (!unit.HasAbility(abilityValue))
                    {
                        continue;
                    }

                    // Large units use their own offset table; an ability with no entry for the
                    // unit's size is passed over, and the next filter entry is tried.
                    Dictionary<int, GameUtility.Number2[]> useDic = UnityUtility.isLarge(unit.Size) ? listOffsetsLarge : listOffsetsNormal;
                    if (!useDic.ContainsKey(abilityValue))
                    {
                        continue;
                    }

                    // リストが無ければ作っておく
                    if (filterUnits == null)
                    {
                        // One list slot per filter entry, so a unit is stored under the index of
                        // the ability it matched.
                        filterUnits = new List<UnitController>[itemAbsorbFilter.Length];
                    }
                    if (filterUnits != null)
                    {
                        if (filterUnits[absIdx] == null)
                        {
                            filterUnits[absIdx] = new List<UnitController>();
                        }

                        if (filterUnits[absIdx] != null)
                        {
                            filterUnits[absIdx].Add(unit);
                        }
                    }

                    // 多重配置防止に1ユニット1つのみ (優先度が一番高そうなのでfor文で最初に見つかったものにする)
                    break;
                }
            }
        }

        if (filterUnits != null)
        {
            // メイン処理
            // ItemAbsorbType降順 → Unit.Col, Unit.Rowの昇順で 先に取得した方を優先する
            semaphore = 0;
            // Claims are reset before the first unit; from here on, each cell can be taken by only
            // one unit in this run.
            ClearCheckFlags();
            GameUtility.Number2 newPos = new GameUtility.Number2();
            // Iterates from the last filter entry to the first, so units matched by later entries
            // claim contested cells first; within one entry, units go in the column-then-row order
            // of the scan above.
            for (int absIdx = itemAbsorbFilter.Length - 1; absIdx >= 0; --absIdx)
            {
                List<UnitController> actUnits = filterUnits[absIdx];
                if (actUnits == null)
                {
                    continue;
                }

                int abilityValue = itemAbsorbFilter[absIdx];
                for (int unitIdx = 0; unitIdx < actUnits.Count; unitIdx++)
                {
                    UnitController unit = actUnits[unitIdx];
                    List<ItemAbsorbInfo> absorbInfoList = null;
                    Dictionary<int, GameUtility.Number2[]> useDic = UnityUtility.isLarge(unit.Size) ? listOffsetsLarge : listOffsetsNormal;
                    foreach (GameUtility.Number2 offset in useDic[abilityValue])
                    {
                        // Cell = the unit's current index plus the offset; e.g. a unit at (2, 3)
                        // with offset (-1, 1) checks (1, 4). Cells off the board are skipped.
                        GameUtility.Number2 unitPos = handler.UnitRoot.GetIndexFromUid(unit.Uid);
                        newPos.col = unitPos.col + offset.col;
                        newPos.row = unitPos.row + offset.row;
                        if (newPos.col < 0 || newPos.col >= GamePlayManager.F_COL)
                        {
                            continue;
                        }

                        if (newPos.row < 0 || newPos.row >= GamePlayManager.F_ROW)
                        {
                            continue;
                        }

                        // A cell claimed by an earlier unit, or earlier in this unit's list, is
                        // skipped.
                        if (checkFlags != null && checkFlags[newPos.col, newPos.row])
                        {
                            continue;
                        }

                        // An awaken item for the unit's side takes precedence. When one exists,
                        // visible items and slates on that cell are not considered, and an awaken
                        // item whose Aim is none of the five handled kinds is left where it is.
                        FieldItemController awakenItem = AwakenItemGenerate.GetAwakenFieldItem(newPos.col, newPos.row, (int)unit.Stand);
                        if (awakenItem != null)
                        {
                            ItemAbsorbType itemAbsorbType = ItemAbsorbType.None;
                            switch (awakenItem.Aim)
                            {
                                case FieldItemAim.AwkAtk:           itemAbsorbType = ItemAbsorbType.AwkAtk; break;
                                case FieldItemAim.AwkShield:        itemAbsorbType = ItemAbsorbType.AwkShield; break;
                                case FieldItemAim.AwkRecovery:      itemAbsorbType = ItemAbsorbType.AwkRecovery; break;
                                case FieldItemAim.AwkSkillTurn:     itemAbsorbType = ItemAbsorbType.AwkSkillTurn; break;
                                case FieldItemAim.AwkStun:          itemAbsorbType = ItemAbsorbType.AwkStun; break;
                            }

                            if (itemAbsorbType != ItemAbsorbType.None)
                            {
                                if (checkFlags == null)
                                {
                                    checkFlags = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                                }

                                if (checkFlags != null)
                                {
                                    checkFlags[newPos.col, newPos.row] = true;

                                    GameObject itemObj = awakenItem.gameObject;
                                    Transform target = itemObj.transform.parent;
                                    Vector3 itemPos = itemObj.transform.localPosition;
                                    // The end point is the unit's local position minus the item
                                    // parent's local position, so both ends are in the item's own
                                    // parent space.
                                    Vector3 pos = unit.GetLocalPosition() - target.localPosition;
                                    ItemAbsorbInfo itemInfo = new ItemAbsorbInfo(itemAbsorbType, newPos, itemObj, itemPos, pos, itemObj.transform.localScale);
                                    if (absorbInfoList == null)
                                    {
                                        absorbInfoList = new List<ItemAbsorbInfo>();
                                    }

                                    if (absorbInfoList != null)
                                    {
                                        absorbInfoList.Add(itemInfo);
                                        checkFlags[newPos.col, newPos.row] = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no awaken item on the cell, a visible item is absorbed as
                            // Recovery, and the continue skips the slate check for that cell.
                            FieldItemController[,] visibleItemArray = handler.FieldRoot.VisibleFieldItems;
                            if (visibleItemArray != null)
                            {
                                FieldItemController visibleItem = visibleItemArray[newPos.col, newPos.row];
                                if (visibleItem != null)
                                {
                                    if (checkFlags == null)
                                    {
                                        checkFlags = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                                    }

                                    if (checkFlags != null)
                                    {
                                        checkFlags[newPos.col, newPos.row] = true;

                                        GameObject itemObj = visibleItem.gameObject;
                                        Transform target = itemObj.transform.parent;
                                        Vector3 itemPos = itemObj.transform.localPosition;
                                        Vector3 pos = unit.GetLocalPosition() - target.localPosition;
                                        ItemAbsorbInfo itemInfo = new ItemAbsorbInfo(ItemAbsorbType.Recovery, newPos, itemObj, itemPos, pos, itemObj.transform.localScale);
                                        if (absorbInfoList == null)
                                        {
                                            absorbInfoList = new List<ItemAbsorbInfo>();
                                        }

                                        if (absorbInfoList != null)
                                        {
                                            absorbInfoList.Add(itemInfo);
                                            checkFlags[newPos.col, newPos.row] = true;
                                        }
                                    }

                                    continue;
                                }
                            }

                            if (handler.FieldRoot.ExistSlate(newPos.col, newPos.row))
                            {
                                FieldController bf = handler.FieldRoot.GetFieldController(newPos.col, newPos.row);
                                if (bf != null && bf.Slate != null)
                                {
                                    if (checkFlags == null)
                                    {
                                        checkFlags = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                                    }

                                    if (checkFlags != null)
                                    {
                                        checkFlags[newPos.col, newPos.row] = true;

                                        GameObject itemObj = bf.Slate.gameObject;
                                        Transform itemTrans = itemObj.transform;
                                        Transform fieldTrans = itemObj.transform.parent;
                                        Transform offsetTrans = fieldTrans.parent;
                                        Vector3 itemPos = itemTrans.localPosition;
                                        // The slate's parent is a field transform whose own parent
                                        // is an offset transform, so both local positions are
                                        // subtracted from the unit position.
                                        Vector3 pos = unit.GetLocalPosition() - (offsetTrans.localPosition + fieldTrans.localPosition);
                                        ItemAbsorbInfo itemInfo = new ItemAbsorbInfo(ItemAbsorbType.Slate, newPos, itemObj, itemPos, pos, itemObj.transform.localScale);
                                        if (absorbInfoList == null)
                                        {
                                            absorbInfoList = new List<ItemAbsorbInfo>();
                                        }

                                        if (absorbInfoList != null)
                                        {
                                            absorbInfoList.Add(itemInfo);
                                            checkFlags[newPos.col, newPos.row] = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (absorbInfoList != null && absorbInfoList.Count > 0)
                    {
                        // Counted before the coroutine starts, so the wait loop below already
                        // includes it.
                        semaphore++;
                        handler.RunCoroutine(DoUnitItemAbsorb(unit, absorbInfoList));
                    }
                }
            }

            if (semaphore > 0)
            {
                // 吸収中の待機はタイムアウト付きにする
                float maxWaitTime = GamePlayManager.F_COL * GamePlayManager.F_ROW;
                float elapsedTime = 0.0f;
                // Waits at most one second per board cell (F_COL times F_ROW); after that, the
                // callback fires even if absorb coroutines are still running.
                while (semaphore > 0 && elapsedTime < maxWaitTime)
                {
                    yield return null;

                    elapsedTime += Time.deltaTime;
                }
            }
        }

        // callback
        ActionUtility.SafeInvoke(whenEnd);
    }
    /// <summary>
    /// Animates one unit's claimed items inward, then applies them in sorted order and waits out
    /// the last effect before releasing the semaphore.
    /// </summary>
    private IEnumerator DoUnitItemAbsorb(UnitController unit, List<ItemAbsorbInfo> infoList)
    {
        // オブジェクトを引き寄せる演出

        // ソート
        infoList.Sort(cds);

        Vector3 unitPos = unit.GetLocalPosition();

        float maxWaitTime = moveEndTimeMax;
        float elapsedTime = 0.0f;
        bool isAllMoveDone = false;
        float finalWaitTime = 0.0f;
        // Stops when every item's ratio has passed 1 or after moveEndTimeMax seconds, whichever
        // comes first.
        while (elapsedTime < maxWaitTime && !isAllMoveDone)
        {
            elapsedTime += Time.deltaTime;

            isAllMoveDone = true;
            for (int i = 0; i < infoList.Count; ++i)
            {
                ItemAbsorbInfo info = infoList[i];
                // Example: with moveEndTime 0.8 and 0.4 seconds elapsed, the ratio is 0.5 and
                // eases to 0.125, so the angle has turned 18.75 of its 150 degrees and the radius
                // is 87.5% of the start distance.
                float ratio = elapsedTime / info.moveEndTime;
                if (ratio > 1.0f)
                {
                    ratio = 1.0f;
                    if (info.type == ItemAbsorbType.Slate && info.obj.activeSelf)
                    {
                        // 宝箱は表示してたらメタル化のSEとエフェクトがバグる時があるので待たずに消す
                        info.obj.SetActive(false);
                    }
                }
                else
                {
                    isAllMoveDone = false;
                }

                ratio = Mathf.Pow(ratio, moveRatioPow);
                float currAngle = Mathf.Lerp(info.moveAngleBefore, info.moveAngleAfter, ratio);
                float currRadius = info.moveDist * (1 - ratio);
                float ofsX = currRadius * Mathf.Sin(currAngle);
                float ofsY = currRadius * Mathf.Cos(currAngle);

                // Position is posEnd plus the polar offset; z stays at the start value, and scale
                // shrinks to zero with the eased ratio.
                info.obj.transform.localPosition = new Vector3(info.posEnd.x + ofsX, info.posEnd.y + ofsY, info.posStart.z);
                info.obj.transform.localScale = Vector3.Lerp(info.originalScale, Vector3.zero, ratio);
            }

            yield return null;
        }

        // 移動が終わったら消してエフェクトを出したい
        for (int i = 0; i < infoList.Count; ++i)
        {
            ItemAbsorbInfo info = infoList[i];
            // finalWaitTime is overwritten by each item that sets it, so the wait after this loop
            // follows the last such item in sort order.
            switch (info.type)
            {
                case ItemAbsorbType.AwkRecovery:
                case ItemAbsorbType.AwkAtk:
                case ItemAbsorbType.AwkShield:
                case ItemAbsorbType.AwkSkillTurn:
                case ItemAbsorbType.AwkStun:
                    // Applies the awaken item with its effect; the returned delay, less the
                    // 0.15-second pause, becomes the final wait.
                    finalWaitTime = AwakenItemGenerate.GetAwakenFieldItemAt(info.pos.col, info.pos.row, unit, true);
                    if (finalWaitTime > 0.0f)
                    {
                        yield return new WaitForSeconds(effectInterval);
                        finalWaitTime -= effectInterval;
                    }
                    
                    break;
                case ItemAbsorbType.Recovery:
                    // The item is applied only if the cell still holds one when the animation
                    // ends.
                    int itemId = handler.FieldRoot.GetVisibleFieldItem(info.pos.col, info.pos.row);
                    if (itemId > 0)
                    {
                        unit.GetFieldItem(itemId);

                        yield return new WaitForSeconds(effectInterval);

                        finalWaitTime = 1.0f - effectInterval; // 回復は100ポイント以下だと1秒以下で終わるのでそれより下にならないように最終待機時間調整
                    }

                    break;

                case ItemAbsorbType.Slate:
                    // The slate was hidden at the end of its move; its scale is restored and it is
                    // shown again before GetSlate credits the unit's side. The final wait totals 2
                    // seconds for players and 1 second otherwise, as in GameMainGetFieldItem.
                    info.obj.transform.localScale = info.originalScale;
                    info.obj.SetActive(true);
                    handler.FieldRoot.GetSlate(unit.Stand);

                    yield return new WaitForSeconds(effectInterval);

                    finalWaitTime = (UnityUtility.isPlayer(unit.Stand) ? 2.0f : 1.0f) - effectInterval;

                    break;
            }
        }

        if (finalWaitTime > 0.0f)
        {
            yield return new WaitForSeconds(finalWaitTime);
        }

        // Releases this unit's hold on DoItemAbsorb's wait loop.
        semaphore--;
    }

    /// <summary>
    /// Orders by ItemAbsorbType ascending, then column, then row. For example, a Recovery (1) at
    /// (3, 0) comes before a Slate (3) at (0, 0), and of two Recovery items at (1, 2) and (1, 0),
    /// the one in row 0 goes first.
    /// </summary>
    private static int SortItemAbsorb(ItemAbsorbInfo a, ItemAbsorbInfo b)
    {
        int hikaku = (int)a.type - (int)b.type;
        if (hikaku != 0)
        {
            return hikaku;
        }

        hikaku = a.pos.col - b.pos.col;
        if (hikaku != 0)
        {
            return hikaku;
        }

        return a.pos.row - b.pos.row;
    }
}
