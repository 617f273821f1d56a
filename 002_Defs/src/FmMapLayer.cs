/*
 * Builds and updates the tile meshes for a map drawn in five stacked layers, where each core map
 * cell is split into a 2x2 block of child quads. The constructor and CreateLayer read grid and
 * cell sizes from FmMapCore. For every layer they build one or more meshes whose vertices and
 * triangles are fixed at creation and whose UVs start cleared. SetMapChip, SetMapChipChild and
 * ClearMapChip only queue UvReq entries on the mesh that owns the quad. Nothing changes on screen
 * until UpdateUV copies each mesh's UVs, applies its queue in order and empties every queue.
 * ClearLayer and ClearUV instead blank all UVs at once.
 */
using UnityEngine;
using System.Collections.Generic;


public class FmMapLayer
{
	/// <summary>
	/// Base to Obj index m_lInfo and, in RefreshMapChip, FmMapChip's m_Info. Max is the layer count
	/// (5) that sizes m_lInfo and bounds the loops, and None (-1) falls outside every loop.
	/// </summary>
	public enum eLayer
	{
		None = -1,
		Base,
		Blend,
		Ground,
		Surface,
		Obj,
		Max,
	}
	private FmMapCore m_core;
	/// <summary>
	/// These are child-grid values: twice the core's cell counts and half its cell size, because
	/// every core cell is drawn as four child quads.
	/// </summary>
	private int MapChipNum_X;		// マップチップの数、横
	private int MapChipNum_Y;	// マップチップの数、縦
	private int MapChip_W;		// マップチップのサイズ幅
	private int MapChip_H;		// マップチップのサイズ高さ
	
	private tk2dSprite m_spr;

	public GameObject m_root;
	private Texture2D m_tex;

	/// <summary>
	/// These are set once in the constructor. With 16 vertices per parent chip, MESH_CHIP_MAX =
	/// 65000 / 16 = 4062, VTXBUF_MAX = 64992 and IDXBUF_MAX = 97488, so no mesh reaches 65000
	/// vertices.
	/// </summary>
	public int MESH_CHIP_MAX;	// 1つのメッシュの最大チップ数
	public int VTXBUF_MAX;		// 頂点バッファ
	public int IDXBUF_MAX;		// インデックスバッファ
	
	 /// <summary>
	 /// This UV is written to all four corners of a quad to blank it. It is the starting value of
	 /// every UV, and it is what clear requests, ClearLayer and ClearUV write.
	 /// </summary>
	 public Vector2 m_uvClear = new Vector2(1.0f, 1.0f);

	public int P_CHIP_NUM_X;	// 親チップ数、横
	public int P_CHIP_NUM_Y;	// 親チップ数、縦
	public int C_CHIP_NUM_X;	// 子チップ数、横
	public int C_CHIP_NUM_Y;	// 子チップ数、縦

	/// <summary>
	/// One parent chip is four child quads of 4 vertices and 6 indices each, hence 16 and 24.
	/// </summary>
	public int ONE_CHIP_VTX = 16;	// 1つのMapchipの頂点数
	public int ONE_CHIP_IDX = 24;	// 1つのMapchipの必要インデックス数
	
	public int VERTEX_NUM_MAX = 65000;	// 1メッシュの最大頂点数

	// レイヤー構造体
	public class LayerInfo
	{
		public GameObject m_rootObj;
		/// <summary>
		/// The meshes of one layer, in order; global vertex i lives in m_LMesh[i / VTXBUF_MAX].
		/// Loops go by m_LMesh.Length rather than m_LMeshNum.
		/// </summary>
		public LayerMesh[] m_LMesh;	
		public int m_LMeshNum = 1;
	}

	// メッシュ構造体
	public class LayerMesh
	{
		public GameObject m_obj;	// メッシュを貼り付けるオブジェクト
		public Mesh m_mesh;			// メッシュ
		public Vector3[] m_vecBuf;	// 頂点バッファ
		public int[] m_triBuf;		// インデックスバッファ
		public Vector2[] m_uvBuf;	// UVバッファ
		/// <summary>
		/// Holds pending UV changes whose m_bufIdx is already local to this mesh's buffers.
		/// UpdateUV applies them, then clearUvReqList empties the list.
		/// </summary>
		public List<UvReq> m_uvReqList = new List<UvReq>();	// UV値の登録リスト

		// メモリを解放
		public void Destroy()
		{
			// lmesh
			if(m_obj != null)
			{
				// Unity removes the object at the end of the frame; the arrays and request list
				// are then dropped, so this LayerMesh cannot be used again.
				GameObject.Destroy(m_obj);
				m_obj = null;
			}
			m_mesh.Clear();
			m_vecBuf.Initialize();
			m_vecBuf = null;
			m_triBuf.Initialize();
			m_triBuf = null;
			m_uvBuf.Initialize();
			m_uvBuf = null;
			m_uvReqList.Clear();
			m_uvReqList = null;
		}
	}

