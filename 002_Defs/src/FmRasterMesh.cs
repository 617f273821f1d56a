/*
 * Builds flat, centred grid meshes that display a map texture, splitting the map into two meshes
 * when it is wider or taller than 4096 units. CreateMesh picks a grid cell size from the map size
 * and creates up to two MeshInfo pieces under one shared root object. It positions the pieces so
 * that together they stay centred on the root, and sets a _Height shader value on each. Each
 * MeshInfo owns its GameObject, mesh, per-renderer material and vertex, index and UV arrays, and
 * Destroy tears the pieces down before the root.
 */
using UnityEngine;

[System.Serializable]
public class FmRasterMesh
{
	/// <summary>
	/// Bounds m_info; the split branches of CreateMesh fill exactly this many pieces, index 0 and
	/// 1.
	/// </summary>
	static int	MESH_MAX	= 2;
	private	GameObject		m_rootObj;
	public	Material		m_mat;

	/// <summary>
	/// One grid mesh piece; Create rebuilds it from scratch and Destroy releases what Create made,
	/// so one MeshInfo can be reused across calls.
	/// </summary>
	public class	MeshInfo
	{
		public	GameObject		m_obj;			// オブジェクト
		public	Mesh			m_mesh;			// メッシュ
		public	Vector3[]	    m_vecBuf;		// 頂点情報
		public	int[]			m_triBuf;		// 面情報
		public	Vector2[]		m_uvBuf;		// uv値
		
		public	MeshInfo() {}

		public	void	Destroy()
		{
			if(m_obj)
			{
				// The material is the renderer's own instance made in Create, so it is freed
				// immediately here rather than left behind.
				GameObject.DestroyImmediate(m_obj.GetComponent<MeshRenderer>().material);
				Object.Destroy(m_obj.GetComponent<MeshRenderer>());
				Object.Destroy(m_obj.GetComponent<MeshFilter >());
				Object.Destroy(m_obj);
				m_obj	= null;
			}
			if(m_mesh)
			{
				// Clear only empties the mesh data; the Mesh object itself is not destroyed here.
				m_mesh.Clear();
			}
			if(m_vecBuf != null)
			{
				m_vecBuf.Initialize();
				m_vecBuf	= null;
			}
			if(m_triBuf != null)
			{
				m_triBuf.Initialize();
				m_triBuf	= null;
			}
			if(m_uvBuf != null)
			{
				m_uvBuf.Initialize();
				m_uvBuf	=null;
			}
		}

		/// <summary>
		/// Each cell has its own four vertices, not shared with neighbouring cells, and two
		/// triangles of three indices each.
		/// </summary>
		private static int	ONE_GRID_VTX	= 4;
		private static int	ONE_GRID_IDX	= 6;

