/*
 * Holds one fixed deck slot, identified by an emblem id. SetIcon looks the id up in the master
 * emblem dictionary and either shows that emblem's sprite or hides the icon when the id is not
 * found. Selected toggles the select sprite. Update pulses that sprite's alpha from the selectRad
 * phase, which restarts at 0 each time the slot is selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EtcUserEmblemSlotController : MonoBehaviour
{
  /// <summary>
  /// Set in the inspector; the view controller uses it as this slot's position in its slots array,
  /// so it must match that order.
  /// </summary>
  [SerializeField]
  private int index;
  [SerializeField]
  private tk2dSprite iconSprite;
  [SerializeField]
  private tk2dSprite selectSprite;
  private UserEmblemMasterModel model;
  /// <summary>
  /// Phase passed by ref to MenuUtility.SelectItemAlphaUpdater each frame to produce the alpha.
  /// </summary>
  private float selectRad;

  public int Index
  {
    get
    {
      return this.index;
    }
  }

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
      // 0 means the slot is empty.
      if (this.model == null)
        return 0;
      return this.model.id;
    }
  }

  public bool Selected
  {
    get
    {
      if (this.selectSprite == null)
        return false;
      return this.selectSprite.gameObject.activeSelf;
    }
    set
    {
      if (this.selectSprite == null || this.selectSprite.gameObject.activeSelf == value)
        return;
      UnityUtility.Active(this.selectSprite.gameObject, value);
      // Reset only when the slot becomes selected, not when it is deselected.
      if (!this.selectSprite.gameObject.activeSelf)
        return;
      this.selectRad = 0.0f;
    }
  }

  private void Awake()
  {
    // The icon stays hidden until SetIcon finds a model.
    UnityUtility.Deactive(this.iconSprite.gameObject);
  }

  private void Start()
  {
    this.Selected = false;
  }

  private void Update()
  {
    // Animates only while the select sprite is visible.
    if (this.selectSprite == null || !this.selectSprite.gameObject.activeSelf)
      return;
    Color color = this.selectSprite.color;
    color.a = MenuUtility.SelectItemAlphaUpdater(ref this.selectRad);
    this.selectSprite.color = color;
  }

  public void SetIcon(int _id)
  {
    // An id missing from the dictionary yields the null default, so the slot shows empty and its
    // Id reads 0.
    this.model = UnityUtility.GetValue<int, UserEmblemMasterModel>(MasterManager.Instance.UserEmblemDictionary, _id, null);
    if (this.model == null)
    {
      UnityUtility.Deactive(this.iconSprite.gameObject);
    }
    else
    {
      UnityUtility.Active(this.iconSprite.gameObject);
      tk2dSpriteCollectionData collectionData = CommonFactory.Instance.GetEmblemIcon(1);
      this.iconSprite.SetSprite(collectionData, this.model.SpriteName);
    }
  }

  public void Clear()
  {
    this.model = null;
    UnityUtility.Deactive(this.iconSprite.gameObject);
  }
}