	// uv値を登録する用のクラスです
	public class UvReq
	{
		public FmMapChip.eRot m_rot;	// 回転
		public bool m_clear = false;	// クリア要求(消すっていうこと）
		public int m_chipNo = -1;		// 対象となるチップ番号
		/// <summary>
		/// This is the first vertex of the quad within its own mesh, not the global index. The quad
		/// covers m_bufIdx to m_bufIdx+3, in the order top-left, top-right, bottom-left,
		/// bottom-right.
		/// </summary>
		public int m_bufIdx = -1;		// バッファインデックス

		// コンストラクタ
		public UvReq(int _chipNo, int _bufIdx, FmMapChip.eRot _rot = FmMapChip.eRot.Def, bool _clear = false)
		{
			m_chipNo = _chipNo;
			m_bufIdx = _bufIdx;
			m_rot = _rot;
			m_clear = _clear;
		}
	}
	
	public LayerInfo[] m_lInfo = new LayerInfo[(int)eLayer.Max];

	public FmMapLayer(FmMapCore _core, tk2dSprite _spr, float _zSpace = -0.5f)
	{
		m_core = _core;

		// 番兵の設定
		{
			// CreateLayer recomputes these child values, so a rebuild after DestroyLayer follows
			// the core's current sizes. The per-mesh limits below are set only here.
			MapChipNum_X = m_core.MapChipNum_X * 2;
			MapChipNum_Y = m_core.MapChipNum_Y * 2;
			MapChip_W = m_core.MapChip_W / 2;
			MapChip_H = m_core.MapChip_H / 2;
			
			P_CHIP_NUM_X = m_core.MapChipNum_X;
			P_CHIP_NUM_Y = m_core.MapChipNum_Y;
			C_CHIP_NUM_X = m_core.MapChipNum_X * 2;
			C_CHIP_NUM_Y = m_core.MapChipNum_Y * 2;
			
			MESH_CHIP_MAX = VERTEX_NUM_MAX / ONE_CHIP_VTX;	// 1メッシュの最大チップ数
			VTXBUF_MAX = MESH_CHIP_MAX * ONE_CHIP_VTX;	// 頂点バッファ
			IDXBUF_MAX = MESH_CHIP_MAX * ONE_CHIP_IDX;	// インデックスバッファ
		}

		// m_spr must not be null for construction to finish. The check below only skips the filter
		// setup, while CreateLayer reads m_spr.Collection unconditionally.
		m_spr = _spr;

		// テクスチャのフィルタを設定
		if(m_spr != null)
		{
			// Every material texture of the sprite collection is set to point filtering, so texels
			// are not interpolated when chips are drawn.
			for (int i = 0; i < m_spr.Collection.materials.Length; ++i)
			{
				Texture2D tex = m_spr.Collection.materials[i].mainTexture as Texture2D;
				tex.filterMode = FilterMode.Point;
			}
		}

		// 作成
		CreateLayer(_zSpace);
	}

	// 座標を指定
	public void SetPos(Vector3 _pos)
	{
		// Moves the shared root, and with it every layer and mesh object parented below it.
		m_root.transform.position = new Vector3(_pos.x, _pos.y, _pos.z);
	}
	
	// レイヤーを作成
	public void CreateLayer(float _zSpace = -0.5f)
	{

		// すでに作成されている
		if(m_root != null)return;
		// 番兵の設定
		{
			// CreateLayer returns early while m_root exists. Once DestroyLayer sets m_root to
			// null, the counts are re-read here and everything is rebuilt.
			MapChipNum_X = m_core.MapChipNum_X * 2;
			MapChipNum_Y = m_core.MapChipNum_Y * 2;
			MapChip_W = m_core.MapChip_W / 2;
			MapChip_H = m_core.MapChip_H / 2;
			
			P_CHIP_NUM_X = m_core.MapChipNum_X;
			P_CHIP_NUM_Y = m_core.MapChipNum_Y;
			C_CHIP_NUM_X = m_core.MapChipNum_X * 2;
			C_CHIP_NUM_Y = m_core.MapChipNum_Y * 2;
		}

		// Every layer mesh draws the texture of sprite definition 0's material. UpdateUV later
		// takes UVs from other definitions of the same collection and applies them to this
		// texture.
		tk2dSpriteDefinition def = m_spr.Collection.spriteDefinitions[0];
		m_tex = def.material.mainTexture as Texture2D;
		m_root = new GameObject("LayerObjRoot");

		// レイヤーの数だけ作る
		for(int i = 0; i < (int)eLayer.Max; ++i)
		{
			createLayer((eLayer)i, _zSpace);
		}
		
		// Only the root is set here. Each mesh object gets the same layer in createLayer, while
		// the per-layer roots keep the default layer.
		m_root.layer = LayerMask.NameToLayer("Background");
	}