		/*! @brief	作成	*/
		public	void	Create(string _name, Texture2D _tex, float _width, float _height, float _gridW, float _gridH, Material _mat, Vector2 _mapScale)
		{
			// Releasing first lets Create be called again on the same instance without keeping the
			// previous object.
			Destroy();
			m_obj   = new GameObject(_name);
			m_obj.layer	= LayerMask.NameToLayer("GUILayer1");

			// Cell counts truncate: a 3200-wide map with a 128 grid gives 25 columns, and any
			// remainder short of a whole cell is not covered.
			int xNum	= (int)(_width  / _gridW);
			int yNum	= (int)(_height / _gridH);
			int maxSize	= xNum * yNum;
			
			m_vecBuf    = new Vector3[maxSize * ONE_GRID_VTX];
			m_triBuf    = new int[   maxSize * ONE_GRID_IDX];
			m_uvBuf     = new Vector2[maxSize * ONE_GRID_VTX];
			
			// マテリアル
			MeshRenderer rend	= m_obj.AddComponent<MeshRenderer>();
			// Reading rend.material after assigning gives this renderer its own copy, so the
			// colour and texture set below do not change _mat itself.
			rend.material	= _mat;
			rend.material.color   = Color.white;
			rend.material.mainTexture	= _tex;
			
			rend.shadowCastingMode				= UnityEngine.Rendering.ShadowCastingMode.Off;
			rend.receiveShadows					= false;
			rend.useLightProbes					= false;
			rend.reflectionProbeUsage			= UnityEngine.Rendering.ReflectionProbeUsage.Off;
			
			MeshFilter mesh = m_obj.AddComponent<MeshFilter>();
			
			mesh.mesh       = new Mesh();
			// sharedMesh is the Mesh just assigned; it is kept so the buffers can be written to it
			// below and cleared in Destroy.
			m_mesh          = mesh.sharedMesh;
			m_mesh.name     = "RasterMesh";
			
			Vector2 start	= new Vector2( 0, 0 );
			// Starting at the bottom-left corner, at minus half the size, centres the whole grid
			// on the object's origin.
			start.x  = -(_width  / 2);
			start.y  = -(_height / 2);
			
			// 頂点情報の作成
			for( int y = 0; y < yNum; ++y )
			{
				for( int x = 0; x < xNum; ++x )
				{
					int count	= (y*xNum)+x;
					count	*= ONE_GRID_VTX;
					
					float ox = start.x + x * _gridW;
					// Row y spans from start.y + y*gridH up to start.y + (y+1)*gridH; within a
					// cell the vertex order is top-left, top-right, bottom-left, bottom-right.
					float oy = start.y + (y + 1) * _gridH;
					
					m_vecBuf[count]		= new Vector3(ox,          oy,         0);
					m_vecBuf[count + 1]	= new Vector3(ox + _gridW, oy,			0);
					m_vecBuf[count + 2]	= new Vector3(ox,          oy - _gridH,	0);
					m_vecBuf[count + 3]	= new Vector3(ox + _gridW, oy - _gridH,	0);
				}
			}
			
			// インデックス情報の作成
			int tri	= 0;
			for( int i = 0; i < maxSize; ++i )
			{
				int ind	=  i * ONE_GRID_VTX;
				// Two triangles per cell share vertices 1 and 2; both use the same winding,
				// so changing this order can make one half face away and be culled.
				m_triBuf[tri++]	= ind;
				m_triBuf[tri++]	= ind + 1;
				m_triBuf[tri++]	= ind + 2;
				
				m_triBuf[tri++]	= ind + 2;
				m_triBuf[tri++]	= ind + 1;
				m_triBuf[tri++]	= ind + 3;
			}
			//---------------------------------------------------
			//	uv
			//	+------> u
			//	|
			//	|
			//	|
			//	v
			//---------------------------------------------------
			// uv情報の作成
			for( int y = 0; y < yNum; ++y )
			{
				for( int x = 0; x < xNum; ++x )
				{
					int count			= (y*xNum)+x;
					count	*= ONE_GRID_VTX;
					// Top vertices 0 and 1 take the row's upper edge y+1 and bottom vertices 2 and
					// 3 take y, matching the vertex order above; _tex must be non-null because its
					// size feeds every UV.
					m_uvBuf[count	  ] = getUV( x,   y+1, xNum, yNum, _width, _height, _tex.width * (1/_mapScale.x), _tex.height * (1/_mapScale.y) );
					m_uvBuf[count + 1 ] = getUV( x+1, y+1, xNum, yNum, _width, _height, _tex.width * (1/_mapScale.x), _tex.height * (1/_mapScale.y) );
					m_uvBuf[count + 2 ] = getUV( x,   y,   xNum, yNum, _width, _height, _tex.width * (1/_mapScale.x), _tex.height * (1/_mapScale.y) );
					m_uvBuf[count + 3 ] = getUV( x+1, y,   xNum, yNum, _width, _height, _tex.width * (1/_mapScale.x), _tex.height * (1/_mapScale.y) );
				}
			}
			
			// mesh情報設定
			m_mesh.vertices    = m_vecBuf;
			m_mesh.triangles   = m_triBuf;
			m_mesh.uv          = m_uvBuf;
			
			// 再計算
			m_mesh.RecalculateNormals();
			m_mesh.RecalculateBounds();
		}
		/*! @brief	uv情報を取得	
		@param	_x			x分割
		@param	_y			y分割
		@param	_gridNumX	x分割数
		@param	_gridNumY	y分割数
		@param	_mapW		マップサイズ横
		@param	_mapH		マップサイズ縦
		@param	_texW		テクスチャサイズ横
		@param	_texH		テクスチャサイズ縦*/
		private	Vector2	getUV(int _x, int _y, int _gridNumX, int _gridNumY, float _mapW, float _mapH, float _texW, float _texH)
		{
			// u = (_x/_gridNumX) * (_mapW/_texW); for example, a map 2048 wide, a texture 1024
			// wide and mapScale.x 0.5 give _texW 2048, so u runs from 0 to 1 across the grid.
			float x = ( _mapW / _texW );
			float y = ( _mapH / _texH );
			
			float tu	= ((float)_x / _gridNumX) * x;
			float tv	= ((float)_y / _gridNumY) * y;
			return new Vector2(tu,tv);
		}
	}
	
