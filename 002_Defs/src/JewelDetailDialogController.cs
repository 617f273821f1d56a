/*
 * Shows a jewel's name, its owned count capped at JewelModel.CountMaxInView, a close label and
 * optional detail text. When detail text exists, the elastic frame's Y offset is set to the text's
 * measured height plus 4, so Awake must cache that controller before Setup runs.
 */
using UnityEngine;

public class JewelDetailDialogController : UIDialogViewController
{
	[SerializeField]
	private UIShadowTextController titleLabel;

	[SerializeField]
	private tk2dTextMesh frameTitleLabel;

	[SerializeField]
	private tk2dTextMesh frameBodyLabel;

	[SerializeField]
	private tk2dTextMesh bodyLabel;

	[SerializeField]
	private tk2dTextMesh buttonLabel;

	UIElasticController elasticCtrl;
	
	public void Setup(JewelModel jewelModel)
	{
		string titleStr = string.Format(StringUtility.Menu.Jewels.NameTemplate, jewelModel.Name);
		UnityUtility.SetText(titleLabel, titleStr);

		UnityUtility.SetText(frameTitleLabel, StringUtility.Menu.Jewels.OwnedCountTitle);
		UnityUtility.SetText(frameBodyLabel, string.Format(StringUtility.Menu.Jewels.OwnedCountBody, Mathf.Min(jewelModel.cnt, JewelModel.CountMaxInView)));

		UnityUtility.SetText(buttonLabel, StringUtility.CLOSE);

		string detailText = jewelModel.DetailText;
		if (!string.IsNullOrEmpty(detailText))
		{
			UnityUtility.SetText(bodyLabel, detailText);
			Vector2 size = bodyLabel.GetCustomMeshDimensionsForString(bodyLabel.text);
			float height = Mathf.Abs(size.y);
			elasticCtrl.SetOffsetY(height + 4.0f);
		}
	}

	void Awake()
	{
		elasticCtrl = GetComponent<UIElasticController>();
	}
}