	// 指定レイヤーを作成
	void createLayer(eLayer _layer, float _zSpace)
	{
		// Builds one layer: its meshes, their fixed geometry, and cleared UVs. The layer's root
		// object is placed at z = layer index × _zSpace, so with the default -0.5 Base is at 0 and
		// Obj at -2.
		m_lInfo[(int)_layer] = new LayerInfo();
		m_lInfo[(int)_layer].m_rootObj = new GameObject("LayerObjRoot:" + _layer.ToString());
		m_lInfo[(int)_layer].m_rootObj.transform.parent = m_root.transform;

		// メッシュの数(ちょうどいい数を作る)
		int total = P_CHIP_NUM_X * P_CHIP_NUM_Y;
		// There is one mesh per MESH_CHIP_MAX parent chips. For example, 64x64 = 4096 chips gives
		// 4096 / 4063 + 1 = 2 meshes: the first sized for 4062 chips and the second for the
		// remaining 34. Exactly 4062 chips gives 1 mesh.
		int LMeshNum = total / (MESH_CHIP_MAX+1)+1;
		int totalTmp = total;
		m_lInfo[(int)_layer].m_LMesh = new LayerMesh[LMeshNum];
		
		// メッシュ数分作成
		for(int i = 0; i < LMeshNum; ++i)
		{
			var lMesh = m_lInfo[(int)_layer].m_LMesh[i] = new LayerMesh();
			// Full meshes take MESH_CHIP_MAX chips and the last mesh takes the remainder. With
			// zero parent chips totalTmp is 0, and the buffers stay null.
			if(totalTmp >= MESH_CHIP_MAX)
			{
				lMesh.m_vecBuf	= new Vector3[VTXBUF_MAX];
				lMesh.m_triBuf	= new int[IDXBUF_MAX];
				lMesh.m_uvBuf	= new Vector2[VTXBUF_MAX];
				totalTmp -= MESH_CHIP_MAX;
			}
			else if(totalTmp > 0 && totalTmp < MESH_CHIP_MAX)
			{
				lMesh.m_vecBuf	= new Vector3[totalTmp * ONE_CHIP_VTX];
				lMesh.m_triBuf	= new int[totalTmp * ONE_CHIP_IDX];
				lMesh.m_uvBuf	= new Vector2[totalTmp * ONE_CHIP_VTX];
			}
			else
			{
				// nothing
			}
			
			// レイヤーのメッシュ生成
			lMesh.m_obj = new GameObject("LayerObj:" + _layer.ToString() + "_" + i);
			lMesh.m_obj.transform.parent = m_lInfo[(int)_layer].m_rootObj.transform;
			lMesh.m_obj.layer = LayerMask.NameToLayer("Background");
			
			// レンダラーを追加
			var renderer = lMesh.m_obj.AddComponent<MeshRenderer>();
			// Each mesh gets its own new material using tk2d's premultiplied vertex-colour shader,
			// so material or shader changes made per layer touch only that layer's meshes.
			renderer.material = new Material(Shader.Find("tk2d/PremulVertexColor"));
			renderer.material.color = Color.white;
			renderer.material.mainTexture = m_tex;
			
			// その他設定
			renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			renderer.receiveShadows = false;
			renderer.useLightProbes = false;
			renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			
			// メッシュを追加
			var meshFilter = lMesh.m_obj.AddComponent<MeshFilter>();
			meshFilter.mesh = new Mesh();
			// Reading sharedMesh back makes m_mesh the same Mesh instance the filter draws.
			lMesh.m_mesh = meshFilter.sharedMesh;
			lMesh.m_mesh.name = "LayerMesh:" + _layer.ToString() + "_" + i;
		}
		
		// 特殊処理で、中央を起点にするから ワールド座標
		Vector2 mapStartPos = new Vector2(0.0f, 0.0f);
		// The map is centred on the layer origin: a map of Map_W by Map_H spans from -Map_W/2 to
		// +Map_W/2 horizontally, and likewise vertically.
		mapStartPos.x = -(m_core.Map_W / 2f);
		mapStartPos.y = -(m_core.Map_H / 2f);
		
		// 頂点を作成
		for(int y = 0; y < C_CHIP_NUM_Y; ++y)
		{
			for(int x = 0; x < C_CHIP_NUM_X; ++x)
			{
				// Child quads are numbered row by row, starting from the bottom. Quad n owns
				// vertices 4n to 4n+3. For example, with C_CHIP_NUM_X = 8, child (1,0) is quad 1
				// and owns vertices 4 to 7.
				int idx = y * C_CHIP_NUM_X + x;
				// 1ポリ2Tri使うから単純にX4
				idx *= 4;
				float px = mapStartPos.x + (x * MapChip_W);
				// py is the top edge of row y, so row 0 reaches from the map's bottom edge up one
				// child height.
				float py = mapStartPos.y + ((y+1) * MapChip_H);
				setVtx(_layer, idx + 0, new Vector3(px, py, 0.0f));
				setVtx(_layer, idx + 1, new Vector3(px + MapChip_W, py, 0.0f));
				setVtx(_layer, idx + 2, new Vector3(px, py - MapChip_H, 0.0f));
				setVtx(_layer, idx + 3, new Vector3(px + MapChip_W, py - MapChip_H, 0.0f));
			}
		}
		
		int ii = 0;
		// インデックスを作成
		for(int i = 0; i < C_CHIP_NUM_X * C_CHIP_NUM_Y; ++i)
		{
			// Quad n uses index slots 6n to 6n+5, forming triangles (0,1,2) and (1,2,3) from its
			// corners.
			int vIdx = i * 4;
			// ポリ1
			setTri(_layer, ii++, (vIdx + 0));
			setTri(_layer, ii++, (vIdx + 1));
			setTri(_layer, ii++, (vIdx + 2));
			
			// ポリ2
			setTri(_layer, ii++, (vIdx + 1));
			setTri(_layer, ii++, (vIdx + 2));
			setTri(_layer, ii++, (vIdx + 3));
		}
		
		// DefaultのUV値はクリアの値にしておく(なにも表示しないように)
		ii = 0;
		for(int i = 0; i < C_CHIP_NUM_X * C_CHIP_NUM_Y; ++i)
		{
			setUV(_layer, ii++, m_uvClear);	// 左上
			setUV(_layer, ii++, m_uvClear);	// 右上
			setUV(_layer, ii++, m_uvClear);	// 左下
			setUV(_layer, ii++, m_uvClear);	// 右下
		}

		// バッファを登録
		for(int i = 0; i < m_lInfo[(int)_layer].m_LMesh.Length; ++i)
		{
			var lMesh = m_lInfo[(int)_layer].m_LMesh[i];
			// Vertices are assigned before triangles, so Unity checks the new indices against the
			// new vertex count.
			lMesh.m_mesh.vertices	= lMesh.m_vecBuf;
			lMesh.m_mesh.triangles	= lMesh.m_triBuf;
			lMesh.m_mesh.uv			= lMesh.m_uvBuf;
			
			// 法線と、境界を再計算
			lMesh.m_mesh.RecalculateNormals();
			lMesh.m_mesh.RecalculateBounds();
		}

		// レイヤーには適当に初期配置を格納しておく
		m_lInfo[(int)_layer].m_rootObj.transform.position = new Vector3(0.0f, 0.0f, (int)_layer * _zSpace);
	}

