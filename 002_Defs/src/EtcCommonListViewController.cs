/*
 * A list screen with a header and a simple menu whose items and title come from Setup. Setup must
 * run before the first Initialize, because the header and menu items are built only once, on that
 * first Initialize, from the stored menuInfo and headerTitle. Each Initialize then shows the
 * header and the menu, and reports the show animation done when the menu's show callback fires.
 * Finish hides both and reports the hide animation done in the same way. Touches reach the items
 * through RecievedMessage.
 */
using UnityEngine;

public class EtcCommonListViewController : UIViewController
{
    const string TAG = "EtcCommonListViewController";
    public GameObject headerPrefab;

    private ContentsHeaderViewController headerView;

    public GameObject simpleMenuObj;
    private SimpleMenuController simpleMenu;

    private bool isInitialized = false;

    private MenuItemDescription[] menuInfo;
    /// <summary>
    /// Default header title, kept when Setup gets a null or empty title.
    /// </summary>
    private string headerTitle = "meu_f_usj";

    protected override void Awake()
    {
        base.Awake();
        simpleMenu = simpleMenuObj.GetComponent<SimpleMenuController>();
    }

    public void Setup(MenuItemDescription[] _menuInfo, string _headerTitle)
    {
        menuInfo = _menuInfo;
        if (!string.IsNullOrEmpty(_headerTitle))
        {
            headerTitle = _headerTitle;
        }
    }

    /// <summary>
    /// メニューの指定の順番のメニューにアイコンを設定する
    /// </summary>
    public void SetIcon(int index, GameObject iconObj, Vector3 offset, Vector3 scale)
    {
        // Out-of-range indexes, and calls made before the menu items exist, are ignored.
        if (simpleMenu == null || simpleMenu.MenuItems == null || simpleMenu.MenuItems.Length <= index)
        {
            return;
        }

        simpleMenu.MenuItems[index].SetIcon(iconObj, offset, scale);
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
        headerView.SetTilte(headerTitle);
        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
    }
    void CreateItems()
    {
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

        // headerView is still null if Finish runs before any Initialize has built it.
        if (headerView != null)
        {
            headerView.Hide(animated);
        }

        simpleMenu.Hide(animated, () =>
        {
            FinishHideAnimation();
        });
    }

    public void RecievedMessage(GameObject obj)
    {
        // Touches that arrive during a show or hide animation are dropped.
        if (IsAnimation())
        {
            return;
        }

        MenuItemController item = obj.GetComponent<MenuItemController>();

        item.OnTouch();
    }
}
