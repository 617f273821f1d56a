// Stands in for CodeStage Anti-Cheat Toolkit's ObscuredBool (CodeStage.AntiCheat.ObscuredTypes): a bool that converts both ways.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	[System.Serializable]
	[Newtonsoft.Json.JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredBool
	{
		private bool value;

		private ObscuredBool(bool value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
