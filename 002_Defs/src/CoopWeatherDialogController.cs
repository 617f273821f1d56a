/*
 * Describes the current co-op weather and, when there is one, the next weather. Setup fills the
 * template explain panel for the current weather and clones it 150 units lower for the next one.
 * It then grows the dialog by 130 through the elastic controller that Awake caches.
 */
using UnityEngine;

public class CoopWeatherDialogController : UIDialogViewController
{

    [SerializeField]
    private UIShadowTextController titleLabel;

    [SerializeField]
    private CoopWeatherExplainController weatherExplain;

    private UIElasticController elasticCtr;





    public void Setup(int currentWeatherId, int nextWeatherId)
    {
        weatherExplain.Setup(currentWeatherId, true);

        // A next id of 0 shows only the current weather.
        if (nextWeatherId != 0)
        {
            GameObject obj = GameObject.Instantiate(weatherExplain.gameObject) as GameObject;
            var next = obj.GetComponent<CoopWeatherExplainController>();
            next.Setup(nextWeatherId, false);
            obj.transform.parent = weatherExplain.transform.parent;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = weatherExplain.transform.localPosition;
            obj.transform.AddLocalPositionY(-150f);

            elasticCtr.AddY(130f);
        }
    }

    protected override void Start()
    {
        base.Start();
        UnityUtility.SetText(titleLabel, StringUtility.Dialogs.CoopWeatherDialog.Title);

    }

    private void Awake()
    {
        elasticCtr = gameObject.GetComponent<UIElasticController>();
    }
}
