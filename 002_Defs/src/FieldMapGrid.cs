/*
 * Builds a flat grid, centred on the object, as one mesh, and places letter labels above its
 * columns and number labels beside its rows. Create adds a fresh renderer and mesh filter, stores
 * the block sizes and counts, builds the mesh and labels, and only then sets m_init. After that,
 * Update rebuilds the mesh when the thickness changes and pushes the colour to the material when
 * it changes. ReCreate reuses the existing mesh filter, so Create must run first. Destroy and
 * OnDestroy remove the components, the material and every label.
 */
using System.Collections.Generic;
using UnityEngine;

public class FieldMapGrid : MonoBehaviour {

	bool m_init = false;

	//markings region

	MeshRenderer m_renderer;
	Mesh m_mesh;
	MeshFilter m_meshFilter;
	/// <summary>
	/// Four vertices per grid intersection, forming a square whose side is m_Thickness.
	/// </summary>
	Vector3[] m_vecBuf = null;
	int[] m_triBuf = null;

	//markings region end

	//GridMap region

	public float m_blk_W = 320.0f;
	public float m_blk_H = 320.0f;
	public int m_blk_X = 10;
	public int m_blk_Y = 10;
	public float m_Thickness = 8.0f;
	public Color m_color = new Color(1,1,1,1);
	/// <summary>
	/// Last colour sent to the material. It starts black, so the first Update after Create pushes
	/// any colour other than black.
	/// </summary>
	Color m_precol = new Color (0, 0, 0, 1);

	/// <summary>
	/// createMesh records this only after a successful build, so a thickness of zero or less makes
	/// Update keep calling it without changing the mesh.
	/// </summary>
	float m_preThickness = 0;

	//GridMap region end

	//position text region

	public GameObject m_txtObj;
	List<GameObject> m_txtList = new List<GameObject>();

	//position text region end

	[SerializeField] bool m_debugUI = false;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		if (!m_init) {
			return;
		}

