/*
 * Runs a single-line text input dialog whose Yes button stays disabled until the submitted text
 * passes a check. Either setup method sets the labels, opens the input field once the dialog has
 * been shown, and disables Yes again whenever the field opens; each submit trims the text into
 * inputText. ReceivedMessage registers the cancel or submit callback on HidEvent before the base
 * class handles the button, so callers receive inputText only when the hide event fires.
 */
using System;

using UnityEngine;

public class GuildNameDialogController : UIDialogViewController
{
    const string TAG = "GuildNameDialogController";

    #region define

    private Action<string> whenSubmit;
    private Action whenCanceled;
    private Func<string, bool> textChecker;
    /// <summary>
    /// Trimmed text from the last submit, passed to whenSubmit and exposed through InputText.
    /// </summary>
    private string inputText = string.Empty;

    public string InputText { get { return inputText; } }

    #endregion

    #region methods

    private void OnDisable()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDestroy()
    {
    }

    #endregion
    #region methods
    public GameObject titleLabelObj;
	private UIShadowTextController titleLabel;
	public GameObject explainLabelObj;
	private tk2dTextMesh explainLabel;
	public GameObject yesLabelObj;
	private tk2dTextMesh yesLabel;
	public GameObject yesButtonObj;
	private tk2dUIButton yesButton;
	public GameObject noLabelObj;
	private tk2dTextMesh noLabel;
	public GameObject inputLabelObj;
	private UITextLabel inputLabel;
    void Awake()
    {
        titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
        explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
        yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
        yesButton = yesButtonObj.GetComponent<tk2dUIButton>();
        noLabel = noLabelObj.GetComponent<tk2dTextMesh>();
        inputLabel = inputLabelObj.GetComponent<UITextLabel>();
    }

    protected override void Start()
    {
        base.Start();

    }

    public void SetupGuildName(string title, string explain, string _yesLabel, string _noLabel, Camera viewCamera)
    {
        titleLabel.Text = title;

        explainLabel.text = explain;
        explainLabel.Commit();

        yesLabel.text = _yesLabel;
        yesLabel.Commit();
        // Yes starts disabled and is only enabled by a submit whose text is non-empty.
        yesButton.Disable = true;

        noLabel.text = _noLabel;
        noLabel.Commit();

        inputLabel.viewCamera = viewCamera;
        inputLabel.onSubmit = (string str) =>
        {
            inputText = GameUtility.TrimString(str);
            inputLabel.Text = inputText;
            if (IsValidName(str)) {
                yesButton.Disable = false;
            } else {
                yesButton.Disable = true;
            }
        };

        ShowedEvent += delegate
        {
			inputLabel.Open();
        };
        // Reopening the field disables Yes, so the user must submit again before confirming.
        inputLabel.onOpen = delegate
        {
            yesButton.Disable = true;
        };
    }

    public void SetupInput(string title, string explain, string _yesLabel, string _noLabel, 
                            Camera viewCamera,  Action<string> _whenSubmit, Action _whenCanceled,
                            Func<string, bool> _textChecker = null)
    {
        titleLabel.Text = title;

        explainLabel.text = explain;
        explainLabel.Commit();

        yesLabel.text = _yesLabel;
        yesLabel.Commit();
        yesButton.Disable = true;

        noLabel.text = _noLabel;
        noLabel.Commit();

        inputLabel.viewCamera = viewCamera;
        inputLabel.onSubmit = (string str) =>
        {
            inputText = GameUtility.TrimString(str);
            inputLabel.Text = inputText;

            // textChecker is read when the submit happens, so the assignment further down still
            // applies. The check gets the string as submitted, while inputText holds the trimmed
            // form.
            if (textChecker != null) {
                if (textChecker(str)) {
                    yesButton.Disable = false;
                } else {
                    yesButton.Disable = true;
                }
            } else {
                yesButton.Disable = false;
            }
        };

        whenSubmit = _whenSubmit;
        whenCanceled = _whenCanceled;

        // Without a custom checker, any non-empty string is accepted.
        if (_textChecker != null) {
            textChecker = _textChecker;
        } else {
            textChecker = IsValidName;
        }

        ShowedEvent += delegate
        {
			inputLabel.Open();
        };
        inputLabel.onOpen = delegate
        {
            yesButton.Disable = true;
        };
    }

    #endregion
    #region methods

    public override void ReceivedMessage(int index)
    {
        // Index 0 cancels: it registers whenCanceled and closes the input field. Index 1 registers
        // whenSubmit with the trimmed text. Both are registered before base.ReceivedMessage
        // processes the button.
        if (index == 0) {
            HidEvent += (UIDialogViewController source) =>
            {
			    if (whenCanceled != null) {
				    whenCanceled();
			    }
		    };
            inputLabel.Close();
        }else if (index == 1) {
            HidEvent += (UIDialogViewController source) =>
            {
			    if (whenSubmit != null) {
				    whenSubmit(inputText);
			    }
		    };
        }

        base.ReceivedMessage(index);
    }

    private bool IsValidName(string name)
    {
        return !string.IsNullOrEmpty(name);
    }

    #endregion
}
