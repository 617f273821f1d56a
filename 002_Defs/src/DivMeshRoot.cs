/***********************************************************.
 * シーン切り替え時のエフェクトや演出など
 * シーン内に残らない場合に使用する
***********************************************************/
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 描画時のルートオブジェクト
/// </summary>
public class DivMeshRoot
{
    // DivMesh作成時の親オブジェクト
    public GameObject m_rootObj = null;
    // DivMesh単位のリスト
    public List<DivMesh> m_meshList = new List<DivMesh>();

    /// <summary>
    /// 全DivMeshの描画色を変更
    /// </summary>
    /// <param name="_col"></param>
    public void SetColor(Color _col)
    {
        // Writes the _MainColor shader property on each piece's own material instance, in list
        // order.
        for (int i = 0; i < m_meshList.Count; ++i)
        {
            m_meshList[i].m_renderer.material.SetColor("_MainColor", _col);
        }
    }

    /// <summary>
    /// 全DivMeshのテクスチャを変更
    /// </summary>
    /// <param name="_tex"></param>
    public void SetTexture(Texture2D _tex)
    {
        // Swaps the main texture on every piece. UVs are unchanged, so the new texture is mapped
        // with the same screen-proportional coordinates.
        for (int i = 0; i < m_meshList.Count; ++i)
        {
            m_meshList[i].m_renderer.material.mainTexture = _tex;
        }
    }

    /// <summary>
    /// 削除
    /// </summary>
    public void Destroy()
    {
        // Pieces are torn down before the root, so each piece releases its material and mesh data
        // first. Destroying the root is deferred to the end of the frame. Clearing the list and
        // nulling m_rootObj make a second call do nothing.
        for (int i = 0; i < m_meshList.Count; ++i)
        {
            m_meshList[i].Destroy();
        }
        m_meshList.Clear();

        if (m_rootObj != null)
            UnityEngine.Object.Destroy(m_rootObj);
        m_rootObj = null;
    }
}
/// <summary>
/// 描画単位
/// </summary>
public class DivMesh
{
    /// <summary>
    /// m_vtx holds the outline in screen-centred coordinates, in ring order. m_idx, m_col, m_uv,
    /// m_renderer and m_mesh are filled by DivMeshGenerator.Generate when the piece is built.
    /// </summary>
    public GameObject m_obj = null;
    public Vector3[] m_vtx = null;
    public int[] m_idx = null;
    public Color[] m_col = null;
    public Vector2[] m_uv = null;
    public MeshRenderer m_renderer = null;
    public Mesh m_mesh = null;
    public Material m_mat = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="_vtx"></param>
    public DivMesh(Vector3[] _vtx)
    {
        // Keeps the array reference as given. Nothing else is created until Generate fills the
        // other fields.
        m_vtx = _vtx;
    }

    /// <summary>
    /// 削除
    /// </summary>
    public void Destroy()
    {
        // The per-piece material is destroyed immediately, while the GameObject's destruction is
        // deferred. The references are then nulled, so a later call skips each step.
        if (m_mesh != null)
            m_mesh.Clear();
        if (m_renderer != null)
            UnityEngine.Object.DestroyImmediate(m_renderer.material);
        if (m_obj != null)
            UnityEngine.Object.Destroy(m_obj);

        m_obj = null;
        m_vtx = null;
        m_col = null;
        m_uv = null;
        m_renderer = null;
        m_mesh = null;
        m_mat = null;
    }
    /// <summary>
    /// 描画色変更
    /// </summary>
    /// <param name="_col"></param>
    public void SetColor(Color _col)
    {
        // Returns quietly when the piece was never built or has already been destroyed.
        if (m_renderer == null)
            return;

        m_renderer.material.SetColor("_MainColor", _col);
    }
}