	// 頂点情報を設定
	void setVtx(eLayer _layer, int _index, Vector3 _v)
	{
		// 頂点数によって、どのメッシュのインデックスか　映す
		LayerInfo li = m_lInfo[(int)_layer];		// 対象レイヤー
		// The global index is split into a mesh number and a local slot. With VTXBUF_MAX = 64992,
		// vertex 65000 goes to mesh 1, slot 8.
		int idxMeshNo = _index / VTXBUF_MAX;		// 対象インデックスの対象メッシュ番号
		LayerMesh m = li.m_LMesh[idxMeshNo];		// 対象インデックスの対象メッシュ
		int idx = _index - (VTXBUF_MAX * idxMeshNo);// 対象メッシュ番号からインデックスを求める
		m.m_vecBuf[idx] = new Vector3(_v.x, _v.y, _v.z);	// 反映
	}
	
	// インデックス情報を設定
	void setTri(eLayer _layer, int _index, int _triIdx)
	{
		LayerInfo li = m_lInfo[(int)_layer];		// 対象レイヤー
		// Both the slot and the vertex it points to are rebased by the mesh number. A full mesh
		// holds 64992 / 4 = 16248 quads of vertices and 97488 / 6 = 16248 quads of indices, so a
		// quad's indices and vertices land in the same mesh. For example, quad 16248 starts at
		// index slot 97488 (mesh 1, slot 0), pointing at vertex 64992, which becomes local 0.
		int idxMeshNo = _index / IDXBUF_MAX;		// 対象インデックスの対象メッシュ番号
		LayerMesh m = li.m_LMesh[idxMeshNo];		// インデックスインデックスのメッシュ
		int idx = _index - (IDXBUF_MAX * idxMeshNo);// インデックスからメッシュ番号を求める
		
		int triIdx = _triIdx - (VTXBUF_MAX * idxMeshNo);	// 対象メッシュ番号から引く
		m.m_triBuf[idx] = triIdx;
	}
	
