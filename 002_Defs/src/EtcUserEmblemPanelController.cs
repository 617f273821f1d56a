/*
 * Draws one emblem cell, used both in the scrolling emblem list and as the icon in the explanation
 * area. Setup chooses one of three kinds: no model gives Clear, and a model gives Acquired or
 * Unacquired depending on the acquired flag. It then draws a frame sprite or the emblem's own
 * sprite. The Selected, Decked and IsNew states are shown by turning child objects on or off, and
 * the view controller reads and writes them as the panel's state. Awake must run before Setup,
 * because it captures the collection that the frame sprites come from.
 */
using UnityEngine;
using UnityEngine.UI;

public class EtcUserEmblemPanelController : MonoBehaviour
{
  private UserEmblemMasterModel model;
  /// <summary>
  /// Set only by Setup, and stays at its default until Setup runs.
  /// </summary>
  private EtcUserEmblemPanelController.Kind kind;
  [SerializeField]
  private tk2dSprite iconSprite;
  /// <summary>
  /// Captured in Awake, before any SetSprite call swaps in the emblem collection, so a panel reused
  /// for an Acquired emblem can still find the frame sprites later.
  /// </summary>
  private tk2dSpriteCollectionData iconDefSpriteData;
  [SerializeField]
  private GameObject selectIcon;
  [SerializeField]
  private GameObject newIcon;
  [SerializeField]
  private GameObject decked;
  private bool isNew;

  public UserEmblemMasterModel Model
  {
    get
    {
      return this.model;
    }
  }

  public int Id
  {
    get
    {
      // 0 marks the Clear cell, and the view controller treats 0 as "no emblem".
      if (this.model == null)
        return 0;
      return this.model.id;
    }
  }

  public EtcUserEmblemPanelController.Kind GetKind()
  {
    return this.kind;
  }

  public bool Decked
  {
    get
    {
      // The decked state lives only in this object's active flag, so the object must be assigned.
      return this.decked.activeSelf;
    }
    set
    {
      this.decked.SetActive(value);
    }
  }

  public bool Selected
  {
    get
    {
      if (this.selectIcon == null)
        return false;
      return this.selectIcon.activeSelf;
    }
    set
    {
      // Does nothing when the state is unchanged, and a missing selectIcon makes the panel
      // permanently unselected.
      if (this.selectIcon == null || this.selectIcon.activeSelf == value)
        return;
      UnityUtility.Active(this.selectIcon, value);
    }
  }

  public bool IsNew
  {
    get
    {
      return this.isNew;
    }
    set
    {
      this.isNew = value;
      // The marker follows the flag immediately.
      UnityUtility.Active(this.newIcon, this.isNew);
    }
  }

  private void Awake()
  {
    if (this.selectIcon != null)
      UnityUtility.Deactive(this.selectIcon);
    this.iconDefSpriteData = this.iconSprite.Collection;
    // isNew defaults to false, so the marker starts hidden unless IsNew was set before Awake.
    if (this.isNew)
      return;
    UnityUtility.Deactive(this.newIcon);
  }

  private void Start()
  {
  }

  private void Update()
  {
  }

  public void Dispose()
  {
    this.model = null;
    // With the model gone, Id reads 0.
    this.Selected = false;
  }

  public void Setup(UserEmblemMasterModel _model, bool acquired = false)
  {
    this.model = _model;
    // Example: Setup(null) gives Clear, Setup(m) gives Unacquired even though a model is present,
    // and Setup(m, true) gives Acquired.
    if (_model == null)
      this.kind = EtcUserEmblemPanelController.Kind.Clear;
    else
      this.kind = !acquired ? EtcUserEmblemPanelController.Kind.Unacquired : EtcUserEmblemPanelController.Kind.Acquired;
    UnityUtility.Active(this.iconSprite.gameObject);
    switch (this.kind)
    {
      case EtcUserEmblemPanelController.Kind.Clear:
        this.iconSprite.SetSprite(this.iconDefSpriteData, "meu_frame04");
        break;
      case EtcUserEmblemPanelController.Kind.Unacquired:
        this.iconSprite.SetSprite(this.iconDefSpriteData, "meu_frame02");
        break;
      case EtcUserEmblemPanelController.Kind.Acquired:
        // Reached only with a non-null model, because Acquired is chosen only when _model is set.
        tk2dSpriteCollectionData collectionData = CommonFactory.Instance.GetEmblemIcon(1);
        this.iconSprite.SetSprite(collectionData, this.model.SpriteName);
        break;
    }
    // Reset on every Setup, so earlier tinting does not carry over.
    this.iconSprite.color = Color.white;
  }

  public enum Kind
  {
    Clear,
    Unacquired,
    Acquired,
  }
}
