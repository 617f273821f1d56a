/***********************************************************.
 * シーン切り替え時のエフェクトや演出など
 * シーン内に残らない場合に使用する
***********************************************************/
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 分割計算された線
/// </summary>
[Serializable]
public class DivLine
{
    /// <summary>交差しているか否か</summary>
    private bool m_isCross = false;
    /// <summary>開始位置</summary>
    public Vector3 m_stPos = Vector3.zero;
    /// <summary>終了位置</summary>
    public Vector3 m_edPos = Vector3.zero;
    /// <summary>交点</summary>
    private Vector3 m_crPos = Vector3.zero;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="_stPos"></param>
    /// <param name="_edPos"></param>
    public DivLine(Vector3 _stPos, Vector3 _edPos)
    {
        // Stores the two endpoints as given. The crossing flag and crossing point keep false and
        // zero until polyDivide2D marks an edge that the dividing line cuts.
        m_stPos = _stPos;
        m_edPos = _edPos;
    }

    /// <summary>
    /// 交差しているか否か
    /// </summary>
    public bool IsCross
    {
        // Set only by polyDivide2D, on polygon edges where the dividing line crosses strictly
        // between the two endpoints.
        set { m_isCross = value; }
        get { return m_isCross; }
    }
    /// <summary>
    /// 交点位置
    /// </summary>
    public Vector3 CrossPos
    {
        // Has meaning only while IsCross is true. It holds the x and y found by IsCollisionLine,
        // with z left at zero.
        set { m_crPos = value; }
        get { return m_crPos; }
    }
}

