// Stand-in for the UniAndroidPermission plugin: every permission is granted on the spot.
using System;
using UnityEngine;

public enum AndroidPermission
{
    ACCESS_COARSE_LOCATION,
    ACCESS_FINE_LOCATION,
    CAMERA,
    READ_CALENDAR,
    READ_CONTACTS,
    READ_EXTERNAL_STORAGE,
    RECORD_AUDIO,
    WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    public static bool IsPermitted(AndroidPermission permission)
    {
        return true;
    }

    public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null, Action onDenyAndNeverAskAgain = null)
    {
        Debug.Log("UniAndroidPermission: " + permission + " granted");
        if (onAllow != null) onAllow();
    }
}
