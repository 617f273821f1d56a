/*
 * Opens the out-of-game debug menu when its own BoxCollider is tapped. Start shows or hides the
 * object by DebugManager.Instance.EnableGameParts and falls back to Camera.main. Update turns each
 * new touch into a ray and calls OnReceive only when that ray reaches this collider before any
 * other collider. GetWindow creates the window from the currentUI prefab once and reuses it, and
 * OnDestroy destroys that copy. OnReceive itself does not check the flag.
 */
using UnityEngine;

//============================================================================
/// <summary>
/// class:UIMenuDebugController
/// </summary>
//============================================================================
public class UIMenuDebugController : MonoBehaviour {
    [SerializeField]
    private GameObject currentUI;
    private GameObject debugView;
    private Camera viewCamera;
    private BoxCollider collider;

    /** インスタンス */
    public static UIMenuDebugController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    //----------------------------------------------------------------------
    // @brief	Use this for initialization.
    //----------------------------------------------------------------------
    void Start()
    {
        if (DebugManager.Instance.EnableGameParts)
        {
            UnityUtility.Active(gameObject);
        }
        else
        {
            UnityUtility.Deactive(gameObject);
        }

        // viewCamera is only assigned here, so Camera.main is used, and a main camera must exist
        // when a touch arrives.
        if (viewCamera == null){ viewCamera = Camera.main; }
        collider = GetComponent<BoxCollider>();
    }

	//----------------------------------------------------------------------
	// @brief	Update is called once per frame
	//----------------------------------------------------------------------
	void Update () 
	{
        if (TouchUtility.HasTouchStarted() && collider != null)
        {
            Ray r = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
            RaycastHit hit;
            // 1e+08 just makes a very long ray. The hit gives the distance to this collider.
            if (collider.Raycast(r, out hit, 1e+08f))
            {
                // The second ray stops 0.01 short of that distance so that this collider itself
                // does not count. Any other collider in front blocks the tap.
                if(! Physics.Raycast(r, hit.distance - 0.01f))
                {
                    OnReceive();
                }

            }
        }
	}

    void OnDestroy()
    {
        if (debugView != null)
        {
            Destroy(debugView);
            debugView = null;
        }        
    }

    UIMenuDebugWindowController GetWindow()
    {
        if (debugView == null)
        {
            debugView = Instantiate(currentUI);
        }

        UnityUtility.Active(debugView);
        UIMenuDebugWindowController ctrl = debugView.GetComponent<UIMenuDebugWindowController>();

        return ctrl;
    }

    public void OnReceive()
    {
        OnReceive(0);
    }

    public void OnReceive(int page)
    {
        UIMenuDebugWindowController ctrl = GetWindow();

        if (ctrl.Opend)
        {
            return;
        }
        ctrl.Show(page);
    }

    public bool IsOpend()
    {
        if (debugView == null)
        {
            return false;

        }
        UIMenuDebugWindowController ctrl = debugView.GetComponent<UIMenuDebugWindowController>();

        return ctrl.Opend;
    }
}
