/*
 * Debug menu view controller that only declares a serialized header prefab and a header view field
 * on top of UIViewController.
 */
using UnityEngine;

/// <summary>
/// デバッグメニューのコントローラ
/// </summary>
public class MenuDebugViewController : UIViewController
{

// ----------------------------------------------------------------------------
// フィールド変数定義

    private const string TAG = "MenuDebugViewController";

    // 各UIの参照　==========================

    // ヘッダーUIのゲームオブジェクト
    [SerializeField]
    private GameObject headerPrefab;
    private ContentsHeaderViewController headerView;

}
