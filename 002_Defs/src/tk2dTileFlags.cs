/// <summary>
/// Flag bits 24 to 26 of a tile value, marking X flip, Y flip and 90-degree rotation.
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
	None = 0,
	FlipX = 0x01000000,
	FlipY = 0x02000000,
	Rot90 = 0x04000000,
}
