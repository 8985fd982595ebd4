using System;
using Firebase.RemoteConfig;

/// <summary>
/// Switches for users without a package: the unlock and report popups and how long a closed
/// popup stays away (set by Remote Config and getConfig), and the install gate the user meets
/// before purchase.
/// </summary>
public static class NonVipInstall
{
    /// <summary>
    /// Remote Config key naming the gate a user without a package goes through before purchase.
    /// The app registers "Normal" as its default: the plain flow, with no gate.
    /// </summary>
    public const string KEY_INSTALL_GATE = "InstallGate_v4";

    /// <summary>Remote Config IS_ON_POPUPUNLOCK (default "ON").</summary>
    public static bool IS_ON_POPUPUNLOCK = true;

    /// <summary>getConfig IS_ON_POPUPREPORTNEW / IS_ON_POPUPREPORTISPEAKL1 (an empty value is on).</summary>
    public static bool IS_ON_POPUPREPORTNEW = true;
    public static bool IS_ON_POPUPREPORTISPEAKL1 = true;

    /// <summary>getConfig DAYS_NON_VIP_OFF_POPUP: days a closed popup stays away.</summary>
    public static int dayOffPopup = 14;

    /// <summary>
    /// True when no install gate applies: the key is unset (as on PC, where no defaults are
    /// registered), "Normal" or "None". The purchase screen then opens directly
    /// (MHBLClass.MoveMHBL).
    /// </summary>
    public static bool isNone()
    {
        string gate = FirebaseRemoteConfig.DefaultInstance.GetValue(KEY_INSTALL_GATE).StringValue;
        return string.IsNullOrEmpty(gate)
               || gate.Equals("Normal", StringComparison.OrdinalIgnoreCase)
               || gate.Equals("None", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The popup of the install gate now open; None when the registration screen is left.</summary>
    public enum TYPE_POPUP_NORMAL
    {
        None
    }

    public static TYPE_POPUP_NORMAL typePopupNormal = TYPE_POPUP_NORMAL.None;
}