/// <summary>
/// ポリゴン分割メッシュ
/// 画面をポリゴン分割して描画するクラス
/// </summary>
public class DivMeshGenerator
{
    /// <summary>
    /// ポリゴン生成
    /// </summary>
    public static DivMeshRoot Generate(
            int _scrW, int _scrH, float _scaleH,
            Texture2D _tex, DivLine[] _divLine,
            GameObject _parent, string _layerName = null)
    {
        // Without a texture nothing is built, and the caller gets null, the same result as a
        // division that yields no pieces.
        if (_tex == null)
            return null;

        // 高アスペクト比対応
        // オフセット
        float offset = 0f;
        // When the bar controller reports a non-zero margin, the screen height is reduced by that
        // margin and no offset is used. Otherwise the scaled offset from GameManager lowers only
        // the top edge. The reduced height also feeds the UV scale further down.
        if (HighAspectBarController.Instance != null
                && HighAspectBarController.Instance.Margin != 0f)
        {
            _scrH -= (int)HighAspectBarController.Instance.Margin;
        }
        else
        {
            offset = GameManager.Instance.GetScaledOffset();
        }

        // 画面外周を描く線
        Vector3[] vtx = new Vector3[4];
        // Corners run top-left, top-right, bottom-right, bottom-left around the screen centre at
        // the origin. For a 1280x720 screen with no offset they are (-640,360), (640,360),
        // (640,-360), (-640,-360). This order matters because polyDivide2D builds edges from
        // consecutive vertices and closes the last vertex back to the first.
        vtx[0].Set(-(_scrW / 2f), (_scrH / 2f) - offset, 0);
        vtx[1].Set( (_scrW / 2f), (_scrH / 2f) - offset, 0);
        vtx[2].Set( (_scrW / 2f), -(_scrH / 2f), 0);
        vtx[3].Set(-(_scrW / 2f), -(_scrH / 2f), 0);

        // ポリゴン分割
        List<DivMesh> meshList = new List<DivMesh>();

        // 分割する線がない場合
        if (_divLine == null || _divLine.Length == 0)
        {
            // With no cutting lines the whole screen rectangle becomes a single piece.
            polyDivide2D(vtx, null, ref meshList);
        }
        // 分割する線がある場合
        else
        {
            // 線の数だけ繰り返し
            for (int i = 0; i < _divLine.Length; ++i)
            {
                // 1度目は画面全体を分割します
                if (i == 0)
                {
                    // The first line cuts the screen rectangle. If it crosses the rectangle fewer
                    // than twice, the rectangle is kept whole.
                    polyDivide2D(vtx, _divLine[i], ref meshList);
                }
                else
                {
                    // 分割で増えた分もさらに分割する必要がある
                    List<DivMesh> newMesh = new List<DivMesh>();
                    // Each later line is applied to every piece made so far. Results go into a
                    // fresh list, so the same line never cuts its own output again, and a piece
                    // the line misses is copied through unchanged. Two lines crossing inside a
                    // rectangle therefore give four pieces.
                    for (int j = 0; j < meshList.Count; ++j)
                    {
                        polyDivide2D(meshList[j].m_vtx, _divLine[i], ref newMesh);
                    }
                    // 分割したものに入れ替える
                    meshList = newMesh;
                }
            }
        }

        // 生成失敗
        if (meshList.Count == 0)
            return null;

        // Each piece becomes its own child GameObject under one root, which is parented to
        // _parent. The returned DivMeshRoot keeps the root and the piece list, and its SetColor,
        // SetTexture and Destroy walk that list.
        DivMeshRoot outData = new DivMeshRoot();

        outData.m_rootObj = new GameObject("DivMeshRoot");
        outData.m_rootObj.transform.position = new Vector3(0, 0, 0);
        outData.m_rootObj.transform.parent = _parent.transform;
        // The layer is applied only when a name is given, both to the root here and to every child
        // below. Otherwise the objects keep their default layer.
        if (_layerName != null)
            outData.m_rootObj.layer = LayerMask.NameToLayer(_layerName);

        for (int i = 0; i < meshList.Count; ++i)
        {
            DivMesh divData = meshList[i];

            divData.m_obj = new GameObject("DivMeshObj" + i);
            divData.m_obj.transform.parent = outData.m_rootObj.transform;
            if (_layerName != null)
                divData.m_obj.layer = LayerMask.NameToLayer(_layerName);

            divData.m_renderer = divData.m_obj.AddComponent<MeshRenderer>();
            // Each piece gets a new Material with the BM/DivMesh shader, so later colour or
            // texture changes through its renderer affect that piece alone.
            divData.m_renderer.material = new Material(Shader.Find("BM/DivMesh"));

            divData.m_renderer.material.color = Color.white;
            divData.m_renderer.material.mainTexture = _tex;

            divData.m_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            divData.m_renderer.receiveShadows = false;
            divData.m_renderer.useLightProbes = false;
            divData.m_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

            divData.m_mesh = new Mesh();
            divData.m_mesh.name = "divmesh";

            MeshFilter meshFilter = divData.m_obj.AddComponent<MeshFilter>();
            // The Mesh is assigned through sharedMesh, so the filter draws this exact object,
            // which the rest of the loop fills and DivMesh.Destroy later clears.
            meshFilter.sharedMesh = divData.m_mesh;

            // The colour and UV arrays are sized to the piece's vertex count. The switch below
            // fills them only for three, four or five vertices.
            divData.m_col = new Color[divData.m_vtx.Length];
            divData.m_uv = new Vector2[divData.m_vtx.Length];

            Vector3[] pos = new Vector3[divData.m_vtx.Length];
            // Vertices are re-expressed relative to the piece's vertex average, and the object is
            // later moved to that average. The world position is therefore unchanged while the
            // transform's origin sits at the piece's centre. For a piece centred at (320,0), the
            // corner (0,360) becomes (-320,360).
            Vector3 offSetPos = getOffSetPos(divData.m_vtx) * -1f;
            for (int j = 0; j < divData.m_vtx.Length; ++j)
            {
                pos[j] = new Vector3(
                    divData.m_vtx[j].x + offSetPos.x,
                    divData.m_vtx[j].y + offSetPos.y,
                    divData.m_vtx[j].z + offSetPos.z);
            }

            divData.m_mesh.vertices = pos;

            // These factors reduce the UV formula below to x / _scrW + 0.5 and y / _scrH + 0.5.
            // With _scrW 1280, x = -640 gives u = 0 and x = 640 gives u = 1, so the texture spans
            // the screen rectangle whatever its pixel size. When bars are present, _scrH here is
            // the margin-reduced height.
            float halfW = _tex.width / 2f;
            float halfH = _tex.height / 2f;
            float hW = (float)_tex.width / _scrW;
            float hH = (float)_tex.height / _scrH;

            // 三角
            switch (divData.m_vtx.Length)
            {
            // A triangle uses its three vertices as one face, in stored order.
            case 3:
                divData.m_idx = new int[3];
                {
                    int[] idx = divData.m_idx;
                    idx[0] = 0; idx[1] = 1; idx[2] = 2;
                }
                divData.m_mesh.triangles = divData.m_idx;
                {
                    Color[] col = divData.m_col;
                    col[0] = new Color(1, 1, 1, 1);
                    col[1] = new Color(1, 1, 1, 1);
                    col[2] = new Color(1, 1, 1, 1);
                }
                divData.m_mesh.colors = divData.m_col;
                {
                    Vector2[] uv = divData.m_uv;
                    uv[0] = new Vector2(
                        (divData.m_vtx[0].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[0].y * hH + halfH) / _tex.height);
                    uv[1] = new Vector2(
                        (divData.m_vtx[1].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[1].y * hH + halfH) / _tex.height);
                    uv[2] = new Vector2(
                        (divData.m_vtx[2].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[2].y * hH + halfH) / _tex.height);
                    // 高アスペクト比対応
                    highAspectAdjustUV(ref uv);
                }
                divData.m_mesh.uv = divData.m_uv;
                break;
            // 四角
            case 4:
                // A quad is split into triangles 0-1-2 and 0-2-3. This fan covers the outline
                // because each piece is a convex polygon cut from the rectangle by straight lines,
                // with its vertices in ring order.
                divData.m_idx = new int[6];
                {
                    int[] idx = divData.m_idx;
                    idx[0] = 0; idx[1] = 1; idx[2] = 2;
                    idx[3] = 0; idx[4] = 2; idx[5] = 3;
                }
                divData.m_mesh.triangles = divData.m_idx;
                {
                    Color[] col = divData.m_col;
                    col[0] = new Color(1, 1, 1, 1);
                    col[1] = new Color(1, 1, 1, 1);
                    col[2] = new Color(1, 1, 1, 1);
                    col[3] = new Color(1, 1, 1, 1);
                }
                divData.m_mesh.colors = divData.m_col;
                {
                    Vector2[] uv = divData.m_uv;
                    uv[0] = new Vector2(
                        (divData.m_vtx[0].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[0].y * hH + halfH) / _tex.height);
                    uv[1] = new Vector2(
                        (divData.m_vtx[1].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[1].y * hH + halfH) / _tex.height);
                    uv[2] = new Vector2(
                        (divData.m_vtx[2].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[2].y * hH + halfH) / _tex.height);
                    uv[3] = new Vector2(
                        (divData.m_vtx[3].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[3].y * hH + halfH) / _tex.height);
                    // 高アスペクト比対応
                    highAspectAdjustUV(ref uv);
                }
                divData.m_mesh.uv = divData.m_uv;
                break;
            // 五角
            case 5:
                // A pentagon is split into 0-1-2, 2-4-0 and 2-3-4. The three triangles all share
                // vertex 2 and keep the ring's winding.
                divData.m_idx = new int[9];
                {
                    int[] idx = divData.m_idx;
                    idx[0] = 0; idx[1] = 1; idx[2] = 2;
                    idx[3] = 2; idx[4] = 4; idx[5] = 0;
                    idx[6] = 2; idx[7] = 3; idx[8] = 4;
                }
                divData.m_mesh.triangles = divData.m_idx;
                {
                    Color[] col = divData.m_col;
                    col[0] = new Color(1, 1, 1, 1);
                    col[1] = new Color(1, 1, 1, 1);
                    col[2] = new Color(1, 1, 1, 1);
                    col[3] = new Color(1, 1, 1, 1);
                    col[4] = new Color(1, 1, 1, 1);
                }
                divData.m_mesh.colors = divData.m_col;
                {
                    Vector2[] uv = divData.m_uv;
                    uv[0] = new Vector2(
                        (divData.m_vtx[0].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[0].y * hH + halfH) / _tex.height);
                    uv[1] = new Vector2(
                        (divData.m_vtx[1].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[1].y * hH + halfH) / _tex.height);
                    uv[2] = new Vector2(
                        (divData.m_vtx[2].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[2].y * hH + halfH) / _tex.height);
                    uv[3] = new Vector2(
                        (divData.m_vtx[3].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[3].y * hH + halfH) / _tex.height);
                    uv[4] = new Vector2(
                        (divData.m_vtx[4].x * hW + halfW) / _tex.width,
                        (divData.m_vtx[4].y * hH + halfH) / _tex.height);
                    // 高アスペクト比対応
                    highAspectAdjustUV(ref uv);
                }
                divData.m_mesh.uv = divData.m_uv;
                break;
            // For any other vertex count, m_idx stays null, and the colour and UV arrays keep
            // their default zero values.
            default:
                break;
            }

            // These assignments repeat the ones made inside each case. Triangles are set after
            // vertices because Unity checks indices against the current vertex array. Normals and
            // bounds are recalculated once everything is in place.
            divData.m_mesh.triangles = divData.m_idx;
            divData.m_mesh.colors = divData.m_col;
            divData.m_mesh.uv = divData.m_uv;
            divData.m_mesh.RecalculateNormals();
            divData.m_mesh.RecalculateBounds();

            // Moving the object to the vertex average puts the centred vertices back at their
            // screen-space positions under the root.
            divData.m_obj.transform.position = getOffSetPos(divData.m_vtx);

            outData.m_meshList.Add(divData);
        }

        return outData;
    }

