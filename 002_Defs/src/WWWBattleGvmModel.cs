/*
 * Server response wrapper for a GVM battle. Its payload mixes ObscuredInt fields with plain ones.
 * ApBuff and GunBuff turn the AP spent on an attack and the current apPur level into multipliers.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;

[Serializable]
public class WWWBattleGvmModel : WWWModel
{
    public BattleGvmModel vals;
}

[Serializable]
public class BattleGvmModel : GameModel
{
    public ObscuredInt   apPur;
    public ObscuredInt[]   ap3PurUp;
    public ObscuredInt[]   ap2PurUp;
    public ObscuredInt[]   ap1PurUp;
    public ObscuredInt[]   gunUp;
    public ObscuredInt   comboMinUp;
    public ObscuredInt   comboMaxUp;
    public GvmEnemyModel gMonster;
    public string        apRecTime;
    public string bChgeName;
    public int           bChgeMid;
    public ObscuredInt   comboCnt;
    public ObscuredInt[]   comboBuff;
    public ObscuredInt   okFlg;



    /// <summary>
    /// Picks a table by AP spent (3 or more, 2, otherwise 1) and indexes it by apPur. The values
    /// are percentages, so 150 becomes 1.5. apPur must be a valid index into the chosen table.
    /// </summary>
    public float ApBuff(int consumeAp) {
        if(consumeAp > 2) {
            return (int)ap3PurUp[(int)apPur] / 100.0f;
        }
        if(consumeAp > 1) {
            return (int)ap2PurUp[(int)apPur] / 100.0f;
        }
        return (int)ap1PurUp[(int)apPur] / 100.0f;
    }

    /// <summary>
    /// Each AP beyond apPur counts once and apPur counts three times, with a floor of 1. Example:
    /// consumeAp 3 with apPur 1 gives 2 + 3 = 5, and consumeAp 0 with apPur 0 gives 1.
    /// </summary>
    public float GunBuff(int consumeAp) {
        var noUpCount = consumeAp - (int)apPur;
        if(noUpCount < 0) {
            noUpCount = 0;
        }
        var buffAmount = noUpCount + (int)apPur * 3;
        if(buffAmount < 1) {
            buffAmount = 1;
        }
        return buffAmount;
    }

    public bool HasOverKill {
        get {
            return ((int)okFlg > 0);
        }
    }
}

[Serializable]
public class GvmEnemyModel
{
    public ObscuredInt id;
    public ObscuredInt hp;
    public ObscuredInt lv;
    public ObscuredInt stun;
    public List<BadgeModel> badges;
    public EnemyModel[] subMonsters;
    public int          turn;
}
