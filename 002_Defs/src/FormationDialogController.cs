/*
 * Hosts the formation editor inside a dialog. Setup stores a callback, ReceivedMessage arranges
 * for it to run when the dialog is hidden, and AssetBundleCallback asks the editor to build any
 * unit animations still missing. Start sets the fixed title, explanation and button texts.
 */
using UnityEngine;

public class FormationDialogController : UIDialogViewController
{
    private const string TAG = "FormationDialogController";
    public GameObject formationEditObj;
    private FormationEditController formationEdit;
    [SerializeField]
    private TextLabel textLabel;
    private System.Action whenEnd;

    private void Awake()
    {
        formationEdit = formationEditObj.GetComponent<FormationEditController>();
    }

    protected override void Start()
    {
        base.Start();
        textLabel.Setup();
    }

    #region Setup 関数

    /// <summary>
    /// セットアップ.
    /// </summary>
    /// <param name="_whenEnd">When end.</param>
    public void Setup(System.Action _whenEnd)
    {
        whenEnd = _whenEnd;
    }

    #endregion

    public override void ReceivedMessage(int index)
    {
        // The handler is attached before the base call, so it is already registered if that call
        // hides the dialog. A null whenEnd is skipped.
        HidEvent += delegate (UIDialogViewController source)
        {
            if (whenEnd != null)
            {
                whenEnd();
            }
        };

        base.ReceivedMessage(index);

    }

    public void AssetBundleCallback()
    {
        if (formationEdit != null)
        {
            // CreateUnitAnim leaves slots whose animation already matches their unit alone, so
            // repeated calls only fill slots that are still empty or have changed.
            formationEdit.CreateUnitAnim();
        }
    }

    [System.Serializable]
    private class TextLabel
    {
        [SerializeField]
        public tk2dTextMesh title;
        [SerializeField]
        public tk2dTextMesh explain;
        [SerializeField]
        public tk2dTextMesh button;
        public void Setup()
        {
            UnityUtility.SetText(title, StringUtility.Dialogs.FormationDialog.TITLE);
            UnityUtility.SetText(explain, StringUtility.Dialogs.FormationDialog.EXPLAIN);
            UnityUtility.SetText(button, StringUtility.ALTER);
        }
    }

}
