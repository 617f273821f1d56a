/*
 * Draws a unit card from a UnitModel. Awake caches the face, attribute and frame sprites, and
 * Build sets the face icon passing isAwakenDashUnit, the frame from the unit's Master data, and
 * the attribute sprite.
 */
using UnityEngine;

public class GuildUnitCardController : MonoBehaviour
{
	public GameObject faceObj;
	private tk2dCustomSprite faceSprite;

	public GameObject attrObj;
	private tk2dCustomSprite attrSprite;
	public GameObject frameObj;
	private tk2dCustomSprite frameSprite;

	void Awake()
	{
		faceSprite = faceObj.GetComponent<tk2dCustomSprite>();
		attrSprite = attrObj.GetComponent<tk2dCustomSprite>();
		frameSprite = frameObj.GetComponent<tk2dCustomSprite>();
	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void Build(UnitModel model)
	{
		model.SetUnitIcon(faceSprite, model.isAwakenDashUnit);
		UnitUtility.SetFrame(frameSprite, model.Master);
		model.SetAttr(attrSprite);
	}

	public delegate void GuildUnitCardHandler();
	public void Show(GuildUnitCardHandler m)
	{
	}
}
