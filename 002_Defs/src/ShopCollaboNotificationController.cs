/*
 * Specializes the common menu notification for the shop collaboration period. Awake sets
 * CollaboType after the base setup, and another event counts as present whenever anotherRenderer
 * is enabled.
 */
using UnityEngine;

public class ShopCollaboNotificationController : CommonMenuNotificationController
{

    #region UnityScriptInterface
    [SerializeField]
    private Renderer anotherRenderer;
    #endregion

    #region UnityMonoBehaviourCallBack

    protected override void Awake()
    {
        base.Awake();
        CollaboType = CollaboPeriodType.Shop;
    }

    #endregion
    protected override bool HasAnotherEvent()
    {
        return anotherRenderer.enabled;
    }

}
