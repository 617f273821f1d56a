/*
 * Exposes a status-bar change event, which TriggerStatusBarChanged raises, and a phone check that
 * always returns false.
 */
using UnityEngine;

public static class DeviceUtility {

    public static event System.Action OnStatusBarChanged;

    public static bool IsPhoneX(){
        return false;
    }

    public static void TriggerStatusBarChanged() {
        if( OnStatusBarChanged != null ) {
            OnStatusBarChanged();
        }
    }
}
