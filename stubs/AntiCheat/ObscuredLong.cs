// Stands in for CodeStage Anti-Cheat Toolkit's ObscuredLong (CodeStage.AntiCheat.ObscuredTypes): a long that converts both ways.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	[System.Serializable]
	[Newtonsoft.Json.JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredLong
	{
		private long value;

		private ObscuredLong(long value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredLong(long value)
		{
			return new ObscuredLong(value);
		}

		public static implicit operator long(ObscuredLong value)
		{
			return value.value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
