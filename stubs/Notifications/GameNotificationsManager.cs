// Stand-in for the mobile notifications sample (NotificationSamples) over a headless device list (UnityStub.LocalNotifications).
// Scheduled notifications are kept in that list and printed `[notification] scheduled #id at TIME: title / body`, cancelled
// ones `[notification] cancelled #id`. The manager schedules at once (the sample's NoQueue mode); a notification without an
// id gets the next free one, counting up; one with the id of a scheduled one replaces it, as on the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityStub;

namespace NotificationSamples
{
    public struct GameNotificationChannel
    {
        public enum NotificationStyle { None = 0, Default = 3 }

        public enum PrivacyMode { Secret = -1, Private = 0, Public = 1 }

        public readonly string Id;
        public readonly string Name;
        public readonly string Description;
        public readonly NotificationStyle Style;
        public readonly bool HighPriority;
        public readonly bool ShowsBadge;
        public readonly bool ShowLights;
        public readonly bool Vibrates;
        public readonly PrivacyMode Privacy;
        public readonly int[] VibrationPattern;

        public GameNotificationChannel(string id, string name, string description) : this(id, name, description, NotificationStyle.Default) { }

        public GameNotificationChannel(string id, string name, string description, NotificationStyle style, bool highPriority = false,
            bool showsBadge = true, bool showLights = false, bool vibrates = true, PrivacyMode privacyMode = PrivacyMode.Public,
            int[] vibrationPattern = null)
        {
            Id = id; Name = name; Description = description; Style = style; HighPriority = highPriority; ShowsBadge = showsBadge;
            ShowLights = showLights; Vibrates = vibrates; Privacy = privacyMode; VibrationPattern = vibrationPattern;
        }
    }

    public interface IGameNotification
    {
        int? Id { get; set; }
        string Title { get; set; }
        string Body { get; set; }
        string Subtitle { get; set; }
        /// <summary>The payload the app reads back when the notification is tapped.</summary>
        string Data { get; set; }
        /// <summary>The channel id.</summary>
        string Group { get; set; }
        DateTime? DeliveryTime { get; set; }
        bool ShouldAutoCancel { get; set; }
    }

    public class PendingNotification
    {
        /// <summary>Whether the manager should schedule it again after clearing (queue modes).</summary>
        public bool Reschedule;
        public readonly IGameNotification Notification;

        public PendingNotification(IGameNotification notification)
        {
            Notification = notification ?? throw new ArgumentNullException(nameof(notification));
        }
    }

    public class GameNotificationsManager : MonoBehaviour
    {
        public bool Initialized { get; private set; }

        /// <summary>What this manager scheduled and has not cancelled.</summary>
        public List<PendingNotification> PendingNotifications { get; private set; }

        /// <summary>Registers the channels; the first is the default one. A second call needs ReInit first.</summary>
        public void Initialize(params GameNotificationChannel[] channels)
        {
            if (Initialized) throw new InvalidOperationException("NotificationsManager already initialized.");
            Initialized = true;
            PendingNotifications ??= new List<PendingNotification>();
            LocalNotifications.RegisterChannels(channels ?? new GameNotificationChannel[0]);
        }

        /// <summary>Lets Initialize run again (to register the channels anew); what is scheduled stays.</summary>
        public void ReInit()
        {
            Initialized = false;
        }

        public IGameNotification CreateNotification()
        {
            if (!Initialized) throw new InvalidOperationException("Must call Initialize() first.");
            return new LocalNotifications.Notification();
        }

        public PendingNotification ScheduleNotification(IGameNotification notification)
        {
            if (!Initialized) throw new InvalidOperationException("Must call Initialize() first.");
            if (notification == null) return null;
            LocalNotifications.Schedule(notification);
            var result = new PendingNotification(notification);
            PendingNotifications.Add(result);
            return result;
        }

        public void CancelNotification(int notificationId)
        {
            if (!Initialized) throw new InvalidOperationException("Must call Initialize() first.");
            LocalNotifications.Cancel(notificationId);
            int index = PendingNotifications.FindIndex(p => p.Notification.Id == notificationId);
            if (index >= 0) PendingNotifications.RemoveAt(index);
        }
    }
}

namespace UnityStub
{
    /// <summary>The device's local notifications: the registered channels and what is scheduled (for the player and tests).</summary>
    public static class LocalNotifications
    {
        static readonly object gate = new object();
        static readonly List<NotificationSamples.IGameNotification> scheduled = new List<NotificationSamples.IGameNotification>();
        static readonly Dictionary<string, NotificationSamples.GameNotificationChannel> channels = new Dictionary<string, NotificationSamples.GameNotificationChannel>();
        static string defaultChannel;
        static int lastId;

        internal sealed class Notification : NotificationSamples.IGameNotification
        {
            public int? Id { get; set; }
            public string Title { get; set; }
            public string Body { get; set; }
            public string Subtitle { get; set; }
            public string Data { get; set; }
            public string Group { get; set; }
            public DateTime? DeliveryTime { get; set; }
            public bool ShouldAutoCancel { get; set; }
        }

        /// <summary>Scheduled notifications, in delivery order.</summary>
        public static IReadOnlyList<NotificationSamples.IGameNotification> Scheduled
        {
            get { lock (gate) return scheduled.OrderBy(n => n.DeliveryTime ?? DateTime.MinValue).ThenBy(n => n.Id).ToList(); }
        }

        public static IReadOnlyCollection<string> Channels
        {
            get { lock (gate) return channels.Keys.ToList(); }
        }

        /// <summary>One line a scheduled notification: `#id at TIME [channel] title / body (data)`.</summary>
        public static string List()
        {
            var lines = Scheduled.Select(n => "#" + n.Id + " at " + Time(n) + " [" + n.Group + "] " + n.Title + " / " + n.Body + (string.IsNullOrEmpty(n.Data) ? "" : " (" + n.Data + ")"));
            var text = string.Join("\n", lines);
            return text.Length == 0 ? "no notification scheduled" : text;
        }

        /// <summary>Forgets the channels and the scheduled notifications (between tests).</summary>
        public static void Clear()
        {
            lock (gate) { scheduled.Clear(); channels.Clear(); defaultChannel = null; lastId = 0; }
        }

        internal static void RegisterChannels(NotificationSamples.GameNotificationChannel[] list)
        {
            lock (gate)
            {
                foreach (var c in list) channels[c.Id] = c;
                if (list.Length > 0) defaultChannel = list[0].Id;
            }
        }

        internal static void Schedule(NotificationSamples.IGameNotification n)
        {
            lock (gate)
            {
                if (!n.Id.HasValue)
                {
                    do lastId++; while (scheduled.Any(s => s.Id == lastId));
                    n.Id = lastId;
                }
                n.Group ??= defaultChannel;
                if (n.Group == null || !channels.ContainsKey(n.Group))
                    Debug.LogWarning("[notification] #" + n.Id + ": channel " + (n.Group ?? "(none)") + " is not registered");
                scheduled.RemoveAll(s => s.Id == n.Id);
                scheduled.Add(n);
            }
            Debug.Log("[notification] scheduled #" + n.Id + " at " + Time(n) + ": " + n.Title + " / " + n.Body);
        }

        internal static void Cancel(int id)
        {
            int removed;
            lock (gate) removed = scheduled.RemoveAll(s => s.Id == id);
            Debug.Log(removed > 0 ? "[notification] cancelled #" + id : "[notification] cancel #" + id + ": none scheduled");
        }

        static string Time(NotificationSamples.IGameNotification n) =>
            n.DeliveryTime.HasValue ? n.DeliveryTime.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : "now";
    }
}
