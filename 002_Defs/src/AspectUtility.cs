/*
 * Sets the attached Camera's viewport so the picture keeps the target resolution's aspect ratio,
 * centred with bars above and below or at the sides. It runs once in Awake and needs a Camera on
 * the same GameObject.
 */
using UnityEngine;

/// <summary>
/// モバゲー補正対応ユーティリティクラス
/// -----------------
/// このスクリプトをアタッチしたカメラに関して
/// targetAspectに応じたアスペクト比を保つようにする
/// </summary>
public class AspectUtility : MonoBehaviour
{
  /// <summary>起動時処理メソッド</summary>
  void Awake()
  {
    var camera = GetComponent<Camera>();
    camera.rect = calcAspect();
  }

  /// <summary>アスペクト比計算メソッド</summary>
  /// <returns>計算されたカメラの描画領域</returns>
  public Rect calcAspect()
  {
    // 目的のアスペクト比
    float targetAspect = GameManager.Instance.targetResolution.x / GameManager.Instance.targetResolution.y;
    // 現在のアスペクト比
    Vector2 sr = GameManager.Instance.GetScreen();
    float windowAspect = sr.x / sr.y;

    // Example: a 16:9 target (1.78) in a 4:3 window (1.33) gives 0.75, so the rect becomes y 0.125
    // with height 0.75.
    float scaleHeight = windowAspect / targetAspect;

    Rect rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

    // 余白が上下に出る時(レターボックス)
    if(1.0f > scaleHeight)
    {
      rect.x = 0f;
      rect.y = (1f - scaleHeight) / 2f;
      rect.width = 1f;
      rect.height = scaleHeight;
    }
    // 余白が左右に出る時(ピラーボックス)
    else
    {
      float scaleWidth = 1f / scaleHeight;
      rect.x = (1f - scaleWidth) / 2f;
      rect.y = 0f;
      rect.width = scaleWidth;
      rect.height = 1f;
    }

    return rect;
  }
}
