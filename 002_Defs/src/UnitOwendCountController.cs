/*
 * Shows how many of a unit the user owns, or deactivates itself when not active. One of two text
 * prefixes is chosen by whether the count is above zero. The background sliced sprite then takes
 * the label's estimated width and keeps its own height.
 */
using UnityEngine;

public class UnitOwendCountController : MonoBehaviour
{
	private tk2dSlicedSprite bgSprite;
	private tk2dTextMesh label;
	
	void Awake()
	{
		this.bgSprite = this.gameObject.GetComponent<tk2dSlicedSprite>();
		this.label    = this.gameObject.GetComponentInChildren<tk2dTextMesh>();
	}
	
	public void Setup(int mid, bool active)
	{
		if(active == false)
		{
			UnityUtility.Deactive(this.gameObject);
			return;
		}
		
		// 所持数
		int count = UserManager.Instance.User.GetUnitCount(mid);
		
		// オンボンオフ
		this.gameObject.SetActive(true);

		// テキスト生成
		string color = count > 0 ? "^00" : "^02";
		string titleCount = string.Format(color + StringUtility.UNIT_OWNED_COUNT, count);
		this.label.text = titleCount;
		this.label.Commit();
		
		// 背景サイズ調整
		float labelWidth = this.label.GetEstimatedMeshBoundsForString(titleCount).size.x;
		Vector2 dim      = this.bgSprite.dimensions;
		this.bgSprite.dimensions = new Vector2(labelWidth, dim.y);
	}
}
