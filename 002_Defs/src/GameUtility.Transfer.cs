//***********************************************************
// ゲームユーティリティ：機種変更で持っていく端末のデータ
//***********************************************************
using System;
using UnityEngine;

public static partial class GameUtility
{
	/// <summary>
	/// 端末にだけ保存しているデッキのデータ（移行コードと一緒にサーバーに預ける）
	/// </summary>
	[Serializable]
	private class TransferBackup
	{
		public int[] decks;
		public int activeDeckIndex;
		public string[] deckNames;
		public int[] formations;
		public int[] gvmDeck;
		public int gvmFormation;
		public int[] favorites;
	}

	/// <summary>
	/// 端末のデッキのデータを移行用の文字列にする
	/// </summary>
	public static string ExportTransferBackup()
	{
		SaveManager save = SaveManager.Instance;
		TransferBackup backup = new TransferBackup();
		backup.decks = save.LoadDecks();
		backup.activeDeckIndex = save.LoadActiveDeckIndex();
		backup.deckNames = save.LoadDeckNames();
		backup.formations = save.LoadFormations();
		backup.gvmDeck = save.LoadGvmDeck();
		backup.gvmFormation = save.LoadGvmFormation();
		backup.favorites = save.LoadFavoriteUnit();
		return JsonUtility.ToJson(backup);
	}

	/// <summary>
	/// 移行で受け取った端末のデッキのデータを保存する。データがなければ何もしない。
	/// </summary>
	public static void ImportTransferBackup(MoveDeviceResultModel result)
	{
		if (result == null || string.IsNullOrEmpty(result.mData))
		{
			return;
		}
		TransferBackup backup = JsonUtility.FromJson<TransferBackup>(result.mData);
		if (backup == null)
		{
			return;
		}
		SaveManager save = SaveManager.Instance;
		if (backup.decks != null && 0 < backup.decks.Length)
		{
			save.SaveDecks(backup.decks);
			save.SaveActiveDeckIndex(backup.activeDeckIndex);
		}
		if (backup.deckNames != null && 0 < backup.deckNames.Length)
		{
			save.SaveDeckNames(backup.deckNames);
		}
		if (backup.formations != null && 0 < backup.formations.Length)
		{
			save.SaveFormations(backup.formations);
		}
		if (backup.gvmDeck != null && 0 < backup.gvmDeck.Length)
		{
			save.SaveGvmDeck(backup.gvmDeck);
			save.SaveGvmFormation(backup.gvmFormation);
		}
		if (backup.favorites != null)
		{
			save.SaveFavoriteUnit(backup.favorites);
		}
	}
}