	// UV情報を設定
	void setUV(eLayer _layer, int _index, Vector2 _uv)
	{
		LayerInfo li = m_lInfo[(int)_layer];		// 対象レイヤー	
		int idxMeshNo = _index / VTXBUF_MAX;		// 対象インデックスの対象メッシュ番号
		LayerMesh m = li.m_LMesh[idxMeshNo];		// 対象インデックスのメッシュ
		int idx = _index - (VTXBUF_MAX * idxMeshNo);// 対象メッシュ番号からインデックスを求める
		m.m_uvBuf[idx] = new Vector2(_uv.x, _uv.y);	// 変更
	}

	/// <summary>
	/// レイヤーのクリアを行います
	/// </summary>
	public void ClearLayer()
	{
		// Blanks every UV at once. Mesh.uv returns a copy, so the array must be written back.
		// Queued requests are kept and still apply on the next UpdateUV.
		for(int i = 0; i < m_lInfo.Length; ++i)
		{
			if(m_lInfo[i] == null)continue;
			
			for(int j = 0; j < m_lInfo[i].m_LMesh.Length; ++j)
			{
				Vector2[] vList = m_lInfo[i].m_LMesh[j].m_mesh.uv;
				for(int k = 0; k < vList.Length; ++k)
				{
					vList[k] = m_uvClear;
				}
				
				m_lInfo[i].m_LMesh[j].m_mesh.uv = vList;
			}
		}
	}

	// レイヤー削除
	public void DestroyLayer()
	{
		// Destroying each layer root also removes its mesh objects at the end of the frame, and
		// LayerMesh.Destroy then releases the mesh data. Setting m_root to null lets CreateLayer
		// build again.
		for(int i = 0; i < m_lInfo.Length; ++i)
		{
			LayerInfo li = m_lInfo[i];
			if(li == null)continue;
			
			if(li.m_rootObj != null)
			{
				GameObject.Destroy(li.m_rootObj);
				li.m_rootObj = null;
			}
			
			for(int j = 0; j < li.m_LMesh.Length; ++j)
			{
				li.m_LMesh[j].Destroy();
			}
			li.m_LMeshNum = 0;
		}

		if(m_root != null)
		{
			GameObject.Destroy(m_root);
			m_root = null;
		}
	}

	// uvの要求を登録
	void registUvReq(eLayer _layer, int _chipNo, int _bufIdx, FmMapChip.eRot _rot = FmMapChip.eRot.Def, bool _clear = false)
	{
		// Only queues the change. _bufIdx is the quad's global first vertex and is stored as the
		// local index in the owning mesh; for example, 64996 becomes mesh 1, index 4.
		LayerInfo li = m_lInfo[(int)_layer];		// 対象レイヤー	
		int idxMeshNo = _bufIdx / VTXBUF_MAX;		// 対象インデックスの対象メッシュ番号
		LayerMesh m = li.m_LMesh[idxMeshNo];		// 対象インデックスのメッシュ
		int idx = _bufIdx - (VTXBUF_MAX * idxMeshNo);// 対象メッシュ番号からインデックスを求める

		var req = new UvReq(_chipNo, idx, _rot, _clear);
		m.m_uvReqList.Add(req);	// 登録
	}

	// uv要求をクリア
	void clearUvReqList()
	{
		for(int i = 0; i < m_lInfo.Length; ++i)
		{
			LayerInfo li = m_lInfo[i];
			if(li == null)continue;

			for(int j = 0; j < li.m_LMesh.Length; ++j)
			{
				if(li.m_LMesh[j].m_uvReqList != null)
				{
					li.m_LMesh[j].m_uvReqList.Clear();
				}
			}
		}
	}

