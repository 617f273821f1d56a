/*
 * Static helpers for the menu screens. They cover number and date formatting, stamina cost after
 * dungeon and novice discounts, and counting which owned units can be spent as evolution or awaken
 * materials. They also cover title and emblem checks, sprite name selection, and the dialog flows
 * for recovering stamina and entering a dungeon. Most methods read singletons (MasterManager for
 * master data, UserManager for the player, WWWManager for the current time) and keep no state of
 * their own, apart from a shared StringBuilder and two cached sprite ids. The GetStaminaCost and
 * GetUnitEvolutionModel overloads gather their inputs and forward to one implementation overload
 * each. Dialog methods chain callbacks, so each next step runs only after the player answers or
 * the request returns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public static class MenuUtility
{
    //--------------------------------------------------------------------------------
    // 数値の表現
    private static Action pendingAction;
    //--------------------------------------------------------------------------------
    public static string Commalize(long num)
    {
        // The custom format groups thousands with the current culture's group separator and always
        // shows at least one digit. For example, 1234567 becomes 1,234,567 under a comma culture,
        // and 0 becomes 0; negative numbers keep their minus sign.
        return string.Format("{0:#,##0}", num);
    }
    //--------------------------------------------------------------------------------
    public static string PercentageToRatio(int percentage)
    {
        // Turns a percentage into a multiplier string. For 200, 200 % 100 is 0, so it goes through
        // UnityUtility.NumString(2); 150 falls to the float branch and prints 1.5. Negative
        // multiples of 100 also take the first branch, because C# % keeps the sign and -200 % 100
        // is 0.
        if (percentage % 100 == 0)
        {
            return UnityUtility.NumString(percentage / 100);
        }
        else
        {
            // float.ToString uses the current culture, so the decimal separator follows the device
            // locale.
            return (percentage / 100f).ToString();
        }
    }

    //--------------------------------------------------------------------------------
    // ダンジョンのスタミナ表示に使用

    // ダンジョンボーナスを考慮したスタミナ消費量。直接マスターから生成 (効率化してテキトーなときに使ってね)
    public static int GetStaminaCost(int dungeonId, int floorId)
    {
        // Looks up the dungeon and floor master rows and the bonus for this dungeon at the current
        // time. It then defers to the implementation overload with the floor's base stamina
        // (floor.sta).
        var dungeon = MasterManager.Instance.GetDungeon(dungeonId);
        var floor = dungeon.GetFloor(floorId);
        var now = WWWManager.Instance.Now;
        var bonus = MasterManager.Instance.GetBonus(dungeonId, now);
        return GetStaminaCost(dungeon, bonus, floor.sta, now);
    }
    // ボーナス考慮してくれる //ConditionUtility.UpdateCache()呼んでる所でしか使用不可
    public static int GetStaminaCost(DungeonMasterModel _dungeon, int staminaOrg)
    {
        // Same as the overload above, but the caller already holds the dungeon model and the base
        // stamina, so only the bonus is fetched here.
        var now = WWWManager.Instance.Now;
        var bonus = MasterManager.Instance.GetBonus(_dungeon.id, now);
        return GetStaminaCost(_dungeon, bonus, staminaOrg, now);
    }
    // 実装
    public static int GetStaminaCost(DungeonMasterModel dungeon, BonusModel bonus, int sta, DateTime now)
    {
        // ダンジョンボーナスがついているなら割引
        bool isBonus = false;
        // A bonus counts only if it is a stamina bonus. Dungeons with dwDay 0 use the bonus's own
        // BeginAt/EndAt window, with both ends exclusive. Any other dwDay is decided by
        // GameUtility.IsTargetWeek, and the bonus dates are ignored.
        if (bonus != null && bonus.type == GameUtility.BonusType.Stamina)
        {
            if (dungeon.dwDay == 0)
            {
                if (bonus.BeginAt < now && bonus.EndAt > now)
                {
                    isBonus = true;
                }
            }
            else
            {
                if (GameUtility.IsTargetWeek(dungeon.dwDay))
                {
                    isBonus = true;
                }
            }
        }

        // Zero or negative costs are returned unchanged. For a positive cost, the bonus percentage
        // is applied first and then the novice halving; each step truncates through the int cast
        // and is clamped to at least 1. Example: sta 15 with arg 50 gives (int)7.5 = 7, then
        // halving gives (int)3.5 = 3. Example: sta 1 with arg 50 gives 0, which the clamp turns
        // back into 1.
        if (0 < sta)
        {
            if (isBonus)
            {
                sta = Math.Max((int)(sta * (bonus.arg / 100f)), 1);
            }
            if (UserManager.Instance.HasNoviceBonus)
            {
                sta = Math.Max((int)(sta / 2.0f), 1);
            }
        }
        return sta;
    }
    
    // スタミナ表示テキストにモノ入れる (ダンジョンを進めて行くと必要なスタミナがどんどん減って行くので 最初に)
    public static void SetStaminaLabel(tk2dTextMesh textMesh, int staCurrent, int staOriginal)
    {
        // 必要スタミナと、必要スタミナのテキスト色 初期化
        if (staCurrent != staOriginal)
        {
            // Comparing against staOriginal means any change from the base cost, lower or higher,
            // switches the gradient column.
            textMesh.textureGradientX = 2;    // ボーナスあったら赤
        }
        else
        {
            textMesh.textureGradientX = 0;    // グラデなし (白い)
        }
        // The 00 format pads to at least two digits, so 5 shows as 05 and 120 stays 120. Commit is
        // called after both the gradient and the text are set, so both changes are applied to the
        // mesh together.
        textMesh.text = string.Format("{0:00}", staCurrent);
        textMesh.Commit();
    }
    public static void SetAreaLabel(tk2dTextMesh areaMesh, int areaCnt)
    {
        // Same two-digit padding as the stamina label, with no colour change.
        areaMesh.text = string.Format("{0:00}", areaCnt);
        areaMesh.Commit();
    }
    //--------------------------------------------------------------------------------
    public static UnitEvolutionModel GetUnitEvolutionModel(int baseUnitUid, bool simple, bool isAwaken)
    {
        // Builds fresh, empty caches so a single call works on its own. Callers that evaluate
        // several base units can use the other overload and share these tables, which avoids
        // repeating the owned-unit, deck, exploring and favourite lookups.
        var ownedMaterialUnitTable = new Dictionary<int, UnitModel[]>(UnityUtility.IntComparer);
        var deckedUnitTable = new Dictionary<int, bool>(UnityUtility.IntComparer);
        var exploringUnitTable = new Dictionary<int, bool>(UnityUtility.IntComparer);
        var favoriteUnitTable = new Dictionary<int, bool>(UnityUtility.IntComparer);
        return GetUnitEvolutionModel(baseUnitUid, ownedMaterialUnitTable, deckedUnitTable, exploringUnitTable, favoriteUnitTable, simple, isAwaken);
    }

    /// <summary>
    /// Creates a new sorter on every access. The order it imposes decides which owned copies come
    /// first, and therefore which uid ends up as consumableUid.
    /// </summary>
    static IComparer<UnitModel> EvolutionMaterialSorter
    {
        get
        {
            return new SortUtility.EvoluteMaterialSorter();
        }
    }

    /// <summary>
    /// True only when the user has joined a guild and UserManager reports the GVM period. The value
    /// is read once per evolution calculation and passed to IsDecked.
    /// </summary>
    public static bool IsGvmPeriod
    {
        get
        {
            return GuildManager.Instance.HasJoined && UserManager.Instance.IsGvmPeriod();
        }
    }

    /// <summary>
    /// For each material slot in the base unit's evolution or awaken recipe, records how many
    /// copies the user owns and how many are unavailable, and picks one copy to consume. The tables
    /// are read and filled in place. ownedMaterialUnitsTable caches units per master id, and the
    /// other three cache per-uid flags, so dictionaries reused across calls keep earlier answers. A
    /// cached flag is never refreshed, so tables must be discarded once decks, exploring or
    /// favourites change.
    /// </summary>
    public static UnitEvolutionModel GetUnitEvolutionModel(int baseUnitUid, Dictionary<int, UnitModel[]> ownedMaterialUnitsTable, Dictionary<int, bool> deckedUnitTable, Dictionary<int, bool> exploringUnitTable, Dictionary<int, bool> favoriteUnitTable, bool simple, bool isAwaken)
    {
        var userManager = UserManager.Instance;
        var user = userManager.User;
        var baseUnit = user.GetUnit(baseUnitUid);
        var baseMasterId = baseUnit.Id;

        var unitEvolutionModel = new UnitEvolutionModel();
        unitEvolutionModel.baseMid = baseMasterId;
        // 進化かアウェイクか
        var unitEvolutionMasterModel = isAwaken ? MasterManager.Instance.GetAwakenDashUnit(baseMasterId) : MasterManager.Instance.GetEvolutionUnit(baseMasterId);
        unitEvolutionModel.resultMid = unitEvolutionMasterModel.id;
        var menuManager = MenuManager.Instance;
        var isGvmPeriod = IsGvmPeriod;
        // Slots are walked in order from 0 up to EVOLUTION_MATERIAL_NUM_MAX. materials is indexed
        // by the same slot number, so it needs at least that many entries.
        for(var materialIndex = 0; materialIndex < GameUtility.EVOLUTION_MATERIAL_NUM_MAX; ++materialIndex)
        {
            var materialMasterId = unitEvolutionMasterModel.GetGup(materialIndex);
            // Every field of the slot is written explicitly, so an empty slot reads as all zeros.
            if (materialMasterId == 0)    // マスターの底なので
            {
                unitEvolutionModel.materials[materialIndex].mid = 0;
                unitEvolutionModel.materials[materialIndex].ownedCount = 0;
                unitEvolutionModel.materials[materialIndex].duplicatedCount = 0;
                unitEvolutionModel.materials[materialIndex].deckedCount = 0;
                unitEvolutionModel.materials[materialIndex].exploreCount = 0;
                unitEvolutionModel.materials[materialIndex].favoriteCount = 0;
                unitEvolutionModel.materials[materialIndex].jewelCount = 0;
                unitEvolutionModel.materials[materialIndex].consumableUid = 0;
                continue;
            }

            UnitModel[] materialModels = null;
            // The first time a master id appears, the user's units with that id are fetched in
            // sorter order and stored. Repeat ids, in this call or in later calls sharing the
            // table, reuse the stored array.
            if (ownedMaterialUnitsTable.ContainsKey(materialMasterId))
            {
                materialModels = ownedMaterialUnitsTable[materialMasterId];
            }
            else
            {
                materialModels = user.FindUnitsById(materialMasterId, EvolutionMaterialSorter);
                ownedMaterialUnitsTable.Add(materialMasterId, materialModels);
            }
            // 宝石の数
            var jewelCount = user.GetJewelCount(materialMasterId);
            // ownedCount is the raw array length. It includes decked, exploring and favourite
            // copies, and it may include the base unit, since the loop below has to skip it.
            var ownedCount = materialModels.Length;
            // 自分より前に出てきたものの件数を数える(次にまわす用)
            var duplicatedCount = 0;
            // duplicatedCount is the number of earlier slots that need the same master id.
            // Example: recipe slots [A, B, A] give 0, 0 and 1, so the third slot knows slot 0 has
            // already claimed one free copy of A.
            for(var previousIndex = 0; previousIndex < materialIndex; ++previousIndex)
            {
                if (unitEvolutionMasterModel.GetGup(previousIndex) == materialMasterId)
                {
                    ++duplicatedCount;
                }
            }

            // The simple path skips every per-unit check. It stores the owned and jewel counts,
            // zero deck, explore and favourite counts, and no consumable uid.
            if (simple)
            {
                if (baseMasterId == materialMasterId)
                {
                    // ベースも材料になれるものなら件数をプラスする
                    ++duplicatedCount;
                }
                unitEvolutionModel.materials[materialIndex].mid = materialMasterId;
                unitEvolutionModel.materials[materialIndex].ownedCount = ownedCount;
                unitEvolutionModel.materials[materialIndex].duplicatedCount = duplicatedCount;
                unitEvolutionModel.materials[materialIndex].deckedCount = 0;
                unitEvolutionModel.materials[materialIndex].exploreCount = 0;
                unitEvolutionModel.materials[materialIndex].favoriteCount = 0;
                unitEvolutionModel.materials[materialIndex].jewelCount = jewelCount;
                unitEvolutionModel.materials[materialIndex].consumableUid = 0;
                continue;
            }

            var deckedCount = 0;
            var exploreingCount = 0;
            var favoriteCount = 0;
            var remainMaterialCount = 0;
            var consumableUid = 0;
            for(var materialModelIndex = 0; materialModelIndex < materialModels.Length; ++materialModelIndex)
            {
                var materialModel = materialModels[materialModelIndex];
                var uid = materialModel.Uid;
                // The base unit itself is never counted as a material or picked as one, whatever
                // its master id.
                if (uid == baseUnitUid)
                {
                    continue;
                }

                // キャッシュを調べて、なければ調べて作る
                // ギルボ限定デッキはギルボが来たら更新
                if (!deckedUnitTable.ContainsKey(uid))
                {
                    // Each flag is computed once per uid and cached. Deck is checked first, then
                    // exploring, then favourite, so a unit in several states is counted only under
                    // the first that matches and is then skipped.
                    deckedUnitTable.Add(uid, userManager.IsDecked(uid, isGvmPeriod));
                }
                // 合計数調査をデッキユニットから除外
                if (deckedUnitTable[uid])
                {
                    ++deckedCount;
                    continue;
                }

                // キャッシュを調べて、なければ調べて作る
                if (!exploringUnitTable.ContainsKey(uid))
                {
                    // Exploring state comes from MenuManager and is cached the same way as the
                    // deck flag.
                    exploringUnitTable.Add(uid, menuManager.IsExploring(uid));
                }
                // 合計数調査を探索ユニットから除外
                if (exploringUnitTable[uid])
                {
                    ++exploreingCount;
                    continue;
                }

                // キャッシュを調べて、なければ調べて作る
                if (!favoriteUnitTable.ContainsKey(uid))
                {
                    // Favourite state is cached last; it is looked up only for units that are
                    // neither decked nor exploring.
                    favoriteUnitTable.Add(uid, menuManager.FavoriteUnitContains(uid));
                }
                // 合計数調論をお気に入りユニットから除外
                if (favoriteUnitTable[uid])
                {
                    ++favoriteCount;
                    continue;
                }

                // 合計数調査
                if (remainMaterialCount == duplicatedCount - jewelCount)
                {
                    // 重複分を飛ばした位置のユニットを素材の候補とする
                    consumableUid = materialModel.Uid;
                }

                // 残数カウント
                ++remainMaterialCount;
            }

            // This increment comes after the candidate loop, so the consumableUid choice above
            // uses only the slot duplicates. The base unit is kept out of the candidates by the
            // uid check instead.
            if (baseMasterId == materialMasterId)
            {
                // ベースも材料になれるものなら件数をプラスする
                ++duplicatedCount;
            }

            // 上記ルーチンを通して調べた数を記憶する
            unitEvolutionModel.materials[materialIndex].mid = materialMasterId;
            unitEvolutionModel.materials[materialIndex].ownedCount = ownedCount;
            unitEvolutionModel.materials[materialIndex].duplicatedCount = duplicatedCount;
            unitEvolutionModel.materials[materialIndex].deckedCount = deckedCount;
            unitEvolutionModel.materials[materialIndex].exploreCount = exploreingCount;
            unitEvolutionModel.materials[materialIndex].favoriteCount = favoriteCount;
            unitEvolutionModel.materials[materialIndex].jewelCount = jewelCount;
            unitEvolutionModel.materials[materialIndex].consumableUid = consumableUid;
        }

        return unitEvolutionModel;
    }

    /// <summary>
    /// メニュータブクラスを検索する
    /// </summary>
    public static UITabController FindMenuTab()
    {
        // Finds the object by the MenuTab tag. It returns null when none is found, and the Goto
        // and Refresh helpers below then do nothing.
        var target = GameObject.FindGameObjectWithTag("MenuTab");
        if (target == null)
        {
            return null;
        }
        return target.GetComponent<UITabController>();
    }

    /// <summary>
    /// Of apCnt points, up to apPur count three times and the rest count once. Example: apCnt 5 and
    /// apPur 2 give 2*3 + 3 = 9. If apPur is at least apCnt, every point counts three times.
    /// </summary>
    public static int CalcIncrementalAp( int apCnt, int apPur )
    {
        int btnApa = Math.Min(apCnt, apPur);
        int btnNap = apCnt - btnApa;
        return btnApa * 3 + btnNap;
    }

    /// <summary>
    /// One builder is shared by every GetCognomen call and cleared at the start of each call, so
    /// calls must not overlap or run on different threads.
    /// </summary>
    static StringBuilder sb_GetCognomen = new StringBuilder(1024);
    /// <summary>
    /// A non-empty array must have at least three entries, because indices 0, 1 and 2 are read
    /// unconditionally. The first and last entries are looked up in the dictionary fetched with
    /// false, and the middle entry in the one fetched with true. Ids missing from the dictionaries
    /// yield null through GetValue's default.
    /// </summary>
    public static string GetCognomen(int[] vCogs)
    {
        if(vCogs == null || vCogs.Length == 0){
            return string.Empty;
        }

        Dictionary<int, UserCognomenMasterModel> dic = MasterManager.Instance.GetUserCognomenDictionary(false);
        Dictionary<int, UserCognomenMasterModel> dicP = MasterManager.Instance.GetUserCognomenDictionary(true);

        UserCognomenMasterModel cogF = dic.GetValue(vCogs[0], null);
        UserCognomenMasterModel cogM = dicP.GetValue(vCogs[1], null);
        UserCognomenMasterModel cogL = dic.GetValue(vCogs[2], null);

        // The middle part is appended only when both the first and last parts exist, so it never
        // ends up at either end. The last part is appended even without a first part. Example:
        // first and middle only gives just the first name.
        sb_GetCognomen.Length = 0;
        if(cogF != null)
        {
            sb_GetCognomen.Append(cogF.name);
            if(cogM != null && cogL != null)
            {
                sb_GetCognomen.Append(cogM.name);
            }
        }
        if(cogL != null)
        {
            sb_GetCognomen.Append(cogL.name);
        }
        return sb_GetCognomen.ToString();
    }

    /// <summary>
    /// 未閲覧の称号を持っているかどうか
    /// </summary>
    public static bool HasNewCognomen
    {
        get
        {
            // Returns true at the first entry the user both owns and has not yet viewed.
            // HasCognomen gates the IsNewCognomen query, so titles the user does not own are never
            // checked. Only the dictionary fetched with false is scanned.
            Dictionary<int, UserCognomenMasterModel> dic = MasterManager.Instance.GetUserCognomenDictionary(false);
            if(dic != null)
            {
                foreach(var kv in dic)
                {
                    bool isNewCog = false;
                    bool hasCog  = MenuManager.Instance.HasCognomen(kv.Value.id);
                    if(hasCog){
                        isNewCog = MenuManager.Instance.IsNewCognomen(kv.Value.id);
                    }

                    if(isNewCog)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    /// <summary>
    /// 未閲覧のエンブレムを持っているかどうか
    /// </summary>
    public static bool HasNewEmblem
    {
        get
        {
            // Same scan as HasNewCognomen, using the emblem dictionary and MenuManager's emblem
            // ownership and viewed checks. A null dictionary gives false.
            Dictionary<int, UserEmblemMasterModel> dic = MasterManager.Instance.UserEmblemDictionary;
            if(dic != null)
            {
                foreach(var kv in dic)
                {
                    bool isNewEmblem = false;
                    bool hasEmblem  = MenuManager.Instance.HasEmblem(kv.Value.id);
                    if(hasEmblem){
                        isNewEmblem = MenuManager.Instance.IsNewEmblem(kv.Value.id);
                    }

                    if(isNewEmblem)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// cos(rad) * 0.25 + 0.75 keeps the alpha between 0.5 and 1.0. rad then advances by 2π per
    /// second of frame time, giving a one-second pulse. The caller must keep rad between frames.
    /// The value returned is computed before the advance, and rad is never wrapped.
    /// </summary>
    public static float SelectItemAlphaUpdater(ref float rad)
    {
        float rat = (Mathf.Cos(rad) * 0.25f + 0.75f);

        rad       += Mathf.PI * 2.0f * Time.deltaTime;

        return rat;
    }

    /// <summary>
    /// D5 zero-pads an integer to five digits; for example, 42 becomes 00042.
    /// </summary>
    public static readonly string UnitNumberFormat = "{0:D5}";
    public static readonly int RarityMax = 8;

    /// <summary>
    /// Reads the saved list of new-unit uids, keeps only the uids the user still owns, and writes
    /// the filtered list back so removed units stay out on later loads. If no user is loaded yet,
    /// the saved list is returned as is and nothing is written.
    /// </summary>
    public static int[] LoadNewUnit(){

        int[] load = SaveManager.Instance.LoadNewUnit();
        UserModel user = UserManager.Instance.User;
        if(user == null)
        {
            return load;
        }
        List<int> buf   = new List<int>();

        for(int i = 0; i < load.Length; i++)
        {
            int unitUid = load[i];
            if(UserManager.Instance.User.GetUnit(unitUid) != null)
            {
                buf.Add(unitUid);
            }
        }

        load = buf.ToArray();

        SaveManager.Instance.SaveNewUnit(load);

        return load;
    }

    public static string GetWhiteColorString(bool isAwakening)
    {
        return isAwakening ? "37" : "00";
    }

    /// <summary>
    /// If the entered name is an NG word, an error dialog is shown and, once the player
    /// acknowledges it, the name dialog reopens through a recursive call. onChanged therefore only
    /// ever receives a name that passed the check.
    /// </summary>
    public static void TryChangeDeckName(Action<string> onChanged)
    {
        DialogManager.Instance.ShowDeckNameDialog(deckName =>
        {
            if (GameUtility.IsNgWord(deckName))
            {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.DeckNameDialog.InvalidName, StringUtility.YES, () => TryChangeDeckName(onChanged));
                return;
            }
            if (onChanged != null)
            {
                onChanged(deckName);
            }
        });
    }

    public static string GetLoginStampDateString(DateTime dateTime){
        // The escaped slashes print a literal slash instead of the culture's date separator, and
        // HH gives a 24-hour hour.
        return dateTime.ToString("yyyy\\/MM\\/dd HH:mm");
    }

    /// <summary>
    /// Any reward type not listed leaves key empty, so the caller receives an empty sprite name.
    /// </summary>
    public static string GetLoginBonusSpriteName(GameUtility.RewardType rewardType)
    {
        var key = string.Empty;
        switch(rewardType)
        {
            case GameUtility.RewardType.Coin:
                key = "login2_item01";
                break;
            case GameUtility.RewardType.Point:
                key = "login2_item02";
                break;
            case GameUtility.RewardType.BTicket:
                key = "login2_item03";
                break;
            case GameUtility.RewardType.Stone:
                key = "login2_item04";
                break;
            case GameUtility.RewardType.StaDrug:
                key = "login2_item05";
                break;
            case GameUtility.RewardType.ApDrug:
                key = "login2_item06";
                break;
            case GameUtility.RewardType.Gacha:
                key = "login2_item09";
                break;
            case GameUtility.RewardType.Crystal:
                key = "login2_item08";
                break;
            case GameUtility.RewardType.BoxExpander:
                key = "mes_icon03";
                break;
        }
        return key;
    }

    /// <summary>
    /// Loads the login bonus bundle data at the version registered for Defs.LoginBonus.GachaAssetId
    /// and sets the sprite from it. It returns false for an empty assetId or missing data, and
    /// otherwise passes on SetSprite's result.
    /// </summary>
    public static bool SetLoginBonusGachaSprite(tk2dBaseSprite sprite, string assetId)
    {
        if(!string.IsNullOrEmpty(assetId))
        {
            var version = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.LoginBonusItem, Defs.LoginBonus.GachaAssetId);
            var data = CommonFactory.Instance.GetLoginBonusAssetData(version);
            if(data != null)
            {
                return sprite.SetSprite(data, assetId);
            }
        }
        return false;
    }

    /// <summary>
    /// Same flow as the login bonus version, but with the GachaMission bundle type and factory
    /// method. The version lookup uses the same Defs.LoginBonus.GachaAssetId key.
    /// </summary>
    public static bool SetGachaMissionGachaSprite(tk2dBaseSprite sprite, string assetId)
    {
        if(!string.IsNullOrEmpty(assetId))
        {
            var version = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.GachaMission, Defs.LoginBonus.GachaAssetId);
            var data = CommonFactory.Instance.GetGachaMissionAssetData(version);
            if(data != null)
            {
                return sprite.SetSprite(data, assetId);
            }
        }
        return false;
    }

    public static bool IsSpecialEmblem(UserEmblemMasterModel emblem)
    {
        // Any emblem type of 9000 or more is treated as special, which IsEmblemEditable depends
        // on.
        return 9000 <= emblem.type;
    }

    public static bool IsEmblemEditable(UserEmblemMasterModel emblem)
    {
        // A special emblem is editable only when its prm1 equals the Uid held by WWWManager. Every
        // non-special emblem is editable.
        if(IsSpecialEmblem(emblem) && emblem.prm1 != WWWManager.Instance.Uid)
        {
            return false;
        }
        return true;
    }

    public static string GetDungeonName(int dungeonId, string defaultName)
    {
        var dungeon = MasterManager.Instance.GetDungeon(dungeonId);
        // Falls back to the caller's name when the dungeon id has no master row.
        return dungeon == null ? defaultName : dungeon.name;
    }

    public static Vector3 GetUpperCenterLayoutPosition(int index, int maxCount, Vector3 basePos, int maxNumInLine, float distanceIntervalX, float distanceIntervalY)
    {
        // Places items in rows of maxNumInLine, centres each row on basePos.x, and steps each row
        // down by distanceIntervalY. A full row uses maxNumInLine, and a final partial row uses
        // the remainder. Example: maxCount 5, maxNumInLine 3 and spacing 10 put index 3 on row 1
        // with 2 items, giving x offset -5 + 0 = -5 and y offset -10.
        var lineIndex = index / maxNumInLine;
        var lineCount = (lineIndex + 1) * maxNumInLine <= maxCount ? maxNumInLine : maxCount % maxNumInLine;
        var basePosX = (-distanceIntervalX * (lineCount - 1) / 2f) + (distanceIntervalX * (index % maxNumInLine));
        var basePosY = -distanceIntervalY * lineIndex;
        return new Vector3(basePos.x + basePosX, basePos.y + basePosY, basePos.z);
    }

    public static void GetDungeonHeaderSubTitle(int rank, out string subTitle, out string subTitle2, out string subTitle3)
    {
        // The rank is compared against Rank50, Rank100 and Rank150 in that order. Up to Rank50 all
        // three subtitles are set; up to Rank100 or Rank150, subTitle3 is null; above Rank150 all
        // three are null.
        if (rank <= Defs.DungeonFloorListScene.Rank50)
        {
            subTitle = string.Format(StringUtility.Menu.Home.HeaderSubTitle1, Defs.DungeonFloorListScene.Rank50);
            subTitle2 = StringUtility.Menu.Home.HeaderSubTitle2Rank50;
            subTitle3 = StringUtility.Menu.Home.HeaderSubTitle3Rank50;
        }
        else if (rank <= Defs.DungeonFloorListScene.Rank100)
        {
            subTitle = string.Format(StringUtility.Menu.Home.HeaderSubTitle1, Defs.DungeonFloorListScene.Rank100);
            subTitle2 = StringUtility.Menu.Home.HeaderSubTitle2Rank100;
            subTitle3 = null;
        }
        else if (rank <= Defs.DungeonFloorListScene.Rank150)
        {
            subTitle = string.Format(StringUtility.Menu.Home.HeaderSubTitle1, Defs.DungeonFloorListScene.Rank150);
            subTitle2 = StringUtility.Menu.Home.HeaderSubTitle2Rank150;
            subTitle3 = null;
        }
        else
        {
            subTitle = null;
            subTitle2 = null;
            subTitle3 = null;
        }
    }

    /// <summary>
    /// Each mask sprite id is resolved by name on the first call of its kind and cached for all
    /// later calls. Every sprite passed in must therefore use the same sprite collection.
    /// </summary>
    static int disableSpriteId = -1;
    static int awakeningDisableSpriteId = -1;
    public static void SetUnitMaskSpriteId(tk2dSprite sprite, bool isAwakening)
    {
        if (isAwakening)
        {
            if (awakeningDisableSpriteId < 0)
            {
                awakeningDisableSpriteId = sprite.GetSpriteIdByName("mmh_c_frame06_mask");
            }
            // The id and scale are written only when the id differs, so repeated calls on an
            // already-masked sprite change nothing.
            if (sprite.spriteId != awakeningDisableSpriteId)
            {
                sprite.spriteId = awakeningDisableSpriteId;
                sprite.scale = new Vector3(2f, 2f);
            }
        }
        else
        {
            if (disableSpriteId < 0)
            {
                disableSpriteId = sprite.GetSpriteIdByName("mmh_c_frame01_mask");
            }
            if (sprite.spriteId != disableSpriteId)
            {
                sprite.spriteId = disableSpriteId;
                sprite.scale = new Vector3(2f, 2f);
            }
        }
    }

    /// <summary>
    /// UnitUtility.SetJewelMask chooses the mask, and the scale is then set to 2, the same as the
    /// unit masks.
    /// </summary>
    public static void SetJewelMaskSpriteId(tk2dSprite sprite, JewelModel jewelModel)
    {
        UnitUtility.SetJewelMask(sprite, jewelModel);
        sprite.scale = new Vector3(2f, 2f);
    }

    public static string GetLimitedTimeString(DateTime endAt, DateTime now){
        // The remaining time passed to the format is GameUtility.GetTimeDiffSec(endAt, now).
        return string.Format(StringUtility.TIME_REMAIN_FORMAT, GameUtility.GetTimeDiffSec(endAt, now));
    }
    public static string GetLimitedTimeString(string endAt, DateTime now){
        // The string is parsed with GameUtility.ParseDate and handed to the DateTime overload.
        var end = GameUtility.ParseDate(endAt);
        return GetLimitedTimeString(end, now);
    }

    public static string GetMarketInfoString(MarketItemModel model, DateTime now)
    {
        var sb = new StringBuilder();
        // The limit text comes first, showing limit - purchased followed by a space, and the time
        // text comes after. A part is left out when its flag is false, so the result is an empty
        // string when both flags are false.
        if(model.HasLimitCount)
        {
            sb.Append(string.Format(StringUtility.Menu.Parts.Market.ItemLimitedCount, model.limit - model.purchased));
            sb.Append(" ");
        }

        if(model.HasLimitTime)
        {
            sb.Append(GetLimitedTimeString(model.endAt, now));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Returns null for a null unit, and otherwise a list that may be empty. The order follows
    /// EquipBadges. An equipped id that matches several owned badges adds every match. When filter
    /// is given, only badges it accepts are kept.
    /// </summary>
    public static List<BadgeModel> GetEquipBadges(UnitModel unitModel, Predicate<BadgeModel> filter = null)
    {
        if(unitModel == null)
        {
            return null;
        }

        var equipBadges = new List<BadgeModel>();
        for(int i = 0; i < unitModel.EquipBadges.Length; i++)
        {
            var badgeId = unitModel.EquipBadges[i];
            for(int j = 0; j < unitModel.Badges.Count; j++)
            {
                var badge = unitModel.Badges[j];
                if(badge.id == badgeId)
                {
                    if(filter != null)
                    {
                        if(filter(badge)) {
                            equipBadges.Add(badge);
                        }
                    }
                    else
                    {
                        equipBadges.Add(badge);
                    }
                }
            }
        }

        return equipBadges;
    }

    public static DateTime GetCoopRoomTimeLimit(DateTime createdAt, DateTime now)
    {
        // The room expires at the earlier of createdAt + RoomLifeTime and the event's EndAt.
        // DateTime.MinValue is returned when there is no event master.
        var master = MpUtility.GetEventMaster();
        if (master==null)
        {
            return DateTime.MinValue;
        }
        var end = master.EndAt;
        var timeLimit = createdAt + Defs.Coop.RoomLifeTime;
        return end < timeLimit ? end : timeLimit;
    }

    /// <summary>
    /// ボタンの背景画像名を取得
    /// </summary>
    public static string GetButtonBgSpriteName(Defs.Button.BgColors bgColor)
    {
        // The colour's int value is appended after dialog_b0; for example, value 3 gives
        // dialog_b03.
        return string.Format("dialog_b0{0}", (int)bgColor);
    }

    /// <summary>
    /// エールアイコンのスプライト名を取得する
    /// </summary>
    public static string GetYellIconSpriteName(int yellType)
    {
        // yellType starts at 0, while sprite numbers start at 1 and use two digits. Type 0 gives
        // c_sicon_yell01_l, and type 11 gives c_sicon_yell12_l.
        return string.Format("c_sicon_yell{0:D2}_l", yellType + 1);
    }

    /// <summary>
    /// スタミナ回復確認ダイアログ表示
    /// </summary>
    /// <param name="isShop">ドリンク回復不可能性があるシーンかどうか</param>
    /// <param name="whenRecover">回復時</param>
    /// <param name="whenGotoShop">売却画面に飛ぶ時（ダンジョン内のみ）</param>
    public static void ShowStaminaRecoverDialog(bool isShop, Action whenRecover, Action whenGotoShop)
    {
        // Outside the shop, a usable login bonus replaces the normal choices with a single yes/no
        // offering bonus recovery. Otherwise a three-button dialog is shown. Its message includes
        // the stone cost, the drink count from GetStaDrugInView and, only in the shop when the
        // bonus is usable, the recoverable note.
        var canUseBonus = MenuManager.Instance.LoginBonusStaminaRecoverable(true);
        // ダンジョン内かつ、ボーナスが使えるなら「消費回避ボタン」を表示
        if (!isShop && canUseBonus)
        {
            DialogManager.Instance.ShowYesNoDialog(StringUtility.ERROR_LACK_OF_STAMINA, StringUtility.Dialogs.LoginBonusStaminaRecoverDialog.DungeonRecover, StringUtility.Dialogs.LoginBonusStaminaRecoverDialog.Recover, StringUtility.BACK, () =>
            {
                MenuManager.Instance.RequestLoginBonusStaminaRecoverWithRetry(whenRecover);
            });
        }
        else
        {
            var recoverableText = string.Empty;
            if(isShop && canUseBonus)
            {
                recoverableText = StringUtility.Dialogs.LoginBonusStaminaRecoverDialog.Recoverable;
            }
            var message = string.Format(StringUtility.STAMINA_RECOVER_EXPLAIN, GameUtility.COST_RECOVER_STAMINA_STONE, UserManager.Instance.GetStaDrugInView(), recoverableText);
            DialogManager.Instance.Show3ButtonDialog(StringUtility.ERROR_LACK_OF_STAMINA, message, StringUtility.BACK, StringUtility.DRUG_NAME, StringUtility.STONE_NAME, true, UserManager.Instance.StaDrugConsumable(), true, null,
                     () => RequestRecoverStamina(true, whenRecover),
                     () =>
                     {
                         // For the stone choice, enough stones leads to a confirmation before the
                         // recovery request. Too few stones leads to a purchase prompt whose yes
                         // answer calls whenGotoShop through SafeInvoke.
                         if (UserManager.Instance.StoneConsumable(GameUtility.COST_RECOVER_STAMINA_STONE) == true)
                         {
                             var confirmationMessage = string.Format(StringUtility.Dialogs.StoneRecoverDialog.ConsumeStoneConfirmBody, GameUtility.COST_RECOVER_STAMINA_STONE);
                             DialogManager.Instance.ShowYesNoDialog(StringUtility.Dialogs.StoneRecoverDialog.ConsumeStoneConfirmTitle, confirmationMessage, StringUtility.YES, StringUtility.NO, () => RequestRecoverStamina(false, whenRecover));
                         }
                         else
                         {
                             DialogManager.Instance.ShowYesNoDialog(StringUtility.DIALOG_LACK_OF_MSTONE_TITLE, StringUtility.DIALOG_LACK_OF_MSTONE_EXPLAIN, StringUtility.PURCHASE_MSTONE_YES, StringUtility.NO, () =>
                             {
                                 Ext.ActionUtility.SafeInvoke(whenGotoShop);
                             });
                         }
                     });
        }
    }

    /// <summary>
    /// スタミナ回復リクエスト
    /// </summary>
    public static void RequestRecoverStamina(bool useDrug, Action whenRecover)
    {
        // attempt is declared before it is assigned so the lambda can call itself from the retry
        // dialog. The first call passes retry as false, and every retry passes true.
        Action<bool> attempt = null;
        attempt = (retry) =>
        {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
            MenuManager.Instance.RequestRecoverStamina(useDrug, () =>
            {
                DialogManager.Instance.Hide(whenRecover);
            },
            (errorCode) =>
            {
                // Every error first closes the loading dialog. The three known recovery errors
                // clear WWWManager and show a one-button message with no retry. Any other error
                // shows a retry dialog that runs attempt again.
                DialogManager.Instance.Hide(() =>
                {
                    if (errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfMstone)
                    {
                        WWWManager.Instance.Clear();
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_MSTONE, StringUtility.YES, null);
                    }
                    else if (errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfDrug)
                    {
                        WWWManager.Instance.Clear();
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_DRUG, StringUtility.YES, null);
                    }
                    else if (errorCode == WWW_ERROR_CODE.RecoverStaminaFull)
                    {
                        WWWManager.Instance.Clear();
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.STAMINA_RECOVER_ERROR_FULL, StringUtility.YES, null);
                    }
                    else
                    {
                        DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => { attempt(true); }, null, true);
                    }
                });
            }, retry);
        };
        attempt(false);
    }
    public static void GotoHomeView()
    {
        // Does nothing when no tagged menu tab is found.
        var tab = FindMenuTab();
        if(tab != null)
        {
            tab.GoToTab(GameUtility.TabType.Home, 0);
        }
    }

    public static void GotoShopView()
    {
        var tab = FindMenuTab();
        if(tab != null)
        {
            tab.GoToTab(GameUtility.TabType.Shop, 0);
        }
    }

    public static void GoToGame(int dungeonId, int floorId, bool isMpDungeon, bool isMpFortress, int battlerBonusCount, Action<WWW_ERROR_CODE> mpErrorHandleAction = null)
    {
        // If BreakDungeon reports failure, a file access error is shown, its OK returns to the
        // title, and no scene change is started.
        if (GamePlayManager.Instance.BreakDungeon(dungeonId, floorId, isMpDungeon, isMpFortress, battlerBonusCount) == false)
        {
            DialogManager.Instance.ShowDialog(StringUtility.FILE_ACCESS_ERROR_TITLE, StringUtility.FILE_ACCESS_ERROR_MESSAGE, StringUtility.OK, () =>
            {
                SceneManager.Instance.GoToTitle(null);
            }, false);
            return;
        }

        // The dungeon id is recorded before the scene change. Of the error paths below, only the
        // already-defeated multiplayer branch resets it to 0.
        GameManager.Instance.LastSelectedDungId = dungeonId;
        SceneManager.Instance.GoToGame(true, isMpFortress, (error) =>
        {
            // OnGoToGameError runs for every error code before the branches. The branches are
            // tested in order, so a code that counts as fatal is handled there even if a later
            // branch also names it.
            MenuManager.Instance.OnGoToGameError();

            if (WWWManager.IsFatalError(error))
            {
                // Fatal errors close the open dialog first, then show the fatal dialog, delete the
                // resume data and return to the title.
                DialogManager.Instance.Hide(() =>
                {
                    DialogManager.Instance.ShowFatalErrorDialog(error, () =>
                    {
                        SaveManager.Instance.DeleteResume();
                        SceneManager.Instance.GoToTitle(null);
                    });
                });
            }
            else if (error == WWW_ERROR_CODE.SaveFileDamaged)
            {
                DialogManager.Instance.ShowWWWDialog(StringUtility.FILE_ACCESS_ERROR_TITLE, StringUtility.FILE_ACCESS_ERROR_MESSAGE, StringUtility.OK, () =>
                {
                    SaveManager.Instance.DeleteResume();
                    SceneManager.Instance.GoToTitle(null);
                }, false, error);
            }
            else if (error == WWW_ERROR_CODE.MemoryCheatException)
            {
                DialogManager.Instance.ShowWWWDialog(StringUtility.MEMORY_CHEAT_TITLE, StringUtility.MEMORY_CHEAT_MESSAGE, StringUtility.OK, () =>
                {
                    SaveManager.Instance.DeleteResume();
                    SaveManager.Instance.SaveErrorLog("MenuUtility", GamePlayManager.Instance.Hash, WWW_ERROR_CODE.MemoryCheatException);
                    SceneManager.Instance.GoToTitle(null);
                }, false, error);
            }
            else if (error == WWW_ERROR_CODE.DungeonInUserLvUnder)
            {
                DialogManager.Instance.ShowWWWDialog(StringUtility.REAZON_CHEAT_GO_TO_TITLE, StringUtility.REAZON_CHEAT_GO_TO_MESSAGE, StringUtility.OK, () =>
                {
                    SaveManager.Instance.DeleteResume();
                    SceneManager.Instance.GoToTitle(null);
                }, false, error);
            }
            else if (WWWManager.IsNeedBackToTitleOrCoopTop(error) || error == WWW_ERROR_CODE.MpDungeonAlreadyBreaking)
            {
                // For multiplayer errors, the optional mpErrorHandleAction receives the error
                // after the dialog. Without that action, nothing further happens.
                DialogManager.Instance.ShowMpErrorDialog(error, () =>
                {
                    if (mpErrorHandleAction != null)
                    {
                        mpErrorHandleAction(error);
                    }
                }, false);
            }
            else if (WWWManager.IsMpAlreadyDefeated(error))
            {
                DialogManager.Instance.ShowMpErrorDialog(error, () =>
                {
                    // Clears the selected dungeon and the resume data and restarts the multiplayer
                    // time counts. When MpRate is false, it also resets the wait time and sets
                    // isAllowOnceConnect.
                    GameManager.Instance.LastSelectedDungId = 0;
                    SaveManager.Instance.DeleteResume();    // レジュームは不要
                    MpManager.Instance.RestartTimeCounts(false);
                    if (!GameManager.Instance.MpRate)
                    {
                        MpManager.Instance.ResetWaitTime(true);
                        MpManager.Instance.isAllowOnceConnect = true;
                    }
                }, false);
            }
            else
            {
                // 何も変わってないフラグが来てゲームに行く前に戻ってくるので、アラートだけだしておく
                MenuManager.Instance.NeedDungeonRefresh = true;
                GotoHomeView();
            }
        });
    }

    public static void RefreshTeamView()
    {
        var tab = FindMenuTab();
        if(tab != null)
        {
            tab.RefreshTeamView();
        }
    }

    public static UnitMasterModel GetDungeonBoss(int dungeonId)
    {
        // The first id from GetDungeonUnitIds is taken as the boss. The result is null when the
        // list is missing or empty.
        var dungeonUnitIds = MasterManager.Instance.GetDungeonUnitIds(dungeonId);
        if (dungeonUnitIds == null || dungeonUnitIds.Length == 0)
        {
            return null;
        }
        return MasterManager.Instance.GetUnit(dungeonUnitIds[0]);
    }

    public static GameUtility.Attr AttrFlagToAttr(int attrFlag)
    {
        // Returns the attribute for the lowest set bit among bits 0 to 4. For example, flag 20
        // (bits 2 and 4) returns (Attr)2. Higher bits are ignored, and a flag with none of the
        // five bits set gives Attr.None.
        for (int i = 0; i < 5; i++)
        {
            if ((attrFlag & (1 << i)) != 0)
            {
                return (GameUtility.Attr)i;
            }
        }
        return GameUtility.Attr.None;
    }

    public static bool IsViewportValid(Vector3 viewport)
    {
        // Both x and y must lie within 0 to 1 inclusive, and z is not checked.
        return (0 <= viewport.x && viewport.x <= 1.0f && 0 <= viewport.y && viewport.y <= 1.0f);
    }
    public static bool IsSameDay(DateTime dateTimeX, DateTime dateTimeY)
    {
        // Both times are shifted back by DATE_LINE hours, so the day boundary falls at that hour
        // instead of midnight. With DATE_LINE 4, 03:00 still belongs to the previous day and 04:00
        // starts a new one.
        var x = dateTimeX.AddHours(-GameUtility.DATE_LINE);
        var y = dateTimeY.AddHours(-GameUtility.DATE_LINE);
        return x.Year == y.Year && x.Month == y.Month && x.Day == y.Day;
    }

    public static bool IsToday(DateTime dateTime)
    {
        return IsSameDay(dateTime, WWWManager.Instance.Now);
    }

    public static DateTime BeginOfToday()
    {
        // Shifting back by DATE_LINE finds the game day's calendar date, which is then rebuilt at
        // DATE_LINE o'clock. With DATE_LINE 4, a time of 02:00 yields 04:00 of the previous
        // calendar day.
        var adjusted = WWWManager.Instance.Now.AddHours(-GameUtility.DATE_LINE);
        return new DateTime(adjusted.Year, adjusted.Month, adjusted.Day, GameUtility.DATE_LINE, 0, 0);
    }
    public static DateTime EndOfToday()
    {
        // Shifting forward by 24 - DATE_LINE always lands on the calendar date of the next
        // boundary. With DATE_LINE 4, 10:00 becomes 06:00 the next day, which is rebuilt as 04:00
        // that day, and 02:00 becomes 22:00 the same day, giving 04:00 that day.
        var adjusted = WWWManager.Instance.Now.AddHours(24 - GameUtility.DATE_LINE);
        return new DateTime(adjusted.Year, adjusted.Month, adjusted.Day, GameUtility.DATE_LINE, 0, 0);
    }
    public static bool PeriodContainsToday(DateTime beginAt, DateTime endAt)
    {
        // The period overlaps today when it ends at or after today's start and begins before
        // today's end.
        return BeginOfToday() <= endAt && beginAt < EndOfToday();
    }
    public static bool IsMenuTabActive(GameUtility.TabType tab)
    {
        var tabController = MenuManager.Instance.GetMenuTab();
        return tabController.IsActive(tab);
    }

    public static bool IsHomeTabActive()
    {
        return IsMenuTabActive(GameUtility.TabType.Home);
    }

    public static string GetHourMinuteString(int hour, int minute)
    {
        // Zero hours and zero minutes show the within-a-minute text instead of a formatted zero
        // time.
        return hour == 0 && minute == 0
            ? StringUtility.Menu.Time.WithinMinute
            : string.Format(StringUtility.Menu.Time.HourMinuteFormat, hour, minute);
    }

    public static void CancelWWWOperationIfNeeded()
    {
        // Cancels only while loading and only when every pending operation is cancelable, so a
        // single non-cancelable operation keeps all of them running.
        if (WWWManager.Instance.IsLoading && WWWManager.Instance.AreAllCancelableOperations())
        {
            WWWManager.Instance.CancelOperations(false);
        }
    }

    /// <summary>
    /// 合成チャート詳細ダイアログを表示する
    /// </summary>
    /// <param name="jewelModel">対象となる宝石</param>
    /// <param name="onCompleted">完了時</param>
    public static void ShowJewelDetailDialog(JewelModel jewelModel, Action onCompleted = null)
    {
        // The OK sound plays before the dialog opens, and onCompleted is handed to the dialog
        // unchanged.
        SoundManager.Instance.PlayOK();
        DialogManager.Instance.ShowJewelDetailDialog(jewelModel, onCompleted);
    }

    public static int GetSubAttrLevel(int attrExp)
    {
        // Thresholds: below 100 is level 0, below 1000 is level 1, below 30000 is level 2, and
        // anything higher is level 3.
        if(attrExp < 100)
        {
            return 0;
        }
        else if(attrExp < 1000)
        {
            return 1;
        }
        else if(attrExp < 30000)
        {
            return 2;
        }
        else
        {
            return 3;
        }
    }

    public static int GetSubAttrExp(int attrLv)
    {
        // Levels outside 1 to 3 return 0. The table holds the minimum exp for levels 1 to 3,
        // matching GetSubAttrLevel's thresholds, so level 2 returns 1000 and GetSubAttrLevel(1000)
        // returns 2.
        if(attrLv <= 0 || 4 <= attrLv)
        {
            return 0;
        }
        var table = new int[] { 100, 1000, 30000 };
        return table[attrLv - 1];
    }
}