		if (m_Thickness != m_preThickness) {
			createMesh ();
		}
		if (m_color != m_precol) {
			// RGB is doubled before it reaches the shader and alpha is kept, e.g. a grey of 0.5
			// becomes 1.0.
			Color col = new Color (m_color.r*2,m_color.g*2,m_color.b*2,m_color.a);
			m_renderer.material.SetColor ("_Color",col);	
			m_precol = m_color;
		}
	}

	void OnDestroy(){
		Destroy ();
	}

	void destroyObj(){
		
		if (m_mesh != null) {
			m_mesh.Clear ();
			DestroyImmediate (GetComponent<MeshFilter>());
		}

		if (m_renderer != null) {
			DestroyImmediate (m_renderer.material);
			DestroyImmediate (GetComponent<MeshRenderer> ());
		}

		destroyTxt ();
	}


	void destroyTxt(){
		for (int i = 0; i < m_txtList.Count; i++) {
			Destroy (m_txtList[i]);		
		}
		m_txtList.Clear ();
	}

	public void SetColor(Color _col){
		if (m_color == _col) {
			return;
		}
		m_color = new Color (_col.r, _col.g, _col.b, _col.a);
	}

	public void SetThickness( float _thickness){
		if (m_Thickness == _thickness) {
			return;
		}
		m_Thickness = _thickness;
	}

	/// <summary>
	/// The template m_txtObj must carry a tk2dTextMesh, since createPosTxt reads that component
	/// from every copy.
	/// </summary>
	public void Create(Vector3 _pos, float _blkW, float _blkH, int _blkX, int _blkY, float _thickness ,Color _col){
		destroyObj ();

		transform.position = _pos;

		m_renderer = gameObject.AddComponent<MeshRenderer> ();
		m_renderer.material = new Material (Shader.Find ("Hidden/Internal-Colored"));
		m_renderer.material.color = Color.white;
		m_renderer.material.mainTexture = null;
		m_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		m_renderer.receiveShadows = false;
		m_renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		m_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		m_meshFilter = gameObject.AddComponent<MeshFilter> ();
		m_meshFilter.mesh = new Mesh ();

		m_blk_W = _blkW;
		m_blk_H = _blkH;
		m_blk_X = _blkX;
		m_blk_Y = _blkY;
		m_Thickness = _thickness;

		createMesh ();

		createPosTxt (transform.position);

		SetColor (_col);

		m_init = true;
	}

	/// <summary>
	/// Thickness and colour are left unchanged; only the block layout and labels are rebuilt.
	/// </summary>
	public void ReCreate(float _blkW, float _blkH, int _blkX, int _blkY){

		m_meshFilter.mesh.Clear ();

		m_blk_W = _blkW;
		m_blk_H = _blkH;
		m_blk_X = _blkX;
		m_blk_Y = _blkY;

		createMesh ();

		destroyTxt();
		createPosTxt (transform.position);

		m_init = true;
	}


	public void Destroy(){
		destroyObj ();
	}

	void createMesh(){

		if (m_Thickness <= 0) {
			return;
		}

		if (m_meshFilter.mesh != null) {
			m_meshFilter.mesh.Clear ();
		}

		// Intersections per row and column are one more than the block count, e.g. 10 blocks give
		// 11.
		int blkx = m_blk_X + 1;
		int blky = m_blk_Y + 1;

		m_mesh = m_meshFilter.sharedMesh;
		m_mesh.name = "MapGrid";

		m_vecBuf = new Vector3[blkx * blky * 4]; //pos
		// Six indices per intersection square, per horizontal bar and per vertical bar. For 10 by
		// 10 blocks: 121*6 + 10*11*6 + 11*10*6 = 2046.
		m_triBuf = new int[(blkx*blky)*6 + (blkx-1)*blky*6 + blkx*(blky-1)*6]; //tri index


		float blkSizeX = m_blk_W * m_blk_X;
		float blkSizeY = m_blk_H* m_blk_Y;
		Vector2 pos = new Vector2 (0, 0);
		// Top-left corner of the grid, e.g. 320 by 10 blocks puts it at (-1600, 1600).
		pos.x = -(blkSizeX / 2.0f);
		pos.y = (blkSizeY / 2.0f);





		m_mesh.vertices = m_vecBuf;
		// The vertex array read back from the mesh is filled and then assigned again below.
		Vector3[] Vec = m_mesh.vertices;

		//pos
		for (int iy = 0; iy < blky; iy++) {
			for (int ix = 0; ix < blkx; ix++) {				
				// Per intersection, vertex 0 is top-left, 1 top-right, 2 bottom-left and 3
				// bottom-right.
				int idx = (iy * blkx + ix);
				idx *= 4;

				float x = pos.x + ix * m_blk_W;
				float y = pos.y + iy * -m_blk_H;
			
				// Shifts so the square is centred on the intersection point.
				x = x - m_Thickness / 2.0f;
				y = y + m_Thickness / 2.0f;

				Vec [idx] = new Vector3 (x, y, 0);
				Vec [idx+1] = new Vector3 (x+m_Thickness, y, 0);
				Vec [idx+2] = new Vector3 (x, y-m_Thickness, 0);
				Vec [idx+3] = new Vector3 (x+m_Thickness, y-m_Thickness, 0);

			}
		}
		m_mesh.vertices = Vec;




		//index
		m_mesh.triangles = m_triBuf;
		int []iBuf = m_mesh.triangles;
		int idx2 = 0;
		for (int index = 0; index < blkx * blky; index++) {
			int vindex = index * 4;

			iBuf [idx2++] = vindex+0;
			iBuf [idx2++] = vindex+1;
			iBuf [idx2++] = vindex+2;

			iBuf [idx2++] =  vindex+1;
			iBuf [idx2++] =  vindex+2;
			iBuf [idx2++] =  vindex+3;
		}


		for (int iy = 0; iy < blky ; iy++) {
			for (int ix = 0; ix < blkx-1; ix++) {			
				int index = iy * blkx + ix;
				int right = iy * blkx + (ix+1);

				int Aidx = index * 4;
				int Bidx = right * 4;

				// Horizontal bar from the right edge of square A (vertices 1, 3) to the left edge
				// of square B (0, 2).
				iBuf [idx2++] = Aidx+1;
				iBuf [idx2++] = Bidx;
				iBuf [idx2++] = Aidx+3;

				iBuf [idx2++] = Bidx;
				iBuf [idx2++] = Aidx+3;
				iBuf [idx2++] = Bidx+2;
			}
		}


		for (int iy = 0; iy < blky-1; iy++) {
			for (int ix = 0; ix < blkx; ix++) {			
				int index = iy * blkx + ix;
				// Adding blkx gives the same column in the next row down.
				int under = iy * blkx + (ix+blkx);

				int Aidx = index * 4;
				int Bidx = under * 4;

				// Vertical bar from the bottom edge of A (2, 3) to the top edge of B (0, 1).
				iBuf [idx2++] = Aidx+2;
				iBuf [idx2++] = Aidx+3;
				iBuf [idx2++] = Bidx;

				iBuf [idx2++] = Aidx+3;
				iBuf [idx2++] = Bidx;
				iBuf [idx2++] = Bidx+1;
			}
		}

		m_mesh.triangles = iBuf;

		//normals
		m_mesh.RecalculateNormals ();
		//bound
		m_mesh.RecalculateBounds ();
		m_preThickness = m_Thickness;
	}

	void createPosTxt(Vector3 _pos){

		float blkSizeX = m_blk_W * m_blk_X;
		float blkSizeY = m_blk_H * m_blk_Y;
		Vector2 pos = new Vector2 (0, 0);
		pos.x = - (blkSizeX / 2.0f);
		pos.y = (blkSizeY / 2.0f);

		float basePosX = 0;
		float basePosY = -30;

		// Column labels run on from 'A' by character code, so past 26 columns they continue beyond
		// 'Z'.
		char alpa = 'A';
		for (int x = 0; x < m_blk_X; x++) {
			GameObject t = Instantiate (m_txtObj) as GameObject;
			t.gameObject.transform.parent = transform;

			tk2dTextMesh alphatxt = t.GetComponent<tk2dTextMesh> ();
			alphatxt.text = (alpa++).ToString();
			alphatxt.color = new Color (alphatxt.color.r, alphatxt.color.g, alphatxt.color.b, 0.7f);

			// Each letter sits 30 left of its column centre and 30 below the top edge.
			basePosX = m_blk_W * x + m_blk_W / 2.0f - 30.0f ;
			t.transform.position = new Vector3 (_pos.x + pos.x + basePosX, _pos.y + pos.y + basePosY, _pos.z);

			m_txtList.Add (t);
		}



		// Row labels start at 1, 4 right of the left edge and level with each row's centre.
		int number = 1;	//index
		basePosX = 4;	//offset
		for (int y = 0; y < m_blk_Y; y++) {
			GameObject t = GameObject.Instantiate (m_txtObj) as GameObject;
			t.gameObject.transform.parent = transform;

			tk2dTextMesh numTxt = t.GetComponent<tk2dTextMesh> ();
			numTxt.text = (number++).ToString();
			numTxt.color = new Color (numTxt.color.r, numTxt.color.g, numTxt.color.b, 0.7f);

			basePosY = (0 - m_blk_H * y) - m_blk_H/2.0f;
			t.transform.position = new Vector3 (_pos.x + pos.x+basePosX, _pos.y + pos.y + basePosY, _pos.z);

			m_txtList.Add (t);
		}




	}
}
