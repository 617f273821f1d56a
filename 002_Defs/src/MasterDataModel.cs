/*
 * Serializable data holders: an id paired with an amount, a dungeon id paired with a time, and a
 * backup of integer and string arrays plus one integer flag.
 */
using System;

[Serializable]
public class TradeItemItemModel
{
    public int id;
    public int amount;
}

[Serializable]
public class TradeItemDungeonModel
{
    public int dungeon_id;
    public int time;
}

[Serializable]
public class TransferBackupModelVer1
{
    public int[] decks;

    public int[] formations;

    public string[] deckNames;

    public int[] favoriteUnits;

    public int[] newUnits;

    public int[] readMails;

    public int extTutorialFlag;
}
