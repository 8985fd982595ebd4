// Stand-in for Firebase Cloud Messaging (Firebase.Messaging) and Dynamic Links (Firebase.DynamicLinks): events the player raises.
// UnityStub.FirebaseInput gives a token, a push message or an opened link; the event is raised on the frame thread. As the
// SDK does, the token is remembered for a later subscriber, and messages and links that come before any subscriber wait for
// the first one.
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.DynamicLinks;
using Firebase.Messaging;
using UnityEngine;

namespace Firebase.Messaging
{
    public sealed class FirebaseNotification
    {
        public string Title { get; internal set; }
        public string Body { get; internal set; }
    }

    public sealed class FirebaseMessage
    {
        public string MessageId { get; internal set; }
        public IDictionary<string, string> Data { get; internal set; } = new Dictionary<string, string>();
        public FirebaseNotification Notification { get; internal set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage msg) { Message = msg; }
        public FirebaseMessage Message { get; }
    }

    public static class FirebaseMessaging
    {
        static readonly object gate = new object();
        static EventHandler<TokenReceivedEventArgs> tokenReceived;
        static EventHandler<MessageReceivedEventArgs> messageReceived;
        static readonly List<FirebaseMessage> waiting = new List<FirebaseMessage>();
        static string token;

        /// <summary>A new subscriber is given the token known so far (on the next frame).</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                string known;
                lock (gate) { tokenReceived += value; known = token; }
                if (value != null && known != null) UnityStub.Player.Post(() => value(null, new TokenReceivedEventArgs(known)));
            }
            remove { lock (gate) tokenReceived -= value; }
        }

        /// <summary>The first subscriber is given the messages that came before it (on the next frame).</summary>
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add
            {
                List<FirebaseMessage> earlier;
                lock (gate) { messageReceived += value; earlier = waiting.ToList(); waiting.Clear(); }
                if (earlier.Count > 0) UnityStub.Player.Post(() => { foreach (var m in earlier) Raise(m); });
            }
            remove { lock (gate) messageReceived -= value; }
        }

        // called on the frame thread
        internal static void RaiseToken(string newToken)
        {
            EventHandler<TokenReceivedEventArgs> handlers;
            lock (gate) { token = newToken; handlers = tokenReceived; }
            int n = handlers?.GetInvocationList().Length ?? 0;
            Debug.Log("[messaging] token " + newToken + (n == 0 ? " kept (no listener yet)" : " -> " + n + " listener(s)"));
            handlers?.Invoke(null, new TokenReceivedEventArgs(newToken));
        }

        internal static void Raise(FirebaseMessage message)
        {
            EventHandler<MessageReceivedEventArgs> handlers;
            lock (gate)
            {
                handlers = messageReceived;
                if (handlers == null) waiting.Add(message);
            }
            var data = string.Join(", ", message.Data.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[messaging] message " + message.MessageId + ": " + message.Notification?.Title + " / " + message.Notification?.Body
                + " {" + data + "}" + (handlers == null ? " kept (no listener yet)" : " -> " + handlers.GetInvocationList().Length + " listener(s)"));
            handlers?.Invoke(null, new MessageReceivedEventArgs(message));
        }

        internal static void Reset()
        {
            lock (gate) { tokenReceived = null; messageReceived = null; waiting.Clear(); token = null; }
        }
    }
}

namespace Firebase.DynamicLinks
{
    public sealed class ReceivedDynamicLink
    {
        public Uri Url { get; internal set; }
    }

    public sealed class ReceivedDynamicLinkEventArgs : EventArgs
    {
        public ReceivedDynamicLinkEventArgs(ReceivedDynamicLink link) { ReceivedDynamicLink = link; }
        public ReceivedDynamicLink ReceivedDynamicLink { get; }
    }

    public static class DynamicLinks
    {
        static readonly object gate = new object();
        static EventHandler<ReceivedDynamicLinkEventArgs> received;
        static readonly List<ReceivedDynamicLink> waiting = new List<ReceivedDynamicLink>();

        /// <summary>The first subscriber is given the links opened before it (on the next frame).</summary>
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived
        {
            add
            {
                List<ReceivedDynamicLink> earlier;
                lock (gate) { received += value; earlier = waiting.ToList(); waiting.Clear(); }
                if (earlier.Count > 0) UnityStub.Player.Post(() => { foreach (var l in earlier) Raise(l); });
            }
            remove { lock (gate) received -= value; }
        }

        internal static void Raise(ReceivedDynamicLink link)
        {
            EventHandler<ReceivedDynamicLinkEventArgs> handlers;
            lock (gate)
            {
                handlers = received;
                if (handlers == null) waiting.Add(link);
            }
            Debug.Log("[dynamic link] " + link.Url.OriginalString + (handlers == null ? " kept (no listener yet)" : " -> " + handlers.GetInvocationList().Length + " listener(s)"));
            handlers?.Invoke(null, new ReceivedDynamicLinkEventArgs(link));
        }

        internal static void Reset()
        {
            lock (gate) { received = null; waiting.Clear(); }
        }
    }
}

namespace UnityStub
{
    /// <summary>What the device would get from Firebase: a registration token, a push message, an opened dynamic link.
    /// Each is raised on the frame thread at the next frame.</summary>
    public static class FirebaseInput
    {
        static int messageCount;

        public static void Token(string token) => Player.Post(() => FirebaseMessaging.RaiseToken(token ?? ""));

        /// <summary>A push message with a notification title and body and its data fields; returns its message id.</summary>
        public static string Message(string title, string body, IDictionary<string, string> data = null)
        {
            var message = new FirebaseMessage
            {
                MessageId = "msg-" + System.Threading.Interlocked.Increment(ref messageCount),
                Notification = new FirebaseNotification { Title = title, Body = body },
                Data = data != null ? new Dictionary<string, string>(data) : new Dictionary<string, string>(),
            };
            Player.Post(() => FirebaseMessaging.Raise(message));
            return message.MessageId;
        }

        /// <summary>The typed form of Message: data as `key=value&key=value` (values may be %-escaped), e.g.
        /// `call - FirebaseInput.Push "Hi" "Time to learn" "noti_name=N1_D1&title=Hi"`.</summary>
        public static string Push(string title, string body, string data = "")
        {
            var fields = new Dictionary<string, string>();
            foreach (var pair in (data ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                fields[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return Message(title, body, fields);
        }

        /// <summary>The app was opened by a dynamic link with this URL (an absolute URL, else it throws).</summary>
        public static void DynamicLink(string url)
        {
            var link = new ReceivedDynamicLink { Url = new Uri(url, UriKind.Absolute) };
            Player.Post(() => DynamicLinks.Raise(link));
        }

        /// <summary>Forgets the token, the subscribers and the waiting messages and links (between tests).</summary>
        public static void Reset()
        {
            FirebaseMessaging.Reset();
            DynamicLinks.Reset();
        }
    }
}
