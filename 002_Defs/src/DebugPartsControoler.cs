/*
 * Hides its own object whenever debug parts are turned off, checking in both Start and Update.
 * Once each frame's updates are done, it shifts the shared debug trigger bits. Show hides or shows
 * the debug buttons under one root.
 */
using UnityEngine;

public class DebugPartsControoler : MonoBehaviour {
  public GameObject dbgPartsBtnRoot;

  void Start() {
    if (GameManager.Instance.EnableDebugParts == false) {
      UnityUtility.Deactive(gameObject);
    }
  }

  void Update() {
    if (GameManager.Instance.EnableDebugParts == false) {
      UnityUtility.Deactive(gameObject);
    }
  }

  // 全部が処理された状態でないと、正常に動かない.
  public void LateUpdate() {
    ForDbgerController.SaveTriggerBit();
  }

  /// <summary>
  /// Show(false) hides every child except the one named "DbgPartsOnOff", so the toggle stays
  /// reachable. Show(true) activates all children.
  /// </summary>
  public void Show( bool bOnOff ) {
    for( int i = 0; i < dbgPartsBtnRoot.transform.childCount; ++i ) {
      GameObject wkBtn = dbgPartsBtnRoot.transform.GetChild( i ).gameObject;
      if (wkBtn != null) {
        if (bOnOff != false) {
          UnityUtility.Active( wkBtn );
        } else {
          if (wkBtn.name == "DbgPartsOnOff") {
            UnityUtility.Active( wkBtn );
          } else {
            UnityUtility.Deactive( wkBtn );
          }
        }
      }
    }
  }
}
