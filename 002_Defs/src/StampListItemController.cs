using UnityEngine;

/// <summary>
/// スタンプ一覧の各アイテム
/// </summary>
public class StampListItemController : MonoBehaviour
{
    /// <summary>
    /// アイコン.
    /// </summary>
    [SerializeField]
    private GameObject iconObj;

    /// <summary>
    /// スプライト.
    /// </summary>
    private tk2dSprite icon;

    /// <summary>
    /// The model.
    /// </summary>
    private MpStampMasterModel model;

    /// <summary>
    /// Gets the model.
    /// </summary>
    /// <value>The model.</value>
    public MpStampMasterModel Model
    {
        get { return this.model; }
    }

    /// <summary>
    /// Setup.
    /// </summary>
    /// <param name="model_">Model.</param>
    /// <param name="spriteCollectionData">Sprite collection data.</param>
    public void Setup(MpStampMasterModel model_, tk2dSpriteCollectionData spriteCollectionData)
    {
        this.model = model_;
        // icon is cached in Awake, so Setup must run after Awake. The sprite name comes from the
        // stamp id.
        this.icon.SetSprite(spriteCollectionData, SpriteNameHelper.Coop.GetStampIcon(this.model.id));
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        this.icon = this.iconObj.GetComponent<tk2dSprite>();
    }
}
