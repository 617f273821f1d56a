/*
 * Wraps a child tk2dUIButton as a tab. On and Off set the button state, move the tab to z -1 or
 * back to its starting position, and then raise OnToggle with the new state.
 */
using UnityEngine;
using System;

public class UITabButtonController : MonoBehaviour
{
    static string TAG = "UITabButtonController";

    [SerializeField]
    private GameObject notificationObj;

    NotificationController notification;

    tk2dUIButton button;
    public event Action<bool> OnToggle;
    private Vector3 defaultPos;

    public bool IsOn {
        get
        {
            return button.Pressed;
        }
    }

    public void On()
    {
        button.On();
        this.gameObject.transform.localPosition = new Vector3(defaultPos.x, defaultPos.y, -1);
        if (OnToggle != null)
        {
            OnToggle(true);
        }
    }

    public void Off()
    {
        button.Off();
        this.gameObject.transform.localPosition = defaultPos;
        if (OnToggle != null)
        {
            OnToggle(false);
        }
    }

    public void Disable(bool on)
    {
        button.Disable = on;
    }

    void Awake()
    {
        // Caches the child button and the starting local position that IsOn, On, Off and Disable
        // rely on.
        button = this.gameObject.GetComponentInChildren<tk2dUIButton>();
        defaultPos = this.gameObject.transform.localPosition;

        if(notificationObj != null)
        {
            notification = notificationObj.GetComponent<NotificationController>();
        }
    }

}
