/*
 * Fills one weather panel with a current or next heading, the weather icon, and a body built from
 * the weather master's two target attributes and their damage ratios.
 */
using UnityEngine;

public class CoopWeatherExplainController : MonoBehaviour
{

    [SerializeField]
    private tk2dTextMesh titleLabel;

    [SerializeField]
    private tk2dTextMesh bodyLabel;

    [SerializeField]
    private tk2dSprite iconSprite;

    public void Setup( int weatherId, bool isCurrent)
    {
        UnityUtility.SetText(titleLabel, (isCurrent ? StringUtility.Dialogs.CoopWeatherDialog.ExplainTitle : StringUtility.Dialogs.CoopWeatherDialog.ExplainTitle2));

        var atlas = MpFactory.Instance.GetWeatherIcon();
        iconSprite.SetSprite(atlas, SpriteNameHelper.Coop.GetWeatherIcon(weatherId));

        var weatherModel = MasterManager.Instance.GetMpWeatherModel(weatherId);
        string body = null;
        // A zero first target shows the no-effect text and ignores the second target.
        if (weatherModel.target_1 == 0)
        {
            body = StringUtility.Dialogs.CoopWeatherDialog.NoEffect;
        }
        else
        {
            // Damage ratios are scaled by 0.01 before formatting, so a stored 150 is passed as
            // 1.5.
            body = string.Format(StringUtility.Dialogs.CoopWeatherDialog.Body,
                                 GameUtility.GetAttrString((int)MenuUtility.AttrFlagToAttr(weatherModel.target_1)),
                                 0.01f * (float)weatherModel.damage_ratio_1,
                                 GameUtility.GetAttrString((int)MenuUtility.AttrFlagToAttr(weatherModel.target_2)),
                                 0.01f * (float)weatherModel.damage_ratio_2);
        }
        UnityUtility.SetText(bodyLabel, body);
    }
}
