/*
 * Base behaviour for entries in a trade list. Inspector fields point at child objects, and Awake
 * resolves the tk2d components on three of them so subclasses can write the price, the remaining
 * count and the button background. It also exposes the entry's model and a tradeable flag.
 */
using UnityEngine;

public abstract class CommonTradeListItemController : MonoBehaviour
{
	static readonly string TAG = "CommonTradeListItemController";

	[SerializeField]
	public GameObject buttonObj;
	[SerializeField]
	protected GameObject itemTitleObj;
	[SerializeField]
	protected GameObject itemIconObj;

	[SerializeField]
	protected GameObject priceObj;
	protected tk2dTextMesh price;

	[SerializeField]
	protected GameObject statusIconObj;

	[SerializeField]
	protected GameObject buttonBgObj;
	protected tk2dSlicedSprite buttonBg;

	[SerializeField]
	protected GameObject remainObj;
	protected tk2dTextMesh remain;

	[SerializeField]
	protected GameObject maskObj;

	protected TradeItemModel model;
	public GameObject ItemIconObj { get { return itemIconObj; } }

	public TradeItemModel Model { get { return model; } }

	protected bool isTradeable = true;
	public bool IsTradeable
	{
		set { isTradeable = value; }
		get { return isTradeable; }
	}
	
	/// <summary>
	/// Subclasses that override Awake need to call this base method, or price, remain and buttonBg
	/// stay null.
	/// </summary>
	public virtual void Awake()
	{
		buttonBg = buttonBgObj.GetComponent<tk2dSlicedSprite>();
		// The remaining-count text mesh is looked up on remainObj or any of its children.
		remain = remainObj.GetComponentInChildren<tk2dTextMesh>();
		price = priceObj.GetComponent<tk2dTextMesh>();
	}
}
