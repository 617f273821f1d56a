/*
 * A help screen with a fixed header title and a simple menu of three entries whose labels are read
 * from the serialized titles array. The header and menu are built once, on the first Initialize.
 * Each Initialize shows both and signals the end of the show animation from the menu's callback,
 * and Finish hides them the same way.
 */
using UnityEngine;

public class EtcHelpViewController : UIViewController
{
    const string TAG = "EtcHelpViewController";
    public GameObject headerPrefab;

    private ContentsHeaderViewController headerView;

    public GameObject simpleMenuObj;
    private SimpleMenuController simpleMenu;

    private bool isInitialized = false;
    public string[] titles;

    protected override void Awake()
    {
        base.Awake();
        simpleMenu = simpleMenuObj.GetComponent<SimpleMenuController>();
    }

    private void Init()
    {
        CreateHeader();
        CreateItems();
    }
    private void CreateHeader()
    {
        GameObject headerObj = Instantiate(headerPrefab);
        headerObj.transform.parent = gameObject.transform;
        headerObj.transform.localPosition = Vector3.zero;
        headerView = headerObj.GetComponent<ContentsHeaderViewController>();
        headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        headerView.SetTilte("meh_f_hlp");
        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
    }
    void CreateItems()
    {
        // Labels are read through lambdas when the menu asks for them, so titles needs at least
        // three entries by then; every entry's action does nothing.
        MenuItemDescription[] menuInfo = new MenuItemDescription[]{
            new MenuItemDescription(()=>{ return titles[0]; },()=>{}),
            new MenuItemDescription(()=>{ return titles[1]; },()=>{}),
            new MenuItemDescription(()=>{ return titles[2]; },()=>{}),
        };

        simpleMenu.Setup(menuInfo);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        if (!isInitialized)
        {
            Init();
            isInitialized = true;
        }

        headerView.Show(animated);

        simpleMenu.Show(animated, () =>
        {
            FinishShowAnimation();
        });
    }

    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        // headerView is still null if Finish runs before the first Initialize.
        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        simpleMenu.Hide(animated, () =>
        {
            FinishHideAnimation();
        });
    }

    public void RecievedMessage(int index)
    {
        if (IsAnimation())
        {
            return;
        }
    }
}
