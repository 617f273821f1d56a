/*
 * Opens the in-game debug window on request. Awake publishes the component as Instance, and Start
 * shows or hides the object according to DebugManager.Instance.EnableGameParts. Each On* request
 * checks that flag, gets the window through GetWindow, and asks it to show a view unless it is
 * already open. GetWindow creates the window from the currentUI prefab once and reactivates that
 * copy on later calls; OnDestroy destroys the copy. Setup must be called to prepare the touch
 * camera and enable touch handling.
 */
using UnityEngine;


//============================================================================
/// <summary>
/// class:UIGameDebugController
/// </summary>
//============================================================================
public class UIGameDebugController : MonoBehaviour {
    [SerializeField]
    private GameObject currentUI;
    private UITouchCellController touchCtrl;
    private GameObject debugView;

    /** インスタンス */
    public static UIGameDebugController Instance { get; private set; }

    private void Awake()
    {
        // Instance is set in Awake so that other objects can reach this controller from their own
        // Start.
        Instance = this;
        touchCtrl = GetComponent<UITouchCellController>();
    }

    //----------------------------------------------------------------------
    // @brief	Use this for initialization
    //----------------------------------------------------------------------
    void Start()
    {
        // Deactivating here stops this object's Update. The On* methods still check the flag
        // because they can be called from outside.
        if (DebugManager.Instance.EnableGameParts)
        {
            UnityUtility.Active(gameObject);
        }
        else
        {
            UnityUtility.Deactive(gameObject);
        }        
    }

    //----------------------------------------------------------------------
    // @brief	Update is called once per frame
    //----------------------------------------------------------------------

    void Update()
    {
    }

    void OnDestroy()
    {
        if (debugView != null)
        {
            Destroy(debugView);
            debugView = null;
        }
    }

    //----------------------------------------------------------------------
    // @brief	Setup
    //----------------------------------------------------------------------
    public void Setup()
    {
        // touchCtrl is read from this same GameObject in Awake, so that component must be present.
        touchCtrl.SetupViewCamera();
        touchCtrl.enabled = true;
    }

    UIGameDebugWindowController GetWindow()
    {
        // The prefab is instantiated once and the copy is reused. It is activated even when the
        // caller then finds it already open.
        if (debugView == null)
        {
            debugView = Instantiate(currentUI);
        }

        UnityUtility.Active(debugView);
        UIGameDebugWindowController ctrl = debugView.GetComponent<UIGameDebugWindowController>();

        return ctrl;
    }

    public void OnReceive()
    {
        OnReceive(0);
    }

    public void OnReceive(int page)
    {
        if(!DebugManager.Instance.EnableGameParts)
        {
            return;
        }
        UIGameDebugWindowController ctrl = GetWindow();

        // A request while the window is open is dropped rather than switching to another page.
        if (ctrl.Opend)
        {
            return;
        }
        ctrl.Show(page);
    }

    public void OnUnitStatus(UnitController unit)
    {
        if (!DebugManager.Instance.EnableGameParts)
        {
            return;
        }
        UIGameDebugWindowController ctrl = GetWindow();

        if (ctrl.Opend)
        {
            return;
        }

        ctrl.ShowUnitStatus(unit);
    }

    public void OnUnitAwaken(UnitController unit)
    {
        if (!DebugManager.Instance.EnableGameParts)
        {
            return;
        }
        UIGameDebugWindowController ctrl = GetWindow();

        if (ctrl.Opend)
        {
            return;
        }

        ctrl.ShowUnitAwaken(unit);
    }

    public void OnSetItemFromDB(int col, int row)
    {
        if (!DebugManager.Instance.EnableGameParts)
        {
            return;
        }
        UIGameDebugWindowController ctrl = GetWindow();

        if (ctrl.Opend)
        {
            return;
        }

        ctrl.ShowSetItemFromDB(col, row);
    }

    public bool IsOpend()
    {
        // No window has been created yet, so nothing can be open.
        if (debugView == null)
        {
            return false;

        }
        UIGameDebugWindowController ctrl = debugView.GetComponent<UIGameDebugWindowController>();

        return ctrl.Opend;
    }
}
