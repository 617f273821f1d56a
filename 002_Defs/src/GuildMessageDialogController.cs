/*
 * Lets the player build a guild message from fixed phrases shown a page at a time. messageList
 * holds the chosen phrase IDs in order, and messageLabel shows the joined text. Phrase buttons
 * append a phrase; the No button removes the last phrase, or cancels when nothing is chosen; Yes
 * hands back the IDs as an array once the dialog has hidden. Setup must be called after Awake,
 * since it uses the cached components and resets the list, page and buttons.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ギルドメッセージ選択ダイアログ
/// </summary>
public class GuildMessageDialogController : UIDialogViewController
{
	private const string TAG = "GuildMessageDialogController";

	/// <summary>
	/// Serializable so the inspector can assign its two text meshes; Start fills them with the
	/// fixed dialog title and explanation.
	/// </summary>
	[Serializable]
	private class TextLabel
	{
		[SerializeField]public tk2dTextMesh title = null;
		[SerializeField]public tk2dTextMesh explain = null;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.GuildMessageDialog.TITLE);
			UnityUtility.SetText(explain, StringUtility.Dialogs.GuildMessageDialog.EXPLAIN);
		}
	}
	[SerializeField]private TextLabel textLabel = null;

	public GameObject yesLabelObj;
	private tk2dTextMesh yesLabel;
	public GameObject yesButtonObj;
	private tk2dUIButton yesButton;

	public GameObject noLabelObj;
	private tk2dTextMesh noLabel;

	public GameObject messageLabelObj;
	private tk2dTextMesh messageLabel;

	public GameObject[] messageButtonObjs;
	private tk2dUIButton[] messageButtons;
	public GameObject[] messageButtonLabelObjs;
	private tk2dTextMesh[] messageButtonLabels;

	public GameObject prevButtonObj;
	private tk2dUIButton prevButton;
	public GameObject nextButtonObj;
	private tk2dUIButton nextButton;

	public GameObject[] pageIndexObjs;
	private tk2dTextMesh[] pageIndex;

    private System.Action<int[]> whenYes;
    private System.Action whenCanceled;

    private LinkedList<int> messageList = new LinkedList<int>();

    private int page;

    void Awake()
    {
        yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
        yesButton = yesButtonObj.GetComponent<tk2dUIButton>();

        noLabel = noLabelObj.GetComponent<tk2dTextMesh>();

        messageLabel = messageLabelObj.GetComponent<tk2dTextMesh>();

        // RefreshMessageButtons walks messageButtonLabels by index and also reads
        // messageButtonObjs and messageButtons, so the three inspector arrays need the same
        // length.
        messageButtons = new tk2dUIButton[messageButtonObjs.Length];
        for (int i = 0; i < messageButtons.Length; ++i) {
            messageButtons[i] = messageButtonObjs[i].GetComponent<tk2dUIButton>();
        }
        messageButtonLabels = new tk2dTextMesh[messageButtonLabelObjs.Length];
        for (int i = 0; i < messageButtonLabels.Length; ++i) {
            messageButtonLabels[i] = messageButtonLabelObjs[i].GetComponent<tk2dTextMesh>();
        }

        pageIndex = new tk2dTextMesh[pageIndexObjs.Length];
        for (int i = 0; i < pageIndexObjs.Length; ++i) {
            pageIndex[i] = pageIndexObjs[i].GetComponent<tk2dTextMesh>();
        }
        prevButton = prevButtonObj.GetComponent<tk2dUIButton>();
        nextButton = nextButtonObj.GetComponent<tk2dUIButton>();
    }

	protected override void Start()
	{
		base.Start();
		
		textLabel.Setup();
	}

    public void Setup(int[] message, string yesButtonLabel, System.Action<int[]> _whenYes, System.Action _whenCanceled)
    {
        whenYes = _whenYes;
        whenCanceled = _whenCanceled;

        yesLabel.text = yesButtonLabel;
        yesLabel.Commit();

        noLabel.text = StringUtility.CLEAR;
        noLabel.Commit();

        messageList.Clear();
        foreach (int m in message) {
            
            // Zero entries are skipped, since phrase IDs built in ButtonMessage start at 1.
            if (m != 0) {
                messageList.AddLast(m);
            }
        }

        messageLabel.text = GameUtility.MakeGuildMessage(messageList);
        messageLabel.Commit();

        // Always opens on the first page; SetPage also refreshes the phrase buttons.
        SetPage(0);

        RefreshMainButtons();
    }

    public override void ReceivedMessage(int index)
    {
        if (index == 0) {
            // With phrases chosen, No removes only the last one, rebuilds the label from the
            // remaining IDs and keeps the dialog open. With none chosen, it falls through to the
            // base handling and cancels.
            if (0 < messageList.Count) {
                messageList.RemoveLast();

                messageLabel.text = GameUtility.MakeGuildMessage(messageList);
                messageLabel.Commit();

                RefreshButtons();
            }else {
                base.ReceivedMessage(index);

                HidEvent += (UIDialogViewController source) =>
                {
                    if (whenCanceled != null) {
						whenCanceled();
                    }
                };
            }
        }else if (index == 1) {
            base.ReceivedMessage(index);

            HidEvent += (UIDialogViewController source) =>
                {
			        if (whenYes != null) {
                        // The IDs are copied when the hide event fires, so the array reflects the
                        // list at that moment.
                        int[] message = new int[messageList.Count];
                        messageList.CopyTo(message, 0);
				        whenYes(message);
			        }
		        };
        }else {
			base.ReceivedMessage(index);
		}
    }

    private bool IsValidName(string name)
    {
        return !string.IsNullOrEmpty(name);
    }

    private void ButtonMessage(int index)
    {
        // Phrase IDs are 1-based across pages: with 6 buttons per page, page 1 and button index 2
        // give 6 × 1 + 2 + 1 = 9.
        messageList.AddLast(messageButtons.Length * page + index + 1);

        string[] messages = GameUtility.GetGuildMessages(page);
        // Here the phrase text is appended to the label directly rather than rebuilt from
        // messageList.
        SetMessage(messageLabel.text + messages[index]);

        RefreshButtons();
    }

    private void NextMessage(int index)
    {
        SetPage(page + 1);
    }

    private void PrevMessage(int index)
    {
        SetPage(page - 1);
    }

    private void SetPage(int _page)
    {
        page = _page;

        for (int i = 0; i < pageIndexObjs.Length; ++i) {
            
            if (i == page) {
                pageIndex[i].color = new Color32(254, 222, 43, 255);
            }else {
                pageIndex[i].color = new Color32(115, 86, 52, 255);
            }
            pageIndex[i].Commit();
        }

        // The page count is the number of page indicator objects; prev is disabled on page 0 and
        // next on the last indicator.
        prevButton.Disable = page == 0;
        nextButton.Disable = page == pageIndexObjs.Length - 1;

        RefreshMessageButtons();
    }

    private void RefreshButtons()
    {
        RefreshMainButtons();
        RefreshMessageButtons();
    }

    private void RefreshMainButtons()
    {
        var length = messageLabel.text.Length;

        // An empty label disables Yes and turns No into a back button, matching ReceivedMessage,
        // where No cancels only when nothing is chosen.
        yesButton.Disable = length == 0;

        if (length == 0) {
            noLabel.text = StringUtility.BACK;
        }else {
            noLabel.text = StringUtility.CLEAR;
        }
        noLabel.Commit();
    }

    private void RefreshMessageButtons()
    {
        var messages = GameUtility.GetGuildMessages(page);
        var length = messageLabel.text.Length;
        var maxLength = messageLabel.maxChars;

        for (int i = 0; i < messageButtonLabels.Length; ++i) {
            // Slots beyond the page's phrase list, or with an empty phrase, are hidden.
            if (i < messages.Length && !string.IsNullOrEmpty(messages[i])) {
                messageButtonObjs[i].SetActive(true);
                messageButtonLabels[i].text = messages[i];
                messageButtonLabels[i].Commit();
                // A phrase is disabled if appending it would exceed the label's maxChars. With 20
                // characters shown, an 8-character phrase and maxChars 25, 28 > 25 disables it.
                messageButtons[i].Disable = length + messages[i].Length > maxLength;
            }else {
                messageButtonObjs[i].SetActive(false);
            }
        }
    }

    private void SetMessage(string msg)
    {
        messageLabel.text = msg;
        messageLabel.Commit();
    }
}
