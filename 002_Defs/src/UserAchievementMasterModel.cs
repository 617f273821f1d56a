/*
 * Builds achievement definitions once from a name table and formats achievement values for
 * display.
 */
using System;

[Serializable]
public sealed class UserAchievementMasterModel : MasterModel
{
	/// <summary>
	/// 実績確認で扱うモデルリスト
	/// </summary>
	private static UserAchievementMasterModel[] _models;

	public int id;
	public string name;
	public string ext;

	/// <summary>実績確認で扱うモデルリストを返す</summary>
	public static UserAchievementMasterModel[] GetModels()
	{
		// Built on the first call and shared afterwards: row i of the two-column table becomes id
		// i+1 with its name and suffix.
		if (_models == null)
		{
			var names = StringUtility.UserInfo.Achievement.NAMES;
			var count = names.GetLength(0);
			_models = new UserAchievementMasterModel[count];

			for (int i = 0; i < count; ++i)
			{
				var model = new UserAchievementMasterModel();
				model.id = i + 1;
				model.name = names[i, 0];
				model.ext = names[i, 1];

				_models[i] = model;
			}
		}

		return _models;
	}

	/// <summary>受け取った数値を専用の文字列形式に変換する</summary>
	public string ConvertData(long val)
	{
		// 0 shows as ---, id 22 maps the value through GetBattleClass, and other ids print the
		// number, so 1500 becomes 1500 followed by ext.
		if (val == 0L) return "---";
		else if (id == 22) return StringUtility.GetBattleClass((int)val) + ext;

		return val.ToString() + ext;
	}
}
