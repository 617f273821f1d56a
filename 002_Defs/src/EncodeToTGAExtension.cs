using UnityEngine;
using System.IO;

public static class EncodeToTGAExtension
{
	private enum RLEPacketType
	{
		RLE = 0,
		RAW,
	}

	public static byte[] EncodeToTGA(this Texture2D _texture2D)
	{
		// Only ARGB32 keeps alpha; every other format is written as 24-bit colour without it.
		int iChannelCount = (_texture2D.format == TextureFormat.ARGB32) ? 4 : 3;

		using (MemoryStream memoryStream = new MemoryStream(18 + _texture2D.width * _texture2D.height * iChannelCount))
		{
			using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
			{
				#region Header
				binaryWriter.Write((byte)0); // Length of image ID field 
				binaryWriter.Write((byte)0); // Color map type 
				// Type 10 is run-length-compressed true colour; descriptor 0 means rows start at
				// the bottom, matching GetPixels32 order.
				binaryWriter.Write((byte)10); // Image type (Targa format RLE RGB images)
				binaryWriter.Write((short)0); // First color map entry
				binaryWriter.Write((short)0); // Number of color map entries
				binaryWriter.Write((byte)0); // Number of bits per color map entry
				binaryWriter.Write((short)0); // x-origin
				binaryWriter.Write((short)0); // y-origin
				binaryWriter.Write((short)_texture2D.width); // Width
				binaryWriter.Write((short)_texture2D.height); // Height
				binaryWriter.Write((byte)(iChannelCount * 8)); // Number of bits per pixel : 24 / 32.
				binaryWriter.Write((byte)0); // Image descriptor bits (vh flip bits)
				#endregion

				#region Color archive
				Color32[] arColor = _texture2D.GetPixels32();

				for (int iPixel = 0; iPixel < arColor.Length; )
				{
					var color32 = arColor[iPixel];
					// The packet kind is chosen from the first two pixels: a repeat starts a run
					// packet, otherwise a raw packet.
					RLEPacketType eRlePacketType = PacketType(arColor, iPixel);

					// 1byteで表現するためには、最大128ピクセル単位で区切らなくてはならない.
					int iEndIndex = Mathf.Min(iPixel + 128, arColor.Length);
					int iPacketEnd = iPixel + 1;
					for (; iPacketEnd < iEndIndex; iPacketEnd++)
					{
						bool bPixelEqualsLast = Equals(arColor[iPacketEnd - 1], arColor[iPacketEnd]);
						// A run stops at the first different pixel; a raw packet stops where two
						// neighbours match, so that pair can start a run.
						if ((eRlePacketType == RLEPacketType.RLE && bPixelEqualsLast == false) ||
							(eRlePacketType == RLEPacketType.RAW && bPixelEqualsLast == true))
						{
							break;
						}
					}

					int iPacketSize = (iPacketEnd - iPixel);

					switch (eRlePacketType)
					{
					case RLEPacketType.RLE:
						// High bit 128 flags a run packet; low bits are the count minus one, e.g.
						// 5 equal pixels give 0x84.
						binaryWriter.Write((byte)(iPacketSize - 1 | 128));
						// TGA stores channels as blue, green, red, then alpha.
						binaryWriter.Write(color32.b);
						binaryWriter.Write(color32.g);
						binaryWriter.Write(color32.r);
						if (_texture2D.format == TextureFormat.ARGB32)
						{
							binaryWriter.Write(color32.a);
						}
						break;

					case RLEPacketType.RAW:
						binaryWriter.Write((byte)(iPacketSize - 1));
						for (int iRawIndex = iPixel; iRawIndex < iPacketEnd; iRawIndex++)
						{
							binaryWriter.Write(arColor[iRawIndex].b);
							binaryWriter.Write(arColor[iRawIndex].g);
							binaryWriter.Write(arColor[iRawIndex].r);
							if (_texture2D.format == TextureFormat.ARGB32)
							{
								binaryWriter.Write(arColor[iRawIndex].a);
							}
						}
						break;
					}

					iPixel = iPacketEnd;
				}
				#endregion
			}

			// ToArray copies only the written bytes, even though the compressed data can be
			// smaller than the initial capacity.
			return memoryStream.ToArray();
		}
	}

	/// <summary>
	/// 2色の比較.
	/// </summary>
	/// <returns><c>true</c>, if 2色が等しいなら true , <c>false</c> otherwise.</returns>
	/// <param name="_first">First.</param>
	/// <param name="_second">Second.</param>
	private static bool Equals(Color32 _first, Color32 _second)
	{
		return _first.r == _second.r && _first.g == _second.g && _first.b == _second.b && _first.a == _second.a;
	}

	/// <summary>
	/// パケットの種類.
	/// </summary>
	/// <returns>The type.</returns>
	/// <param name="_arData">色の配列.</param>
	/// <param name="_iPacketPosition">色の位置.</param>
	private static RLEPacketType PacketType(Color32[] _arData, int _iPacketPosition)
	{
		// The last pixel has no neighbour and is always sent as a one-pixel raw packet.
		if (_iPacketPosition != _arData.Length - 1 && Equals(_arData[_iPacketPosition], _arData[_iPacketPosition + 1]))
		{
			return RLEPacketType.RLE;
		}

		return RLEPacketType.RAW;
	}
}
