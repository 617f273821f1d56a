/*
 * Fills a fixed guild stance dialog when it starts: the title, then one text per button and
 * explanation object, taken in index order from the StringUtility arrays. Those arrays need at
 * least as many entries as there are objects.
 */
using UnityEngine;

public class GuildPolicyDialogController : UIDialogViewController
{
    #region properties

    public GameObject titleLabelObj;
    private tk2dTextMesh titleLabel;
    public GameObject[] buttonLabelObjs;
    public GameObject[] explainLabelObjs;

    #endregion

    #region methods

    void Awake()
    {
        titleLabel = titleLabelObj.GetComponent<tk2dTextMesh>();
    }

    protected override void Start()
    {
        base.Start();

        titleLabel.text = StringUtility.GUILD_STANCE_DIALOG_TITLE;
        titleLabel.Commit();

        for (int i = 0; i < buttonLabelObjs.Length; ++i) {
            tk2dTextMesh tm = buttonLabelObjs[i].GetComponent<tk2dTextMesh>();
            // Entry i of the array labels object i.
            tm.text = StringUtility.GUILD_STANCE_DIALOG_BUTTONS[i];
            tm.Commit();
        }


        for (int i = 0; i < explainLabelObjs.Length; ++i) {
            tk2dTextMesh tm = explainLabelObjs[i].GetComponent<tk2dTextMesh>();
            tm.text = StringUtility.GUILD_STANCE_DIALOG_EXPLAINS[i];
            tm.Commit();
        }
    }

    #endregion
}