	/// <summary>
	/// Pieces are created on first use and reused on later CreateMesh calls.
	/// </summary>
	private MeshInfo[] m_info	= new MeshInfo[MESH_MAX];
	
	public	GameObject		RootObj { get { return m_rootObj; } }
	
	// texture size MAX
	private	float	TEX_W_MAX	= 4096;
	private	float	TEX_H_MAX	= 4096;
	public	GameObject	CreateMesh(float _width, float _height, Texture2D[] _tex, Vector2 _mapScale)
	{
		// The root is created once and kept, even when a size check below returns null.
		if(m_rootObj==null){
			m_rootObj	= new GameObject("FmRasterMesh");
			m_rootObj.layer	= LayerMask.NameToLayer("GUILayer1");
		}
		Vector2	grid	= new Vector2(0,0);
		if(_width > TEX_W_MAX)
		{	// 横4096以上分割する場合
			// The grid size comes from the remainder only; 4096 is a multiple of 256, 128 and 64,
			// so that grid also tiles the 4096 piece exactly. For example, width 6144 leaves 2048,
			// which gives 256.
			grid.x	= getGridSize(_width - TEX_W_MAX);
			grid.y	= getGridSize(_height);
			if(grid.x < 0 || grid.y < 0)
			{	// 未確認のサイズは作らない
				return	null;
			}
			for(int i=0; i<MESH_MAX; i++)
			{
				if(m_info[i] == null)
				{
					m_info[i]	= new MeshInfo();
				}
			}
			// 最大4096
			m_info[0].Create("RasterMeshObj0", _tex[0], TEX_W_MAX, _height, grid.x, grid.y, m_mat, _mapScale);
			// Both pieces use the same height and grid; _tex needs at least two entries here.
			m_info[1].Create("RasterMeshObj1", _tex[1], _width - TEX_W_MAX, _height, grid.x, grid.y, m_mat, _mapScale);
			
			for(int i=0; i<MESH_MAX; i++)
			{
				MeshRenderer rend	= m_info[i].m_obj.GetComponent<MeshRenderer>();
				// Both pieces get the full map height as _Height.
				rend.material.SetFloat("_Height", _height);
			}
			// 左右どちらも同じ真ん中にしかならないので同じ
			Vector2 half		= new Vector2(_width / 2, _height / 2);
			// B_half reduces to width/2 - 2048 and A_half to 2048. For example, width 6144 puts
			// piece 0 at x -1024, spanning -3072 to 1024, and piece 1 at 2048, spanning 1024 to
			// 3072.
			float B_half		= (TEX_W_MAX / 2) - (TEX_W_MAX - half.x);
			float A_half		= ((_width - TEX_W_MAX) / 2) + (TEX_W_MAX - half.x);
			m_info[0].m_obj.transform.position	= new Vector3(-B_half, 0, 0);
			m_info[1].m_obj.transform.position	= new Vector3( A_half, 0, 0);
			
			m_info[0].m_obj.transform.parent	= m_rootObj.transform;
			m_info[1].m_obj.transform.parent	= m_rootObj.transform;
		}
		else if(_height > TEX_H_MAX)
		{	// 縦4096以上分割する場合
			grid.x	= getGridSize(_width);
			// Same scheme vertically: piece 0 is the 4096-tall part and piece 1 the remainder,
			// both at full width.
			grid.y	= getGridSize(_height - TEX_H_MAX);
			if(grid.x < 0 || grid.y < 0)
			{	// 未確認のサイズは作らない
				return	null;
			}
			
			for(int i=0; i<MESH_MAX; i++)
			{
				if(m_info[i] == null)
				{
					m_info[i]	= new MeshInfo();
				}
			}
			float[] h	= new float[2];
			h[0]	= TEX_H_MAX;
			h[1]	= _height - TEX_H_MAX;
			// 最大4096
			m_info[0].Create("RasterMeshObj0", _tex[0], _width, h[0], grid.x, grid.y, m_mat, _mapScale);
			m_info[1].Create("RasterMeshObj1", _tex[1], _width, h[1], grid.x, grid.y, m_mat, _mapScale);
			
			for(int i=0; i<MESH_MAX; i++)
			{
				MeshRenderer rend	= m_info[i].m_obj.GetComponent<MeshRenderer>();
				// h[0] + h[1] equals _height, the full map height.
				rend.material.SetFloat("_Height", h[0] + h[1]);
			}

			// 上下どちらも同じ真ん中にしかならないので同じ
			Vector2 half	= new Vector2(_width / 2, _height / 2);
			// For example, height 5120 gives B_half 512 and A_half 2048, so piece 0 spans -2560 to
			// 1536 and piece 1 spans 1536 to 2560.
			float B_half	= (TEX_H_MAX / 2) - (TEX_H_MAX - half.y);
			float A_half	= ((_height - TEX_H_MAX) / 2) + (TEX_H_MAX - half.y);

			m_info[0].m_obj.transform.position	= new Vector3(0, -B_half, 0);
			m_info[1].m_obj.transform.position	= new Vector3(0,  A_half, 0);
						
			m_info[0].m_obj.transform.parent	= m_rootObj.transform;
			m_info[1].m_obj.transform.parent	= m_rootObj.transform;
		}else{
			// Sizes that fit no grid return -1 here and are rejected, as in the split branches.
			grid.x	= getGridSize(_width);
			grid.y	= getGridSize(_height);
			if(grid.x < 0 || grid.y < 0)
			{	// 未確認のサイズは作らない
				return	null;
			}
			// 最大4096
			if(m_info[0] == null)
			{
				m_info[0]	= new MeshInfo();
			}
			m_info[0].Create("RasterMeshObj", _tex[0], _width, _height, grid.x, grid.y, m_mat, _mapScale);
			MeshRenderer rend	= m_info[0].m_obj.GetComponent<MeshRenderer>();
			rend.material.SetFloat("_Height", _height);
			m_info[0].m_obj.transform.parent	= m_rootObj.transform;
		}
		return	m_rootObj;
	}
	/*! @brief	削除	*/
	public	void		Destroy()
	{
		// Each existing piece is torn down before the root, whose destruction Unity defers to the
		// end of the frame.
		for(int i=0; i<MESH_MAX; i++)
		{
			if(m_info[i] != null)
				m_info[i].Destroy();
		}
		if(m_rootObj != null)
		{
			MonoBehaviour.Destroy(m_rootObj);
			m_rootObj	= null;
		}
	}

	/*! @brief	グリッドは正規化する必要がある	*/
	private	float		getGridSize(float _size)
	{
		// Truncates to int, then returns the largest of 256, 128 and 64 that divides it, otherwise
		// -1. For example, 3200 is not a multiple of 256 but is 25 × 128, so it gives 128, and 0
		// gives 256.
		int i	= (int)_size;
		if(i % 256 == 0)
			return 256;
		if(i % 128 == 0)
			return 128;
		if(i %  64 == 0)
			return 64;
		return -1;
	}

}
