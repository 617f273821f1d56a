using System;
using UnityEngine;

/// <summary>
/// カメラを使って 指で押したか
/// </summary>
public class TouchingButtonController : MonoBehaviour
{
    [SerializeField]
    private BoxCollider hitbox;

    /// <summary>
    /// 平面実装前に使っていた タッチ中判定と同時にOnActionを呼びます。
    /// ここを使うと他の実装と共用できなくなるかも知れないので注意。
    /// </summary>
    /// <returns><c>true</c>, if update was oned, <c>false</c> otherwise.</returns>
    /// <param name="viewCamera">この下の Plane system の Camera。TopViewのカメラ</param>
    /// <param name="onActive">タッチ検知時に呼ぶ処理</param>
    public bool OnUpdate(Camera viewCamera, Action onActive)
    {
        // An inactive object never reports a touch, even if its collider would still be hit.
        if (!this.gameObject.activeSelf)
        {
            return false;
        }

        if (TouchUtility.IsTouching())
        {
            //当たり判定を持つObjectが、このCameraの描画対象であるかをレイヤーマスクで確認している。
            if ((1 << this.gameObject.layer & viewCamera.cullingMask) == 0)
            {
                //このカメラの描画対象でないなら、この先の判定は取れない
                return false;
            }

            var ray = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
            RaycastHit hit;
            // A very long ray length means any hit along the view is counted, whatever its depth.
            if (hitbox.Raycast(ray, out hit, 100000000.0f))
            {
                if (onActive != null)
                {
                    onActive();
                }
                return true;
            }
        }

        return false;
    }
}
