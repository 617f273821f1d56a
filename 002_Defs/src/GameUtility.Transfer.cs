//***********************************************************
// ゲームユーティリティ：機種変更で持っていく端末のデータ
//***********************************************************
using System.Collections.Generic;
using UnityEngine;

public static partial class GameUtility
{
	/// <summary>
	/// 端末にだけ保存しているデータ（TransferBackupModelVer1）を移行用の文字列にする（移行コードと一緒にサーバーに預ける）
	/// </summary>
	public static string ExportTransferBackup()
	{
		SaveManager save = SaveManager.Instance;
		TransferBackupModelVer1 backup = new TransferBackupModelVer1();
		// Everything SaveManager keeps for these seven fields goes into one
		// TransferBackupModelVer1, which JsonUtility turns into a single JSON string.
		backup.decks = save.LoadDecks();
		backup.deckNames = save.LoadDeckNames();
		backup.formations = save.LoadFormations();
		backup.favoriteUnits = save.LoadFavoriteUnit();
		backup.newUnits = save.LoadNewUnit();
		// Read mails are converted to an array for the model's field; ImportTransferBackup turns
		// them back into a list.
		backup.readMails = save.LoadReadMails().ToArray();
		backup.extTutorialFlag = save.LoadExtTutorialFlag();
		return JsonUtility.ToJson(backup);
	}

	/// <summary>
	/// 移行で受け取った端末のデータを保存する。データがなければ何もしない。
	/// </summary>
	public static void ImportTransferBackup(MoveDeviceResultModel result)
	{
		if (result == null || string.IsNullOrEmpty(result.mData))
		{
			return;
		}
		// Malformed mData makes JsonUtility.FromJson throw, so nothing below is written.
		TransferBackupModelVer1 backup = JsonUtility.FromJson<TransferBackupModelVer1>(result.mData);
		if (backup == null)
		{
			return;
		}
		SaveManager save = SaveManager.Instance;
		// Decks, deck names and formations are written only when non-empty, so an empty array
		// leaves the device's current data in place. Favorites, new units and read mails are
		// written whenever present, even if empty, and replace the local lists.
		if (backup.decks != null && 0 < backup.decks.Length)
		{
			save.SaveDecks(backup.decks);
		}
		if (backup.deckNames != null && 0 < backup.deckNames.Length)
		{
			save.SaveDeckNames(backup.deckNames);
		}
		if (backup.formations != null && 0 < backup.formations.Length)
		{
			save.SaveFormations(backup.formations);
		}
		if (backup.favoriteUnits != null)
		{
			save.SaveFavoriteUnit(backup.favoriteUnits);
		}
		if (backup.newUnits != null)
		{
			save.SaveNewUnit(backup.newUnits);
		}
		if (backup.readMails != null)
		{
			save.SaveReadMail(new List<int>(backup.readMails));
		}
		// The flag is always written, so a backup without it restores the field's default value.
		save.SaveExtTutorialFlag(backup.extTutorialFlag);
	}
}
