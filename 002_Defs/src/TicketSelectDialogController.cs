/*
 * Sizes and fills a bet selection dialog: one button per ticket bet amount, a bet-stone option
 * outside BP fever, and a back button. Setup, which relies on the components Awake caches, counts
 * the rows to show. It pulls the top and bottom anchors inward and shrinks the background and
 * window to fit. It then labels each visible button, stores its bet in the button's Index, and
 * disables bets larger than the owned tickets.
 */
using UnityEngine;

public class TicketSelectDialogController : UIDialogViewController
{
    public GameObject topAnchor;
    public GameObject bottomAnchor;
    public GameObject bgObj;
    private tk2dSlicedSprite bg;
    public GameObject windowObj;
    private tk2dSlicedSprite window;
    public GameObject titleLabelObj;
    private UIShadowTextController titleLabel;
    public GameObject explainLabelObj;
    private tk2dTextMesh explainLabel;
    public GameObject[] buttonObjs;
    private tk2dUIButton[] buttons;
    public GameObject[] stoneExplainObjs;
    private UIShadowTextController[] stoneExplains;
    public GameObject stoneExplainObj;
    public GameObject backButtonObj;
    private tk2dUIButton backButton;
    /// <summary>
    /// Height of one button row, used for the anchor shift, the background and window sizes, and
    /// the back-button move.
    /// </summary>
    private static readonly float BUTTON_MARGINE = 94;

    public TicketSelectDialogController()
    {
    }

    private void Awake()
    {
        bg = bgObj.GetComponent<tk2dSlicedSprite>();
        window = windowObj.GetComponent<tk2dSlicedSprite>();
        titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
        explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
        buttons = new tk2dUIButton[buttonObjs.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = buttonObjs[i].GetComponent<tk2dUIButton>();
        }
        stoneExplains = new UIShadowTextController[stoneExplainObjs.Length];
        for (int i = 0; i < stoneExplains.Length; i++)
        {
            stoneExplains[i] = stoneExplainObjs[i].GetComponent<UIShadowTextController>();
        }
        // Stays hidden until Setup shows the bet-stone button.
        stoneExplainObj.SetActive(false);
        backButton = backButtonObj.GetComponent<tk2dUIButton>();
    }
    protected override void Start()
    {
        base.Start();
    }

    public void Setup(int ownedVsTicket, bool isBpFever)
    {
        int[] bets = isBpFever ? GameUtility.BpFeverBetCounts : GameUtility.BetCounts;
        // betCount - 1 slots of buttonObjs are shown: the bet amounts, plus the bet-stone button
        // outside fever.
        int betCount = (isBpFever ? bets.Length : bets.Length + 1) + 1;
        // Rows left unused out of seven. Each anchor moves inward by half their height, so
        // betCount 6 leaves 1 row and a 47-unit shift per anchor.
        int cameoCount = 7 - betCount;
        Vector3 topPos = topAnchor.transform.localPosition;
        topPos.y -= cameoCount * BUTTON_MARGINE / 2;
        topAnchor.transform.localPosition = topPos;
        Vector3 bottomPos = bottomAnchor.transform.localPosition;
        bottomPos.y += cameoCount * BUTTON_MARGINE / 2;
        bottomAnchor.transform.localPosition = bottomPos;
        Vector2 bgPos = bg.dimensions;
        // Heights grow by 94 per row on fixed bases of 201 and 102; betCount 6 gives 765 and 666.
        bgPos.y = 201 + betCount * BUTTON_MARGINE;
        bg.dimensions = bgPos;
        Vector2 windowPos = window.dimensions;
        windowPos.y = 102 + betCount * BUTTON_MARGINE;
        window.dimensions = windowPos;
        titleLabel.Text = StringUtility.TICKET_SELECT_DIALOG_TITLE;
        explainLabel.text = isBpFever ? StringUtility.TICKET_SELECT_DIALOG_BP_FEVER_EXPLAIN : StringUtility.TICKET_SELECT_DIALOG_EXPLAIN;
        explainLabel.Commit();
        for (int i = 0; i < buttons.Length; i++)
        {
            // Slots from index betCount - 1 onward are hidden.
            if (betCount - 1 <= i)
            {
                buttonObjs[i].SetActive(false);
            }
            else
            {
                // The last slot of buttonObjs is the bet-stone button; it is reached only when
                // betCount - 1 covers every slot.
                bool is_bet_stone = i == (buttons.Length - 1);
                tk2dTextMesh text = buttonObjs[i].GetComponentInChildren<tk2dTextMesh>();
                if (!is_bet_stone)
                {
                    text.text = string.Format(StringUtility.REWARD_TYPE_BTICKET_NUM_FORMAT, bets[i]);
                    // Index carries the bet amount reported when the button is pressed.
                    buttons[i].Index = bets[i];
                    buttons[i].Disable = ownedVsTicket < bets[i];
                }
                else
                {
                    text.text = StringUtility.REWARD_TYPE_BSTONE;
                    // The stone option is enabled whatever the owned ticket count.
                    buttons[i].Index = GameUtility.BetStoneTicketNum;
                    buttons[i].Disable = false;
                    stoneExplainObj.SetActive(true);
                    UnityUtility.SetText(stoneExplains[0], StringUtility.REWARD_TYPE_BSTONE_TICKET);
                    UnityUtility.SetText(stoneExplains[1], string.Format(StringUtility.REWARD_TYPE_BSTONE_TICKET_NUM_FORMAT, GameUtility.BetStoneTicketNum));
                }
                text.Commit();
            }
        }
        backButton.Disable = false;
        // The back button's Index is the bet currently held by MenuManager.
        backButton.Index = MenuManager.Instance.VsTicketBet;
        tk2dTextMesh backText = backButton.GetComponentInChildren<tk2dTextMesh>();
        backText.text = StringUtility.BACK;
        backText.Commit();
        if (isBpFever)
        {
            // Moves in world space by three rows, unlike the anchors, which move in local space.
            backButtonObj.transform.position += new Vector3(0, BUTTON_MARGINE * 3, 0);
        }
    }
}