	// UVを更新
	public void UpdateUV()
	{
		
		for(int i = 0; i < m_lInfo.Length; ++i)
		{
			LayerInfo li = m_lInfo[i];
			if(li == null)continue;
			for(int j = 0; j < li.m_LMesh.Length; ++j)
			{
				if(li.m_LMesh[j].m_uvReqList != null 
				&& li.m_LMesh[j].m_uvReqList.Count > 0)
				{
					// Meshes with no requests are skipped. For the others, the UV copy is edited
					// in request order, so a later request for the same quad wins, and the copy is
					// assigned back once. Afterwards every queue is emptied.
					Vector2[] vUvs = li.m_LMesh[j].m_mesh.uv;

					// 新しいUV情報でUV値を上書き
					for(int k = 0; k < li.m_LMesh[j].m_uvReqList.Count; ++k)
					{
						UvReq req = li.m_LMesh[j].m_uvReqList[k];
						// A clear request blanks the quad without reading m_chipNo, which is -1
						// for requests made by ClearMapChip.
						if(req.m_clear == true)
						{
							vUvs[req.m_bufIdx + 0] = m_uvClear;	// 左上
							vUvs[req.m_bufIdx + 1] = m_uvClear; // 右上
							vUvs[req.m_bufIdx + 2] = m_uvClear;	// 左下
							vUvs[req.m_bufIdx + 3] = m_uvClear;	// 右下
						}
						else
						{
							tk2dSpriteDefinition def = m_spr.Collection.spriteDefinitions[req.m_chipNo];
							// m_chipNo indexes the collection's sprite definitions, and uvs needs
							// at least four entries. Each case takes the x and y parts from
							// different corners to give one of eight turned or flipped placements
							// of the same image.
							Vector2[] v2Uvs = def.uvs;
							// 回転に合わせてUV登録
							switch(req.m_rot)
							{
							case FmMapChip.eRot.Def:
								vUvs[req.m_bufIdx + 0] = new Vector2(v2Uvs[0].x, v2Uvs[2].y);
								vUvs[req.m_bufIdx + 1] = new Vector2(v2Uvs[1].x, v2Uvs[3].y);
								vUvs[req.m_bufIdx + 2] = new Vector2(v2Uvs[2].x, v2Uvs[0].y);
								vUvs[req.m_bufIdx + 3] = new Vector2(v2Uvs[3].x, v2Uvs[1].y);
								break;
							case FmMapChip.eRot.R90:
								vUvs[req.m_bufIdx + 0] = new Vector2(v2Uvs[2].x, v2Uvs[0].y);
								vUvs[req.m_bufIdx + 1] = new Vector2(v2Uvs[0].x, v2Uvs[2].y);
								vUvs[req.m_bufIdx + 2] = new Vector2(v2Uvs[3].x, v2Uvs[1].y);
								vUvs[req.m_bufIdx + 3] = new Vector2(v2Uvs[1].x, v2Uvs[3].y);
								break;
							case FmMapChip.eRot.R180:
								vUvs[req.m_bufIdx + 0] = new Vector2(v2Uvs[3].x, v2Uvs[1].y);
								vUvs[req.m_bufIdx + 1] = new Vector2(v2Uvs[2].x, v2Uvs[0].y);
								vUvs[req.m_bufIdx + 2] = new Vector2(v2Uvs[1].x, v2Uvs[3].y);
								vUvs[req.m_bufIdx + 3] = new Vector2(v2Uvs[0].x, v2Uvs[2].y);
								break;
							case FmMapChip.eRot.R270:
								vUvs[req.m_bufIdx + 0] = new Vector2(v2Uvs[1].x, v2Uvs[3].y);
								vUvs[req.m_bufIdx + 1] = new Vector2(v2Uvs[3].x, v2Uvs[1].y);
								vUvs[req.m_bufIdx + 2] = new Vector2(v2Uvs[0].x, v2Uvs[2].y);
								vUvs[req.m_bufIdx + 3] = new Vector2(v2Uvs[2].x, v2Uvs[0].y);
								break;
							case FmMapChip.eRot.DefF:
								vUvs[req.m_bufIdx + 0] = new Vector2(v2Uvs[2].x, v2Uvs[0].y);
								vUvs[req.m_bufIdx + 1] = new Vector2(v2Uvs[3].x, v2Uvs[1].y);
								vUvs[req.m_bufIdx + 2] = new Vector2(v2Uvs[0].x, v2Uvs[2].y);
								vUvs[req.m_bufIdx + 3] = new Vector2(v2Uvs[1].x, v2Uvs[3].y);
								break;
							case FmMapChip.eRot.R90F:
								vUvs[req.m_bufIdx + 0] = new Vector2(v2Uvs[3].x, v2Uvs[1].y);
								vUvs[req.m_bufIdx + 1] = new Vector2(v2Uvs[1].x, v2Uvs[3].y);
								vUvs[req.m_bufIdx + 2] = new Vector2(v2Uvs[2].x, v2Uvs[0].y);
								vUvs[req.m_bufIdx + 3] = new Vector2(v2Uvs[0].x, v2Uvs[2].y);
								break;
							case FmMapChip.eRot.R180F:
								vUvs[req.m_bufIdx + 0] = new Vector2(v2Uvs[1].x, v2Uvs[3].y);
								vUvs[req.m_bufIdx + 1] = new Vector2(v2Uvs[0].x, v2Uvs[2].y);
								vUvs[req.m_bufIdx + 2] = new Vector2(v2Uvs[3].x, v2Uvs[1].y);
								vUvs[req.m_bufIdx + 3] = new Vector2(v2Uvs[2].x, v2Uvs[0].y);
								break;
							case FmMapChip.eRot.R270F:
								vUvs[req.m_bufIdx + 0] = new Vector2(v2Uvs[0].x, v2Uvs[2].y);
								vUvs[req.m_bufIdx + 1] = new Vector2(v2Uvs[2].x, v2Uvs[0].y);
								vUvs[req.m_bufIdx + 2] = new Vector2(v2Uvs[1].x, v2Uvs[3].y);
								vUvs[req.m_bufIdx + 3] = new Vector2(v2Uvs[3].x, v2Uvs[1].y);
								break;
							// For a rotation value not listed, the quad keeps its current UVs.
							default:
								break;
							}
						}
					}

					// UV値を反映
					li.m_LMesh[j].m_mesh.uv = vUvs;
				}
			}
		}
		
		// uv要求を空に
		clearUvReqList();
	}

