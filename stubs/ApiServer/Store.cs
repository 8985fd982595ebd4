// Server replacement of the app's API: what the calls store, in memory (accounts, profiles, scores, tracking and logs, reminder schedules, push tokens, read marks).
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiServer
{
    public class User
    {
        public int Id;
        public string Username, Email, Password, Phone;
        public bool PhoneVerified;
        /// <summary>In the free Math flow: only an account of content.json says so; a new user is not.</summary>
        public bool FlowMathBusiness;
        /// <summary>The device that made this account at sign-up (null for accounts made on the website).</summary>
        public string DeviceId;
        public string Birthday;
        /// <summary>Days left on the English and the Math package; 0 without one.</summary>
        public int DaysVip, DaysVipMath;
        /// <summary>When each paid product was activated, Unix milliseconds ("LORRORIX", "BABIMATHS").</summary>
        public Dictionary<string, long> PaidAt = new();
        /// <summary>Session tokens, newest first.</summary>
        public List<string> Tokens = new();
        public List<Profile> Profiles = new();
        public Dictionary<string, string> Device = new();
        /// <summary>The registration orders, oldest first, and the parent's details they gave (the latest non-empty of each).</summary>
        public List<Order> Orders = new();
        public Order Parent = new();
    }

    /// <summary>A registration order: the form's values as sent ("" for those not sent). Never paid.</summary>
    public class Order
    {
        public string Kind, Name, Phone, Address, PackageId, Quantity, YearOfBirth, ChildAge, IsParent;
    }

    public class Profile
    {
        public int Id;
        public string Name;
        public int Gender;
        public bool IsUpdatedGender;
        public string Flow = "schl-01";
        public bool NewVersionOver2024;
        /// <summary>The level number chosen at sign-up.</summary>
        public int StartLevel = 1;
        /// <summary>Score (0-100) by part id.</summary>
        public Dictionary<int, float> PartPoints = new();
        public List<string> Stickers = new();
        /// <summary>When the first English level was finished.</summary>
        public DateTime? CompletedL1At;
        /// <summary>The profile's settings (updateUserSetting) by key, as the JSON text sent.</summary>
        public Dictionary<string, string> Settings = new();
        /// <summary>The Tet event stickers (ids, repeats possible) of 2024 and 2025, and the 2025 envelopes: left to open and given each day.</summary>
        public List<int> Tet2024 = new(), Tet2025 = new();
        public int EnvelopesLeft, EnvelopesPerDay;
    }

    /// <summary>
    /// The server's memory. Every member locks, so requests may come in together; lists handed out
    /// are copies. A new user has no package: only a test, through SetVip, gives one.
    /// </summary>
    public class Store
    {
        readonly object gate = new();
        readonly Content content;
        readonly List<User> users = new();
        readonly Dictionary<string, List<Dictionary<string, string>>> records = new();
        readonly Dictionary<int, SortedSet<string>> schedules = new();
        int nextUserId = 1001, nextProfileId = 5001;

        public Store(Content content)
        {
            this.content = content;
            foreach (var a in content.Accounts)
            {
                var u = NewUser();
                u.Username = a.Username; u.Email = a.Email; u.Password = a.Password; u.Phone = a.Phone; u.PhoneVerified = true; u.FlowMathBusiness = a.FlowMathBusiness;
                foreach (var c in a.Children)
                    u.Profiles.Add(NewEventProfile(new Profile { Id = nextProfileId++, Name = c.Name, Gender = c.Gender, IsUpdatedGender = true, NewVersionOver2024 = true, Tet2024 = c.Tet2024.ToList() }));
            }
        }

        /// <summary>A new profile's Tet envelopes, from content.json's tetEvent.</summary>
        Profile NewEventProfile(Profile p)
        {
            p.EnvelopesLeft = content.TetEvent.TotalEventSticker;
            p.EnvelopesPerDay = content.TetEvent.NumberEventDay;
            return p;
        }

        User NewUser()
        {
            var u = new User { Id = nextUserId++ };
            users.Add(u);
            return u;
        }

        /// <summary>
        /// Sign-up from a device: a device that already made an account without a phone gets that
        /// account back (with a new token); any other device gets a new account with one profile.
        /// </summary>
        public User SignUp(string deviceId, string birthday, int level, bool newVersionOver2024, Dictionary<string, string> device)
        {
            lock (gate)
            {
                var u = users.FirstOrDefault(x => x.DeviceId != null && x.DeviceId == deviceId && x.Phone == null);
                if (u == null)
                {
                    u = NewUser();
                    u.DeviceId = deviceId;
                    u.Birthday = birthday;
                    u.Profiles.Add(NewEventProfile(new Profile { Id = nextProfileId++, Name = "", StartLevel = Math.Max(1, level), NewVersionOver2024 = newVersionOver2024 }));
                }
                u.Device = device;
                u.Tokens.Insert(0, Guid.NewGuid().ToString("N"));
                return u;
            }
        }

        /// <summary>The account with this user name (or email) and password; null when none matches.</summary>
        public User Login(string name, string password, bool byEmail, out string error)
        {
            lock (gate)
            {
                var u = users.FirstOrDefault(x => name != null && (byEmail ? name.Equals(x.Email, StringComparison.OrdinalIgnoreCase) : name.Equals(x.Username, StringComparison.OrdinalIgnoreCase)));
                error = u == null ? "not_found" : u.Password != password ? "wrong_password" : null;
                if (error != null) return null;
                u.Tokens.Insert(0, Guid.NewGuid().ToString("N"));
                return u;
            }
        }

        /// <summary>
        /// The user when the caller may act for it: a token of its session, or (without a token)
        /// the device that made the account.
        /// </summary>
        public User Authorize(int userId, string token, string deviceId)
        {
            lock (gate)
            {
                var u = users.FirstOrDefault(x => x.Id == userId);
                if (u == null) return null;
                if (!string.IsNullOrEmpty(token)) return u.Tokens.Contains(token) ? u : null;
                return u.DeviceId != null && u.DeviceId == deviceId ? u : null;
            }
        }

        /// <summary>
        /// Puts the phone on the account. Refused (the reason returned, nothing changed) when the
        /// number is not a phone number or belongs to another account; then phoneVip tells
        /// whether that other account has a package.
        /// </summary>
        public string SetPhone(User u, string phone, bool verified, out bool phoneVip)
        {
            lock (gate)
            {
                phoneVip = false;
                phone = phone?.Trim().Replace(" ", "");
                if (string.IsNullOrEmpty(phone) || !System.Text.RegularExpressions.Regex.IsMatch(phone, @"^\+?\d{9,12}$"))
                    return "The phone number is not valid.";
                var owner = users.FirstOrDefault(x => x != u && x.Phone == phone);
                if (owner != null)
                {
                    phoneVip = owner.DaysVip > 0 || owner.DaysVipMath > 0;
                    return "This phone number belongs to another account. Please log in with it.";
                }
                u.Phone = phone;
                u.PhoneVerified = verified;
                u.Tokens.Insert(0, Guid.NewGuid().ToString("N"));
                return null;
            }
        }

        /// <summary>Records a part's score for a profile (a higher score replaces a lower one) and an unlocked sticker.</summary>
        public void AddPoint(Profile p, int partId, float point, int stickerId)
        {
            lock (gate)
            {
                p.PartPoints[partId] = p.PartPoints.TryGetValue(partId, out var old) ? Math.Max(old, point) : point;
                if (stickerId > 0 && !p.Stickers.Contains(stickerId.ToString())) p.Stickers.Add(stickerId.ToString());
                var first = content.Levels.FirstOrDefault(l => l.LevelId == 1);
                if (p.CompletedL1At == null && first != null && LevelFinished(p, first)) p.CompletedL1At = DateTime.UtcNow;
            }
        }

        public bool LessonFinished(Profile p, Lesson s) { lock (gate) return s.Parts.Count > 0 && s.Parts.All(x => p.PartPoints.ContainsKey(x.Id)); }
        public bool LevelFinished(Profile p, CourseLevel l) { lock (gate) return l.Units.SelectMany(u => u.Lessons).Where(s => s.Parts.Count > 0).All(s => LessonFinished(p, s)); }
        public Dictionary<int, float> Points(Profile p) { lock (gate) return new Dictionary<int, float>(p.PartPoints); }

        /// <summary>Keeps a request's values (tracking events, log entries...) under a kind.</summary>
        public void Record(string kind, Dictionary<string, string> entry)
        {
            lock (gate)
            {
                if (!records.TryGetValue(kind, out var list)) records[kind] = list = new List<Dictionary<string, string>>();
                list.Add(entry);
            }
        }

        public List<Dictionary<string, string>> Records(string kind)
        {
            lock (gate) return records.TryGetValue(kind, out var list) ? list.ToList() : new List<Dictionary<string, string>>();
        }

        /// <summary>Schedules (or, with on false, cancels) a reminder series for a user.</summary>
        public void Schedule(int userId, string name, bool on)
        {
            lock (gate)
            {
                if (!schedules.TryGetValue(userId, out var set)) schedules[userId] = set = new SortedSet<string>();
                if (on) set.Add(name); else set.Remove(name);
            }
        }

        public List<string> Scheduled(int userId)
        {
            lock (gate) return schedules.TryGetValue(userId, out var set) ? set.ToList() : new List<string>();
        }

        /// <summary>Keeps a profile's setting (the JSON text) under its key, replacing the older one.</summary>
        public void SaveSetting(Profile p, string key, string json) { lock (gate) p.Settings[key] = json; }

        public string Setting(Profile p, string key) { lock (gate) return p.Settings.TryGetValue(key, out var v) ? v : null; }

        /// <summary>A sticker won from a 2025 envelope: kept in the collection, and one envelope fewer is left.</summary>
        public void AddEventSticker(Profile p, int stickerId)
        {
            lock (gate)
            {
                p.Tet2025.Add(stickerId);
                if (p.EnvelopesLeft > 0) p.EnvelopesLeft--;
            }
        }

        /// <summary>Keeps the order with the user and returns a copy of the parent's details it updates.</summary>
        public Order AddOrder(User u, Order o)
        {
            lock (gate)
            {
                u.Orders.Add(o);
                var p = u.Parent;
                string Pick(string now, string old) => string.IsNullOrEmpty(now) ? old : now;
                p.Name = Pick(o.Name, p.Name); p.Phone = Pick(o.Phone, p.Phone); p.Address = Pick(o.Address, p.Address);
                p.YearOfBirth = Pick(o.YearOfBirth, p.YearOfBirth); p.IsParent = Pick(o.IsParent, p.IsParent);
                return new Order { Name = p.Name, Phone = p.Phone, Address = p.Address, YearOfBirth = p.YearOfBirth, IsParent = p.IsParent };
            }
        }

        public User FindUser(int userId) { lock (gate) return users.FirstOrDefault(x => x.Id == userId); }

        public User FindUserByPhone(string phone) { lock (gate) return users.FirstOrDefault(x => x.Phone == phone); }

        public Profile FindProfile(int profileId) { lock (gate) return users.SelectMany(x => x.Profiles).FirstOrDefault(x => x.Id == profileId); }

        /// <summary>
        /// For tests only (no route calls it): gives the user the English and Math packages with
        /// these many days left, activated now.
        /// </summary>
        public void SetVip(int userId, int daysVip, int daysVipMath = 0)
        {
            lock (gate)
            {
                var u = users.First(x => x.Id == userId);
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                u.DaysVip = daysVip;
                u.DaysVipMath = daysVipMath;
                if (daysVip > 0) u.PaidAt["LORRORIX"] = now; else u.PaidAt.Remove("LORRORIX");
                if (daysVipMath > 0) u.PaidAt["BABIMATHS"] = now; else u.PaidAt.Remove("BABIMATHS");
            }
        }
    }
}
