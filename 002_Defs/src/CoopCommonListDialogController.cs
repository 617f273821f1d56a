/*
 * Shows a titled scrolling list with up to two buttons and hands its behaviour to a pluggable
 * CoopCommonListDialogImpl. Awake caches the scroll, slide and button components that Setup and
 * AddList later use, so both need Awake to have run first. SetImpl stores the implementation and
 * calls its Initialize, which runs OnSetup; that is where the implementation can call Setup and
 * AddList. After the dialog is shown, OnShowed lets the implementation create items and then
 * slides the content in. Button and cell messages go to the implementation when one is set, and
 * Hide destroys every cell.
 */
using UnityEngine;

public class CoopCommonListDialogController : UIDialogViewController
{

    [SerializeField]
    private DialogHeadLineController headLine;

    [SerializeField]
    private GameObject scrollViewObj;

    [SerializeField]
    private GameObject yesButtonObj;

    [SerializeField]
    private GameObject noButtonObj;

    [SerializeField]
    private AudioClip seStampSend;

    public tk2dUIButton YesButton { get { return this.yesButton; } }
    public tk2dUIButton NoButton { get { return this.noButton; } }

    protected override void Start()
    {
        base.Start();
        // Each time the dialog is shown after Start has run, OnShowed builds items and starts the
        // slide.
        this.ShowedEvent += this.OnShowed;
    }

    private tk2dUIButton yesButton;
    private tk2dTextMesh yesButtonLabel;
    private tk2dBaseSprite yesButtonSprite;

    private tk2dUIButton noButton;
    private tk2dTextMesh noButtonLabel;
    private tk2dBaseSprite noButtonSprite;

    private UIScrollViewController mScrollController;
    private UISlideAnimController mSlideAnimController;

    private void Awake()
    {
        mScrollController = this.scrollViewObj.GetComponent<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();
        // The button, its label child and its background sprite are cached separately because
        // Setup edits each one.
        yesButton = this.yesButtonObj.GetComponent<tk2dUIButton>();
        yesButtonLabel = this.yesButtonObj.GetComponentInChildren<tk2dTextMesh>();
        yesButtonSprite = this.yesButtonObj.GetComponent<tk2dBaseSprite>();

        noButton = this.noButtonObj.GetComponent<tk2dUIButton>();
        noButtonLabel = this.noButtonObj.GetComponentInChildren<tk2dTextMesh>();
        noButtonSprite = this.noButtonObj.GetComponent<tk2dBaseSprite>();



    }

    public override void Hide(bool animated = true)
    {
        base.Hide(animated);
        // Cells are destroyed after base.Hide and the scroll list is cleared, so the next fill
        // starts from an empty list.
        foreach (GameObject cell in mScrollController.CellArray)
        {
            Destroy(cell);
        }
        mScrollController.Clear();
    }

    public override void ReceivedMessage(int index)
    {
        // With no implementation the base dialog handling applies; the implementation's default
        // OnReceivedMessage hides the dialog.
        if (this.implementation != null)
        {
            this.implementation.OnReceivedMessage(index);
        }
        else
        {
            base.ReceivedMessage(index);
        }
    }


    //-----------------------------------------------
    //インプリメンテーションクラスの
    private CoopCommonListDialogImpl implementation;

    /// <summary>
    /// インプリメンテーションクラスを設定
    /// </summary>
    /// <param name="impl"></param>
    public void SetImpl(CoopCommonListDialogImpl impl)
    {
        // Initialize stores this controller in the implementation and then calls its OnSetup, so
        // the implementation can already call Setup and AddList here.
        this.implementation = impl;
        this.implementation.Initialize(this);
    }
    //--------------------

    public void Setup( string title, Vector2 cellSize,int cellNum, UIButtonDescription yesButtonDesc , UIButtonDescription noButtonDesc )
    {
        headLine.SetText(title);

        // Cell size and count are only stored on the scroll controller; the cells themselves are
        // added through AddList.
        mScrollController.cellSize = cellSize;
        mScrollController.cellNum = cellNum;

        if (yesButtonDesc != null)
        {
            UnityUtility.SetText(yesButtonLabel, yesButtonDesc.label);
            yesButtonSprite.SetSprite(MenuUtility.GetButtonBgSpriteName(yesButtonDesc.bgColor));
            yesButton.Disable = yesButtonDesc.disabled;
        }
        else
        {
            // A null description hides that button and centres the other one at x = 0; if both are
            // null, both buttons are hidden.
            yesButtonObj.SetActive(false);
            this.noButtonObj.transform.SetLocalPositionX(0);
        }
        
        if (noButtonDesc != null)
        {
            UnityUtility.SetText(noButtonLabel, noButtonDesc.label);
            noButtonSprite.SetSprite(MenuUtility.GetButtonBgSpriteName(noButtonDesc.bgColor));
            noButton.Disable = noButtonDesc.disabled;
        }
        else
        {
            noButtonObj.SetActive(false);
            this.yesButtonObj.transform.SetLocalPositionX(0);
        }

    }

    // リストの更新
    public void AddList(GameObject obj)
    {
        // The cell is moved to this dialog's layer and its targetObject is pointed at this dialog
        // before it joins the scroll list.
        GameUtility.ChangeLayersRecursively(obj, gameObject.layer);
        var ctrl = obj.GetComponent<UIScrollCellController>();
        ctrl.targetObject = gameObject;
        mScrollController.AddCell( ctrl );
    }

    // リストメッセージ受信用
    void RecievedCellMessage( GameObject obj )
    {
        // Cell messages are dropped when no implementation is set.
        if (this.implementation != null)
        {
            this.implementation.OnReceivedCellMessage(obj);
        }
    }


    // 上へ飛ばせ
    void TopMessage( GameObject arg )
    {
        mScrollController.Top(true, true);
    }


    // 下へ飛ばせ
    void BottomMessage( GameObject arg )
    {
        mScrollController.Bottom(true, true);
    }

    public void PlayStampSe()
    {
        SoundManager.Instance.PlayOneShot(seStampSend);
    }

    private void OnShowed(UIDialogViewController ctrl)
    {
        if (this.implementation != null)
        {
            this.implementation.OnCreateItem();
        }
        // The slide starts after OnCreateItem, so items added there are already in the list when
        // it plays.
        mSlideAnimController.Show(true, null);
    }
}
