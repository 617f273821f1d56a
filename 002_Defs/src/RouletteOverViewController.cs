/*
 * Overlay view that sizes a mask sprite to the screen on Start. Play boots the RouletteController
 * on rouletteObj and passes on the caller's callback. Hided does nothing.
 */
using UnityEngine;

/// <summary>
/// ルーレットビューを停止を行わずに、ルーレットを開始するビューコントローラ
/// </summary>
public class RouletteOverViewController : MonoBehaviour, IOverlayView {

  public GameObject rouletteObj;

  public GameObject mask;

  /// Use this for initialization
  void Start() {
    tk2dSlicedSprite slicedSprite = mask.GetComponent<tk2dSlicedSprite>();
    slicedSprite.dimensions = new Vector2(GameManager.Instance.GetScreen().x, GameManager.Instance.GetScreen().y);
  }

  // Update is called once per frame
  void Update() {
  }

  public void Play( System.Action callback ) {
    RouletteController roulette = rouletteObj.GetComponent<RouletteController>();
    roulette.Boot( callback );
  }

  public void Hided() {
  }
}
