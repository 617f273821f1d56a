//***********************************************************
// ゲームユーティリティ：ファクトリー
//***********************************************************

public static partial class GameUtility
{
	/// <summary>
	/// シーンのファクトリーを型の名前で探す
	/// </summary>
	public static AbstractFactory GetFactory(string factoryName)
	{
		AbstractFactory[] factories = UnityEngine.Object.FindObjectsOfType<AbstractFactory>();
		for (int i = 0; i < factories.Length; i++)
		{
			// Compares the short type name, without namespace, against factoryName. The first
			// match among the active objects Unity returns wins, and null means there was none.
			if (factories[i].GetType().Name == factoryName)
			{
				return factories[i];
			}
		}
		return null;
	}
}
