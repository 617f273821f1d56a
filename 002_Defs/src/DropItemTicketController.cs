/*
 * Drop item that shows a treasure box, opens it on Out, and shows a ticket when the box's
 * "item_in" message arrives, crediting ANum tickets. After 1.2 s both the ticket and the box play
 * out animations. Finish runs only after both have ended, counted down from 2 in
 * countingSemaphore.
 */
using UnityEngine;

/// <summary>
/// ドロップアイテム：チケット
/// </summary>
public class DropItemTicketController : DropItemController, IAnimationReceiver
{
    public GameObject TBoxPrefab;
    private GameObject TBox;
    private AnimationController tBoxAnim;

    public GameObject TicketPrefab;
    private GameObject Ticket;
    private AnimationController ticketAnim;
    private int countingSemaphore;

    // 宝箱開けた時SE
    public AudioClip openSE;

    // チケット出し時SE
    public AudioClip appearSE;

    public override void Pause(bool flag)
    {
        base.Pause(flag);
        UnityUtility.PauseAnimation(tBoxAnim, flag);
    }

    // Use this for initialization
    void Awake()
    {
        TBox = Instantiate(TBoxPrefab);
        TBox.transform.parent = gameObject.transform;
        TBox.transform.localPosition = Vector3.zero;

        Ticket = Instantiate(TicketPrefab);
        Ticket.transform.parent = gameObject.transform;
        // The ticket sits at z -1 relative to the box.
        Ticket.transform.localPosition = new Vector3(0f, 0f, -1f);

        tBoxAnim = TBox.GetComponent<AnimationController>();
        ticketAnim = Ticket.GetComponent<AnimationController>();

        TBox.SetActive(false);
        Ticket.SetActive(false);

    }

    void OnEnable()
    {
        // Reset on each enable so that every run again waits for both animations.
        countingSemaphore = 2; // 終了時に2つのアニメーション終了を待つ
        Ticket.SetActive(false);
        // Attached on each enable so that the box's messages reach this object.
        tBoxAnim.AttachReceiver(this);
    }

    /// <summary>
    /// 宝箱が開いて出現
    /// </summary>
    public override void In()
    {
        tBoxAnim.Play("tbox_in");
        tBoxAnim.PushAnim("tbox_idle");
    }

    /// <summary>
    /// 宝箱を開いてチケット出現
    /// </summary>
    /// <param name="ePos">目標座標</param>
    public override void Out(DropItemHandler m, Vector3 ePos)
    {
        base.Out(m, ePos);
        // 宝箱開けた時SE
        SoundManager.Instance.PlayOneShot(openSE);
        tBoxAnim.Play("tbox_open");
    }

    public void ReceiveMessage(AnimationController subject, string tag)
    {
        if (tag == "item_in") {
            // チケット出し時SE
            SoundManager.Instance.PlayOneShot(appearSE);

            GamePlayManager.Instance.AddShowTotalTicket(ANum);

            ticketAnim.Play("Ticket_s01_in");
            ticketAnim.PushAnim("Ticket_s01_idle");
            Invoke("Closed", 1.2f);
        }
    }

    void Closed()
    {
        ticketAnim.PlayToDisable("Ticket_s01_out", ClosedCallBack);
        tBoxAnim.PlayToDisable("tbox_out", ClosedCallBack);
    }

    void ClosedCallBack()
    {
        // The first end brings the count to 1 and returns; the second reaches 0 and calls Finish.
        if ((--countingSemaphore) > 0) return;
        Finish();
    }
}
