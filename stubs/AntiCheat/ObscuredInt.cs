// Stands in for CodeStage Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int that converts both ways.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	[System.Serializable]
	[Newtonsoft.Json.JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredInt
	{
		private int value;

		private ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
