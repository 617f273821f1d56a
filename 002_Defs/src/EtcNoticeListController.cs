/*
 * Keeps a list of spawned cell objects and destroys them all at once. The list is created in
 * Awake, so CellArray is null before then; AllDestroy destroys each cell, then replaces the list
 * with an empty one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 任務リストのオブジェクト表示コントローラ
/// </summary>
public class EtcNoticeListController : MonoBehaviour
{

    private List<GameObject> mCellArray;
    public List<GameObject> CellArray
    {
        get { return mCellArray; }
    }

    [SerializeField]
        private GameObject mCell;
        public GameObject Cell
        {
            get { return mCell; }
        }

    void Awake()
    {
        mCellArray = new List<GameObject>();
    }

    /// <summary>
    /// 全削除
    /// </summary>
    public void AllDestroy()
    {
        for (int i = 0; i < mCellArray.Count; i++)
        {
            Destroy(mCellArray[i]);
        }


        mCellArray = null;
        mCellArray = new List<GameObject>();
    }
}
