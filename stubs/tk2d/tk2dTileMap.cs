// Stands in for 2D Toolkit's tk2dTileMap and its runtime data (tk2dRuntime.TileMap: TileMapData, LayerInfo, Layer, SpriteChunk): plain holders of the layers and chunks that ColliderBuilder reads.
using UnityEngine;
using tk2dRuntime.TileMap;

public class tk2dTileMap : MonoBehaviour
{
	public TileMapData data;

	public Layer[] Layers = new Layer[0];

	public tk2dSpriteCollectionData SpriteCollectionInst;

	public int partitionSizeX = 32;

	public int partitionSizeY = 32;

	public bool serializeRenderData;

	public Mesh GetOrCreateMesh()
	{
		return new Mesh();
	}
}

namespace tk2dRuntime.TileMap
{
	public class TileMapData
	{
		public Vector3 tileSize;

		public Object[] tilePrefabs = new Object[0];

		public LayerInfo[] Layers = new LayerInfo[0];

		/// <summary>The shift of odd rows (staggered maps); none for a plain grid.</summary>
		public void GetTileOffset(out float x, out float y)
		{
			x = 0.0f;
			y = 0.0f;
		}
	}

	public class LayerInfo
	{
		public bool generateCollider;
	}

	public class Layer
	{
		public int numRows;

		public int numColumns;

		public int divX;

		public int divY;

		private SpriteChunk[] chunks = new SpriteChunk[0];

		public bool IsEmpty
		{
			get { return chunks.Length == 0; }
		}

		public SpriteChunk GetChunk(int x, int y)
		{
			return chunks[y * numColumns + x];
		}
	}

	public class SpriteChunk
	{
		public GameObject gameObject;

		public Mesh mesh;

		public Mesh colliderMesh;

		public MeshCollider meshCollider;

		public int[] spriteIds = new int[0];

		public bool Dirty { get; set; }

		public bool IsEmpty
		{
			get { return spriteIds.Length == 0; }
		}

		public void DestroyColliderData(tk2dTileMap tileMap)
		{
			if (colliderMesh != null)
			{
				Object.DestroyImmediate(colliderMesh);
			}
			colliderMesh = null;
			if (meshCollider != null)
			{
				Object.DestroyImmediate(meshCollider);
			}
			meshCollider = null;
		}
	}
}
