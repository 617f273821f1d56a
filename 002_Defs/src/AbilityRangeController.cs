using UnityEngine;

/// <summary>
/// 敵の能力表示コントローラー
/// </summary>
public class AbilityRangeController : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Show and Hide have empty bodies, so calls to them change nothing.
    /// </summary>
    public void Show()
    { }

    public void Hide()
    { }
}
