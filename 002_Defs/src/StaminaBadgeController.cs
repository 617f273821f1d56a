using UnityEngine;


/// <summary>
/// スタミナ回復可能バッジコントローラ
/// </summary>
public class StaminaBadgeController : MonoBehaviour
{
    /// <summary>
    /// ホーム通知.
    /// </summary>
    [SerializeField]
    private HomeNotificationController homeNotification;

    /// <summary>
    /// ユートピア缶バッジ.
    /// </summary>
    [SerializeField]
    private UtopiaBadgeController utopiaBadge;

    /// <summary>
    /// オリジナル座標.
    /// </summary>
    private Vector3 originalPos;

    /// <summary>
    /// メニューマネージャー.
    /// </summary>
    private MenuManager menuManager;

    /// <summary>
    /// スプライトレンダラー.
    /// </summary>
    private Renderer spriteRenderer;

    /// <summary>
    /// Raises the awake event.
    /// </summary>
    private void Awake()
    {
        // The position is captured in Awake, before Update moves the badge, so every shift starts
        // from the authored spot rather than piling up frame after frame.
        this.originalPos = transform.localPosition;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Start()
    {
        this.menuManager = MenuManager.Instance;
        this.spriteRenderer = GetComponent<Renderer>();
        // The badge stays hidden until Update finds a menu manager and a recoverable stamina
        // bonus.
        this.spriteRenderer.enabled = false;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
        if (this.menuManager == null)
        {
            return;
        }

        this.spriteRenderer.enabled = this.menuManager.LoginBonusStaminaRecoverable(true);
        if (spriteRenderer.enabled)
        {
            var pos = this.originalPos;
            if (this.homeNotification.Visible || this.utopiaBadge.Visible)
            {
                // This shifts the badge 60 units toward the centre on whichever side it sits. For
                // example, x = 200 gives 140 and x = -200 gives -140. If originalPos.x is 0, this
                // divides zero by zero and the result is NaN.
                pos.x -= 60.0f * this.originalPos.x / Mathf.Abs(this.originalPos.x);
            }
            transform.localPosition = pos;
        }
    }
}