	// UVをクリア
	public void ClearUV()
	{
		// Same result as ClearLayer, setting x and y of each element separately.
		for(int i = 0; i < m_lInfo.Length; ++i)
		{
			LayerInfo li = m_lInfo[i];
			if(li == null)continue;
			for(int j = 0; j < li.m_LMesh.Length; ++j)
			{
				Vector2[] vUvs = li.m_LMesh[j].m_mesh.uv;
				
				// 変更
				for(int k = 0; k < vUvs.Length; ++k)
				{
					vUvs[k].x = m_uvClear.x;
					vUvs[k].y = m_uvClear.y;
				}
				
				// UV値を反映
				li.m_LMesh[j].m_mesh.uv = vUvs;
			}
		}
	}

	// UVを再設定
	public void SetMapChip(eLayer _layer, int _x, int _y, int[] _chipNo, FmMapChip.eRot _rot = FmMapChip.eRot.Def, bool _clear = false)
	{
		// 回転方向にあわせて格納
		int[] nos = new int[4]{ 0, 0, 0, 0 };
		// Reorders the four child chip numbers, given as top-left, top-right, bottom-left,
		// bottom-right, so the whole 2x2 block turns or flips with _rot. Passing _rot on also
		// turns each quarter's image. For example, R90 gives {c2, c0, c3, c1}: the old bottom-left
		// moves to top-left, as in a clockwise quarter turn. _chipNo needs at least four entries.
		switch(_rot)
		{
		case FmMapChip.eRot.Def:
			nos[0] = _chipNo[0];
			nos[1] = _chipNo[1];
			nos[2] = _chipNo[2];
			nos[3] = _chipNo[3];
			break;
		case FmMapChip.eRot.R90:
			nos[0] = _chipNo[2];
			nos[1] = _chipNo[0];
			nos[2] = _chipNo[3];
			nos[3] = _chipNo[1];
			break;
		case FmMapChip.eRot.R180:
			nos[0] = _chipNo[3];
			nos[1] = _chipNo[2];
			nos[2] = _chipNo[1];
			nos[3] = _chipNo[0];
			break;
		case FmMapChip.eRot.R270:
			nos[0] = _chipNo[1];
			nos[1] = _chipNo[3];
			nos[2] = _chipNo[0];
			nos[3] = _chipNo[2];
			break;
		case FmMapChip.eRot.DefF:
			nos[0] = _chipNo[2];
			nos[1] = _chipNo[3];
			nos[2] = _chipNo[0];
			nos[3] = _chipNo[1];
			break;
		case FmMapChip.eRot.R90F:
			nos[0] = _chipNo[3];
			nos[1] = _chipNo[1];
			nos[2] = _chipNo[2];
			nos[3] = _chipNo[0];
			break;
		case FmMapChip.eRot.R180F:
			nos[0] = _chipNo[1];
			nos[1] = _chipNo[0];
			nos[2] = _chipNo[3];
			nos[3] = _chipNo[2];
			break;
		case FmMapChip.eRot.R270F:
			nos[0] = _chipNo[0];
			nos[1] = _chipNo[2];
			nos[2] = _chipNo[1];
			nos[3] = _chipNo[3];
			break;
		default:
			// エラーが出ているのでReturn
			return;
		}
		
		// 設定
		for(int i = 0; i < 4; ++i)
		{
			SetMapChipChild(_layer, _x, _y, (FmMapChip.ePos)i, nos[i], _rot, _clear);
		}
	}

	/// <summary>
	/// Queues a clear for all four quarters of parent cell (_x, _y). The quads stay visible until
	/// UpdateUV runs.
	/// </summary>
	public void ClearMapChip(eLayer _layer, int _x, int _y)
	{
		for(int i = 0; i < 4; ++i)
		{
			SetMapChipChild(_layer, _x, _y, (FmMapChip.ePos)i, -1, FmMapChip.eRot.Def, true);
		}
	}

	// 子チップに登録
	public void SetMapChipChild(eLayer _layer, int _x, int _y, FmMapChip.ePos _pos, int _chipNo, FmMapChip.eRot _rot = FmMapChip.eRot.Def, bool _clear = false)
	{
		// Maps ePos 0..3 to child offsets; y = 1 is the upper row because child rows count upward.
		Vector2[] posCols = new Vector2[]
		{
			new Vector2(0, 1),	// 左上
			new Vector2(1, 1),	// 右上
			new Vector2(0, 0),	// 左下
			new Vector2(1, 0),	// 右下
		};
		
		// For example, with MapChipNum_X = 8, parent (1,0) at top-left gives child (2,1) and first
		// vertex (8*1+2)*4 = 40.
		int _childX = (_x * 2) + (int)posCols[(int)_pos].x;
		int _childY = (_y * 2) + (int)posCols[(int)_pos].y;

		// インデックスを求める
		int _idx = ((MapChipNum_X*_childY)+_childX)*4;

		// UVを設定
		registUvReq(_layer, _chipNo, _idx, _rot, _clear);
	}