    /// <summary>
    /// 高アスペクト比対応
    /// </summary>
    private static void highAspectAdjustUV(ref Vector2[] _uv)
    {
        // 両サイドにバーがある機種
        if (HighAspectBarController.Instance != null
                && HighAspectBarController.Instance.Margin != 0f)
        {
            // Only when bars are present, every v is remapped from 0..1 into
            // heightRatio..1-heightRatio, so texture rows within heightRatio of either edge are
            // not sampled. With heightRatio 0.1, v = 0 becomes 0.1, v = 0.5 stays 0.5 and v = 1
            // becomes 0.9. Mathf.Lerp clamps v to 0..1 first, and u is untouched.
            for (int i = 0; i < _uv.Length; ++i)
            {
                // 縦方向のUVをバーの分だけ詰める
                float heightRatio = HighAspectBarController.Instance.HeightRatio;
                float v = Mathf.Lerp(heightRatio, 1f - heightRatio, _uv[i].y);
                _uv[i].y = v;
            }
        }
    }

    /// <summary>
    /// 平面で内積外積を使って分割する
    /// </summary>
    /// <param name="vtx">分割される形</param>
    /// <param name="divLine">分割する線</param>
    /// <param name="divMeshList">分割結果</param>
    private static bool polyDivide2D(Vector3[] _vtx,
            DivLine _divLine, ref List<DivMesh> _divMeshList)
    {
        // Fewer than two vertices cannot form an edge. The caller's list reference is replaced
        // with null, and false is returned.
        if (_vtx == null || _vtx.Length < 2)
        {
            _divMeshList = null;
            return false;
        }
        // With no dividing line the shape is passed through whole, which is how Generate handles
        // the case of no lines.
        if (_divLine == null)
        {
            _divMeshList.Add(new DivMesh(_vtx));
            return true;
        }

        // 線一本一本を作る
        List<DivLine> lineList = new List<DivLine>();
        // Edges run from each vertex to the next, plus a closing edge from the last vertex back to
        // the first when there are at least three. A rectangle therefore yields four edges in ring
        // order.
        for (int i = 0; i < _vtx.Length - 1; ++i)
        {
            lineList.Add(new DivLine(_vtx[i], _vtx[i + 1]));
        }
        if (_vtx.Length > 2)
        {
            lineList.Add(new DivLine(_vtx[_vtx.Length - 1], _vtx[0]));
        }

        // 交差判定
        for (int i = 0; i < lineList.Count; ++i)
        {
            Vector3 intersection = new Vector3(0, 0, 0);
            // The test is segment against segment, so the dividing line must actually reach across
            // the edge. A crossing at an edge endpoint, judged by Unity's approximate Vector3
            // comparison, is ignored because that corner is already in the ring.
            bool crossFlag = DivMeshGenerator.IsCollisionLine(
                    _divLine.m_stPos, _divLine.m_edPos,
                    lineList[i].m_stPos, lineList[i].m_edPos,
                    out intersection);
            if (crossFlag &&
                    intersection != lineList[i].m_stPos &&
                    intersection != lineList[i].m_edPos)
            {
                lineList[i].IsCross = true;
                lineList[i].CrossPos = intersection;
            }
        }

        // 線から新しい形を作ります
        List<Vector3> outList = new List<Vector3>();
        List<Vector3> crossPosList = new List<Vector3>();
        // Walking the edges in order rebuilds the ring, with each crossing inserted between its
        // edge's endpoints. Contains stops the corner shared by consecutive edges from being added
        // twice. For the 1280x720 rectangle cut by the segment (0,1000)-(0,-1000), the ring
        // becomes (-640,360), (0,360), (640,360), (640,-360), (0,-360), (-640,-360).
        for (int i = 0; i < lineList.Count; ++i)
        {
            if (!outList.Contains(lineList[i].m_stPos))
                outList.Add(lineList[i].m_stPos);

            if (lineList[i].IsCross)
            {
                outList.Add(lineList[i].CrossPos);
                crossPosList.Add(lineList[i].CrossPos);
            }

            if (!outList.Contains(lineList[i].m_edPos))
                outList.Add(lineList[i].m_edPos);
        }
        // 交点が2つ未満なら分割できない
        if (crossPosList.Count < 2)
        {
            // A line that crosses the shape fewer than twice leaves it whole in the output list
            // but returns false. Generate ignores the return value, so the piece still carries
            // over to the next line.
            _divMeshList.Add(new DivMesh(_vtx));
            return false;
        }

        // The side test uses a plane through the line's midpoint whose normal is the line
        // direction turned 90 degrees about z. For the segment (0,1000)-(0,-1000), the direction
        // (0,-2000,0) turns into (2000,0,0), giving the normal (1,0,0).
        Vector3 nvec = _divLine.m_edPos - _divLine.m_stPos;
        Vector3 vy = (Quaternion.Euler(0, 0, 90) * nvec).normalized;
        Plane divPlane = new Plane();
        divPlane.SetNormalAndPosition(vy, _divLine.m_stPos + (nvec / 2f));

        // 生成する頂点一覧
        List<Vector3> posList1 = new List<Vector3>(); // 表
        List<Vector3> posList2 = new List<Vector3>(); // 裏

        // outListの点が表面か裏面か判定します
        for (int i = 0; i < outList.Count; ++i)
        {
            // 交差位置は表裏の両方に入れる
            if (crossPosList.Contains(outList[i]))
            {
                // Crossing points go into both outlines, so the two halves share the cut edge.
                // Other points go to posList2 when GetSide puts them on the normal side, and to
                // posList1 otherwise. In the example the right corners join posList2 and the left
                // ones join posList1, giving two 640x720 quads that each keep ring order.
                posList1.Add(outList[i]);
                posList2.Add(outList[i]);
            }
            else if (divPlane.GetSide(outList[i]))
            {
                posList2.Add(outList[i]);
            }
            else
            {
                posList1.Add(outList[i]);
            }
        }

        DivMesh dMesh1 = null;
        DivMesh dMesh2 = null;
        // A side with two or fewer points has no area and is dropped. This happens when only the
        // crossing points landed on that side.
        if (posList1.Count > 2)
        {
            dMesh1 = new DivMesh(posList1.ToArray());
        }
        if (posList2.Count > 2)
        {
            dMesh2 = new DivMesh(posList2.ToArray());
        }

        if (dMesh1 != null)
        {
            _divMeshList.Add(dMesh1);
        }
        if (dMesh2 != null)
        {
            _divMeshList.Add(dMesh2);
        }

        return true;
    }
    /// <summary>
    /// 線分交差判定
    /// </summary>
    /// <param name="p1">線分A起点</param>
    /// <param name="p2">線分A終点</param>
    /// <param name="p3">線分B起点</param>
    /// <param name="p4">線分B終点</param>
    /// <param name="intersection">交点</param>
    /// <returns>交差判定</returns>
    public static bool IsCollisionLine(
            Vector3 p1, Vector3 p2,
            Vector3 p3, Vector3 p4,
            out Vector3 intersection)
    {
        // The out value starts at zero, so callers get a defined value on a miss. Z stays zero
        // because only x and y are solved.
        intersection = Vector3.zero;

        // s is the 2D cross product of the two directions. Zero means parallel or collinear, which
        // counts as no crossing even when collinear segments overlap.
        float s = (p2.x - p1.x) * (p4.y - p3.y) - (p2.y - p1.y) * (p4.x - p3.x);

        // 平行線と判定
        if (s == 0f)
            return false;

        // t1 is the position along A and t2 the position along B, each running from 0 at the start
        // to 1 at the end, with endpoints inclusive. For A (0,0)-(2,0) and B (1,-1)-(1,1), s = 4
        // and t1 = t2 = 0.5, giving the crossing (1,0).
        float t1 = ((p3.x - p1.x) * (p4.y - p3.y) - (p3.y - p1.y) * (p4.x - p3.x)) / s;
        float t2 = ((p3.x - p1.x) * (p2.y - p1.y) - (p3.y - p1.y) * (p2.x - p1.x)) / s;

        // 外れ
        if (t1 < 0f || t1 > 1f || t2 < 0f || t2 > 1f)
            return false;

        intersection.x = p1.x + (t1 * (p2.x - p1.x));
        intersection.y = p1.y + (t1 * (p2.y - p1.y));

        return true;
    }
    /// <summary>
    /// 中心を求める
    /// </summary>
    private static Vector3 getOffSetPos(Vector3[] _vtx)
    {
        // Returns the plain average of the vertices, not an area-weighted centroid. For
        // (-640,360), (0,360), (0,-360), (-640,-360) it is (-320,0).
        Vector3 addVec = Vector3.zero;

        // 足した数を数で割る
        for (int i = 0; i < _vtx.Length; ++i)
        {
            addVec += _vtx[i];
        }
        addVec /= _vtx.Length;

        return addVec;
    }
}
