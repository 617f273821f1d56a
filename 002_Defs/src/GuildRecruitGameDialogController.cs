/*
 * Shows a recruit confirmation dialog built around a unit display, with title, explanation and
 * yes/no texts. Setup stores the two callbacks, builds the unit display from the model, name and
 * rank, then sets the texts. ReceivedMessage registers the matching callback on HidEvent so it
 * runs when the dialog hides. Setup must run before any button press, since the callbacks are
 * invoked without a check.
 */
using System;

using UnityEngine;

public class GuildRecruitGameDialogController : UIDialogViewController
{
    const string TAG = "GuildRecruitGameDialogController";

    #region properties

    public GameObject guildRecruitUnitControllerObj;
    private GuildRecruitUnitController guildRecruitController;
	public GameObject titleTextObj;
	private UIShadowTextController titleText;
	public GameObject explainTextObj;
	private tk2dTextMesh explainText;
	public GameObject yesLabelObj;
	private tk2dTextMesh yesLabel;
	public GameObject noLabelObj;
	private tk2dTextMesh noLabel;

    private Action whenYes;
    private Action whenNo;

    #endregion

    #region methods

    void Awake()
    {
        guildRecruitController = guildRecruitUnitControllerObj.GetComponent<GuildRecruitUnitController>();
		titleText = titleTextObj.GetComponent<UIShadowTextController>();
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
        yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
        noLabel = noLabelObj.GetComponent<tk2dTextMesh>();
    }

    protected override void Start()
    {
        base.Start();
    }

    public void Setup(UnitModel _model, string name, string rank, 
                      string title, string explain, string yesLabel, string noLabel, 
                      Action _whenYes, Action _whenNo)
    {
        whenYes = _whenYes;
        whenNo = _whenNo;

        guildRecruitController.Build(_model, name, rank);

        SetTitle(title);
        SetExplain(explain);
        SetYesLabel(yesLabel);
        SetNoLabel(noLabel);

    }

    /// <summary>
    /// The title goes through UIShadowTextController's Text property; the tk2d meshes below need
    /// Commit to rebuild after their text changes.
    /// </summary>
    public void SetTitle(string title)
    {
        titleText.Text = title;
    }

    public void SetExplain(string explain)
    {
        explainText.text = explain;
        explainText.Commit();
    }

    public void SetYesLabel(string label)
    {
        yesLabel.text = label;
        yesLabel.Commit();
    }

    public void SetNoLabel(string label)
    {
        noLabel.text = label;
        noLabel.Commit();
    }

    #endregion

    #region methods
    #region methods

    public override void ReceivedMessage(int index)
    {
        // Only index 1 counts as yes; every other index, including 0, runs whenNo after hiding.
        if (index == 1) {
            HidEvent += (UIDialogViewController source) =>{
                        whenYes();
                    };
            // The callback is registered before the base class handles the button.
            base.ReceivedMessage(1);
        } else {
            HidEvent += (UIDialogViewController source) =>{
                        whenNo();
                    };
            base.ReceivedMessage(index);


        }
    }

    #endregion
    #endregion
}
