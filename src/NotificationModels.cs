using System;
using System.Collections.Generic;

// Models of the reminders: the texts the server sends (notifyMKT, the Tet content config) and
// the history CasePushNotificationCtrls keeps in PlayerPrefs (JsonUtility).

/// <summary>
/// The marketing reminder texts ("notifyMKT").
/// </summary>
[Serializable]
public class NotifyMKT
{
    public NotifyListMKT notifyListMKT;
}

/// <summary>
/// The variants of each flash-sale reminder (US8 to US12); one is picked at random.
/// </summary>
[Serializable]
public class NotifyListMKT
{
    public List<NotificationDetails> notifyUS8;
    public List<NotificationDetails> notifyUS9;
    public List<NotificationDetails> notifyUS10;
    public List<NotificationDetails> notifyUS11;
    public List<NotificationDetails> notifyUS12;
}

/// <summary>
/// The Tet reminder texts (a JSON config value).
/// </summary>
[Serializable]
public class NotifyTet2024
{
    public NotifyListTet2024 notifyTet2024;
}

/// <summary>
/// The variants of each of the six Tet reminders.
/// </summary>
[Serializable]
public class NotifyListTet2024
{
    public List<NotificationDetails> N1TET;
    public List<NotificationDetails> N2TET;
    public List<NotificationDetails> N3TET;
    public List<NotificationDetails> N4TET;
    public List<NotificationDetails> N5TET;
    public List<NotificationDetails> N6TET;
}

/// <summary>
/// One text of a reminder.
/// </summary>
[Serializable]
public class NotificationDetails
{
    public string title;
    public string subTitle;
    public string content;
    /// <summary>The clock time to deliver at, "HH:mm".</summary>
    public string timePush;
}

/// <summary>
/// A reminder and its text variants.
/// </summary>
[Serializable]
public class UserNotification
{
    public int id;
    public TYPE_NOTIFICATION typeNotification;
    public TYPE_REPEAT typeRepeat;
    public List<NotificationDetails> notificationDetails = new List<NotificationDetails>();
}

[Serializable]
public class UserNotifications
{
    public List<UserNotification> userNotifications = new List<UserNotification>();
}

/// <summary>
/// A reminder that was scheduled: what it said and when it is delivered.
/// </summary>
[Serializable]
public class UserNotificationSent
{
    public int id;
    public int idInList;
    public string title;
    public string subTitle;
    public string content;
    public string timeSent;
    /// <summary>The reminder's payload, e.g. "flash_sale_8".</summary>
    public string eventTracking;
    public TYPE_NOTIFICATION type;
}

[Serializable]
public class UserNotificationsSent
{
    public List<UserNotificationSent> userNotificationSents = new List<UserNotificationSent>();
}

/// <summary>
/// The marketing popups ("popupMKT"): each under its key (e.g. "BannerFooter"), with its image and
/// sound.
/// </summary>
[Serializable]
public class PopupList
{
    public List<PopupMKT> data;
}

[Serializable]
public class PopupMKT
{
    public int id;
    public string key;
    public string title;
    public string image;
    public string sound;
    public string link;
}