	/// <summary>
	/// テクスチャを変更します(全テクスチャ一緒)
	/// ClearLayerする場合は、新テクスチャのuvも取る必要があるので。
	/// </summary>
	public void SetTexture(Texture2D _tex)
	{
		// Replaces the texture on each mesh's material instance. m_tex is left unchanged, and
		// ChangeMaterial still assigns m_tex.
		for(int i = 0; i < m_lInfo.Length; ++i)
		{
			LayerInfo li = m_lInfo[i];
			if(li == null)continue;

			// レイヤー
			for(int j = 0; j < li.m_LMesh.Length; ++j)
			{
				// メッシュ
				li.m_LMesh[j].m_obj.GetComponent<MeshRenderer>().material.mainTexture = _tex;
			}
		}

	}

	// マテリアル差替え
	public void ChangeMaterial(eLayer _layer, Material _mat)
	{
		// The passed material itself receives m_tex as its main texture and is then assigned to
		// every mesh of the layer, so the layer must already exist.
		LayerInfo li = m_lInfo[(int)_layer];
		_mat.mainTexture = m_tex;
		for(int j = 0; j < li.m_LMesh.Length; ++j)
		{
			// メッシュ
			MeshRenderer mr = li.m_LMesh[j].m_obj.GetComponent<MeshRenderer>();
			
			mr.material = _mat;
		}
	}

	// シェーダー差替え
	public void ChangeShader(eLayer _layer, string _shader)
	{

		// Shader.Find runs once per mesh, and each renderer's material instance gets the result.
		LayerInfo li = m_lInfo[(int)_layer];
		for(int j = 0; j < li.m_LMesh.Length; ++j)
		{
			// メッシュ
			MeshRenderer mr = li.m_LMesh[j].m_obj.GetComponent<MeshRenderer>();
			mr.material.shader = Shader.Find(_shader);
		}
	}

	// レイヤーの表示・非表示状態を変更
	public void ShowLayer(eLayer _layer, bool _show = true)
	{
		// Only the mesh objects are passed to UnityUtility. The layer root object is left as it
		// is.
		var li = m_lInfo[(int)_layer];
		if(li == null)
		{
			// 無効なレイヤーの変更だった
			return;
		}
		for(int i = 0; i < li.m_LMesh.Length; ++i)
		{
			if(_show == true)
			{
				UnityUtility.Active(li.m_LMesh[i].m_obj);
			}
			else
			{
				UnityUtility.Deactive(li.m_LMesh[i].m_obj);
			}
		}
	}

	// MapChipを最新状態に反映させる
	public void RefreshMapChip()
	{
		// Re-applies every chip in the core's list through FmMapChip.SetMapChip, layer by layer.
		// The m_Info index is cast to eLayer, so the two orders must match. Entries whose parent
		// chip is -1 are skipped.
		for(int i = 0; i < m_core.m_mapChipList.Count; ++i)
		{
			FmMapChip fmMapChip = m_core.m_mapChipList[i];
			//fmMapChipで使用しているchipNoは親なので、親に登録する
			//子に登録すると不具合が発生する
			for(int j = 0; j < fmMapChip.m_Info.Length; ++j)
			{
				// 親チップが 登録されていなかったら更新しない
				if(fmMapChip.m_Info[j].m_parentChip != -1)
				{
					fmMapChip.SetMapChip((eLayer)j, fmMapChip.m_Info[j].m_parentChip, fmMapChip.m_Info[j].m_rot, false, false);
				}
			}
		}
	}

	// ブロックのレイヤーを一括で変更する = たてとよこに、同じ移動先のブロックを持つことはないから、
	// その位置のブロックを変更するだけでいい
	public void ChangeLayerMapChip(eLayer _layer, int _preChipNo, int _nxtChipNo)
	{
		int i =(int)_layer;
		// Out-of-range layers do nothing, and so does -1 on either side, which RefreshMapChip also
		// treats as unset.
		if(i < 0 || i >= (int)eLayer.Max || _preChipNo == -1 || _nxtChipNo == -1)return;

		for(int j = 0; j < m_core.m_mapChipList.Count; ++j)
		{
			FmMapChip fmMapChip = m_core.m_mapChipList[j];
			
			// Every chip in the core list whose parent on this layer is the old number is switched
			// to the new one, keeping its rotation.
			if(fmMapChip.m_Info[i].m_parentChip == _preChipNo)
			{
				fmMapChip.SetMapChip((eLayer)i, _nxtChipNo, fmMapChip.m_Info[i].m_rot, false, false);
			}
		}
	}
}
