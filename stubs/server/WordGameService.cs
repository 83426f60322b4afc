// Part of the stand-in for the game's servers: the /services/WordGame calls and the state they move.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WordGameServer
{
    public class WordGameService
    {
        const double OnlineWindow = 12;
        const double QueueWindow = 5;
        const int StartRuby = 50;

        static readonly HashSet<string> Names = new HashSet<string>
        {
            "Login", "Country", "GetListInviteable", "GetListTopScore", "FriendScore", "AddFriendList",
            "RequestFriends", "AnswerFriendRequest", "CheckStatus", "SendRequest", "SetRequestStatus",
            "PlayOnline", "CancelPlayOnline", "DataOnline", "SubmitScore", "UpdateRuby", "AddWord",
            "GetBonusPack", "MonthChallenge", "GetChallenge", "SetChallenge", "PuzzlePacks",
            "GetWordPicLevel", "SubmitWordPicScore", "SubmitWordCompoundScore"
        };

        readonly object sync = new object ();
        readonly Stopwatch clock = Stopwatch.StartNew ();
        readonly Random random = new Random ();
        readonly double botAfter;

        readonly List<User> users = new List<User> ();
        readonly List<User> bots;
        readonly List<OnlineLevel> levels;
        readonly List<Challenge> challenges;
        readonly List<int[]> friendRequests = new List<int[]> ();
        readonly List<Invitation> invitations = new List<Invitation> ();
        readonly Dictionary<int, Wait> waiting = new Dictionary<int, Wait> ();
        readonly string countries, bonusPack, puzzlePacks, wordPic;
        int roomCounter;

        public string Location { get; private set; }

        public WordGameService (string dataDir, double botAfterSeconds)
        {
            botAfter = botAfterSeconds;
            Func<string, string> read = name => File.ReadAllText (Path.Combine (dataDir, name));
            bots = JsonConvert.DeserializeObject<List<User>> (read ("bots.json"));
            levels = JsonConvert.DeserializeObject<List<OnlineLevel>> (read ("online_levels.json"));
            challenges = JsonConvert.DeserializeObject<List<Challenge>> (read ("challenges.json"));
            Func<string, string> compact = name => JToken.Parse (read (name)).ToString (Formatting.None);
            countries = compact ("countries.json");
            bonusPack = compact ("bonus_pack.json");
            puzzlePacks = compact ("puzzle_packs.json");
            wordPic = compact ("word_pic.json");
            Location = compact ("location.json");
        }

        double Now
        {
            get { return clock.Elapsed.TotalSeconds; }
        }

        // Answers a call by name, or null when there is no such call.
        public string Handle (string name, NameValueCollection f)
        {
            if (!Names.Contains (name)) return null;
            lock (sync)
            {
                User me = Caller (Get (f, "id"), Get (f, "fbid"));
                switch (name)
                {
                    case "Login": return Login (me, f);
                    case "Country": return countries;
                    case "GetListInviteable":
                        return UserData (users.Where (u => u != me && Online (u)));
                    case "GetListTopScore":
                        return UserData (users.Concat (bots).OrderByDescending (u => u.Score).Take (50));
                    case "FriendScore": return FriendScore (me, Get (f, "fbids"));
                    case "AddFriendList":
                        string text = Get (f, "text").Trim ();
                        return UserData (users.Where (u => u != me &&
                            u.NickName.IndexOf (text, StringComparison.OrdinalIgnoreCase) >= 0));
                    case "RequestFriends": return RequestFriends (me, Get (f, "friendsId"));
                    case "AnswerFriendRequest":
                        return AnswerFriendRequest (me, Int (f, "frid", -1), Int (f, "isApproved", 0) == 1);
                    case "CheckStatus": return CheckStatus (me, f);
                    case "SendRequest": return SendRequest (me, Get (f, "toId"), Get (f, "msg"), Int (f, "bet", 0));
                    case "SetRequestStatus": return SetRequestStatus (me, Int (f, "result", 0));
                    case "PlayOnline": return PlayOnline (me);
                    case "CancelPlayOnline":
                        waiting.Remove (me.UserId);
                        return "true";
                    case "DataOnline": return DataOnline ();
                    case "SubmitScore":
                        int score = Int (f, "score", 0), other = Int (f, "otherScore", 0);
                        Record (me, score, other);
                        me.Ruby = Int (f, "ruby", me.Ruby);
                        User rival = FindByKey (Get (f, "otherid"));
                        if (rival != null && rival != me)
                            Record (rival, other, score);
                        return "true";
                    case "UpdateRuby":
                        me.Ruby = Int (f, "ruby", me.Ruby);
                        return "true";
                    case "AddWord": return AddWord (Get (f, "word"), Int (f, "type", -1), Int (f, "target", -1));
                    case "GetBonusPack": return bonusPack;
                    case "MonthChallenge": return MonthChallenge (me, Int (f, "Month", 0), Int (f, "Year", 0));
                    case "GetChallenge": return GetChallenge (me, Day (f), f);
                    case "SetChallenge":
                        MarkDone (me, Day (f), f);
                        me.Ruby = Int (f, "ruby", me.Ruby);
                        return "true";
                    case "PuzzlePacks": return puzzlePacks;
                    case "GetWordPicLevel": return wordPic;
                    case "SubmitWordPicScore":
                    case "SubmitWordCompoundScore":
                        return "true";
                }
                return null;
            }
        }

        static string Get (NameValueCollection f, string key)
        {
            return (f [key] ?? "").Trim ();
        }

        static int Int (NameValueCollection f, string key, int fallback)
        {
            int v;
            return int.TryParse (Get (f, key), out v) ? v : fallback;
        }

        static string Day (NameValueCollection f, string key = "day")
        {
            string day = Get (f, key);
            return day.Length > 0 ? day : DateTime.Now.ToString ("yyyy-MM-dd");
        }

        static string Json (object o)
        {
            return JsonConvert.SerializeObject (o);
        }

        User Caller (string id, string fbid)
        {
            User u = fbid.Length > 0 ? users.FirstOrDefault (x => x.FBId == fbid)
                : users.FirstOrDefault (x => x.Id == id && x.FBId.Length == 0) ?? users.FirstOrDefault (x => x.Id == id);
            if (u == null)
            {
                u = new User { UserId = users.Count + 1, Id = id, FBId = fbid, Ruby = StartRuby };
                users.Add (u);
            }
            return u;
        }

        // A real user by Facebook id, else by device id.
        User FindByKey (string key)
        {
            if (key.Length == 0) return null;
            return users.FirstOrDefault (x => x.FBId == key) ?? users.FirstOrDefault (x => x.Id == key);
        }

        bool Online (User u)
        {
            return Now - u.LastPoll <= OnlineWindow && u.Status != 2;
        }

        User Mark (User u)
        {
            u.IsOnline = Online (u);
            return u;
        }

        // A match's result for one of its players.
        static void Record (User u, int score, int otherScore)
        {
            u.Score += score;
            if (score > otherScore) u.Win++;
            if (score < otherScore) u.Lose++;
        }

        string UserData (IEnumerable<User> list)
        {
            return Json (new { Users = list.Select (Mark).ToArray () });
        }

        string Login (User me, NameValueCollection f)
        {
            string v;
            if ((v = Get (f, "nickname")).Length > 0) me.NickName = v;
            if ((v = Get (f, "country_code")).Length > 0) me.Country = v;
            if ((v = Get (f, "city")).Length > 0) me.City = v;
            if ((v = Get (f, "avatar")).Length > 0) me.Avatar = v;
            me.LastPoll = Now;
            User[] requests = friendRequests.Where (r => r [1] == me.UserId)
                .Select (r => users.FirstOrDefault (u => u.UserId == r [0])).Where (u => u != null).ToArray ();
            HashSet<int> done;
            bool hasChallenge = !me.Done.TryGetValue (Day (f, "date"), out done) || challenges.Any (c => !done.Contains (c.ChallengeId));
            return Json (new
            {
                usr = Mark (me),
                frequest = requests.Select (Mark).ToArray (),
                haschall = hasChallenge,
                hasDailyGame = true,
                musicBg = "menu.mp3"
            });
        }

        string FriendScore (User me, string fbids)
        {
            var ids = new HashSet<string> (fbids.Split (',').Select (s => s.Trim ()).Where (s => s.Length > 0));
            return UserData (users.Where (u => u != me && (me.Friends.Contains (u.UserId) || ids.Contains (u.FBId))));
        }

        string RequestFriends (User me, string friendsId)
        {
            foreach (string s in friendsId.Split (','))
            {
                int id;
                if (!int.TryParse (s.Trim (), out id) || id == me.UserId || me.Friends.Contains (id)) continue;
                if (!users.Any (u => u.UserId == id)) continue;
                if (friendRequests.Any (r => r [0] == me.UserId && r [1] == id)) continue;
                friendRequests.Add (new [] { me.UserId, id });
            }
            return "true";
        }

        string AnswerFriendRequest (User me, int from, bool approved)
        {
            friendRequests.RemoveAll (r => r [0] == from && r [1] == me.UserId);
            User other = users.FirstOrDefault (u => u.UserId == from);
            if (approved && other != null && other != me)
            {
                me.Friends.Add (other.UserId);
                other.Friends.Add (me.UserId);
                friendRequests.RemoveAll (r => r [0] == me.UserId && r [1] == from);
            }
            return "true";
        }

        string CheckStatus (User me, NameValueCollection f)
        {
            me.Status = Int (f, "status", me.Status);
            me.LastPoll = Now;
            var infos = new List<object> ();
            // With no friend ids (the top players' list) every other player is answered.
            string ids = Get (f, "friendids");
            foreach (string raw in ids.Length > 0 ? ids.Split (',') : users.Where (u => u != me).Select (u => u.Key))
            {
                string key = raw.Trim ();
                if (key.Length == 0) continue;
                User u = FindByKey (key) ?? bots.FirstOrDefault (b => b.Id == key);
                infos.Add (new
                {
                    FBId = key,
                    Win = u == null ? 0 : u.Win,
                    Lose = u == null ? 0 : u.Lose,
                    Score = u == null ? 0 : u.Score,
                    Ruby = u == null ? 0 : u.Ruby,
                    IsOnline = u != null && Online (u)
                });
            }
            Invitation toMe = invitations.FirstOrDefault (i => i.To == me && i.Result == 0);
            int result = 0;
            Invitation mine = invitations.FirstOrDefault (i => i.From == me);
            if (mine != null && (mine.Result != 0 || !Online (mine.To)))
            {
                result = mine.Result != 0 ? mine.Result : 1;
                invitations.Remove (mine);
            }
            return Json (new
            {
                Users = infos,
                Request = toMe == null ? null : new { playerId = toMe.From.Key, bet = toMe.Bet, msg = toMe.Msg },
                RequestResult = result
            });
        }

        string SendRequest (User me, string toId, string msg, int bet)
        {
            User to = FindByKey (toId);
            if (to == null || to == me || !Online (to)) return "false";
            invitations.RemoveAll (i => i.From == me);
            invitations.Add (new Invitation { From = me, To = to, Bet = bet, Msg = msg });
            return "true";
        }

        string SetRequestStatus (User me, int result)
        {
            Invitation inv = invitations.FirstOrDefault (i => i.To == me && i.Result == 0);
            if (inv == null) return "false";
            if (result == 3) inv.Result = 2;
            else invitations.Remove (inv);
            return "true";
        }

        string PlayOnline (User me)
        {
            double now = Now;
            Wait w;
            if (waiting.TryGetValue (me.UserId, out w) && w.RoomId != null)
            {
                waiting.Remove (me.UserId);
                return Room (1, w.RoomId, w.Other);
            }
            var other = waiting.FirstOrDefault (p => p.Key != me.UserId && p.Value.RoomId == null && now - p.Value.Last <= QueueWindow);
            if (other.Value != null)
            {
                waiting.Remove (me.UserId);
                other.Value.RoomId = NewRoomId ();
                other.Value.Other = me;
                return Room (1, other.Value.RoomId, users.First (u => u.UserId == other.Key));
            }
            if (w == null)
            {
                w = new Wait { First = now };
                waiting [me.UserId] = w;
            }
            w.Last = now;
            if (now - w.First >= botAfter)
            {
                waiting.Remove (me.UserId);
                return Room (2, NewRoomId (), bots [random.Next (bots.Count)]);
            }
            return Room (0, "", null);
        }

        string NewRoomId ()
        {
            return "r" + (++roomCounter) + "x" + random.Next (1000, 10000);
        }

        string Room (int type, string roomId, User other)
        {
            return Json (new
            {
                RoomType = type,
                RoomId = roomId,
                OtherId = other == null ? "" : other.Id,
                OtherFbId = other == null ? "" : other.FBId,
                User = other == null ? null : Mark (other)
            });
        }

        string DataOnline ()
        {
            OnlineLevel l = levels [random.Next (levels.Count)];
            l.WordCount = l.Words.Split (',').Length;
            return Json (l);
        }

        string AddWord (string word, int type, int target)
        {
            word = word.ToUpperInvariant ();
            if (word.Length == 0) return "true";
            if (type == 1)
            {
                OnlineLevel l = levels.FirstOrDefault (x => x.OnlineLevelId == target);
                if (l != null && !l.Words.Split (',').Contains (word)) l.Words += "," + word;
            }
            else if (type == 0)
            {
                Challenge c = challenges.FirstOrDefault (x => x.ChallengeId == target);
                if (c != null && !c.Words.Split (',').Contains (word)) c.Words += "," + word;
            }
            return "true";
        }

        void MarkDone (User me, string day, NameValueCollection f)
        {
            int id = Int (f, "challid", -1);
            if (id < 0) return;
            HashSet<int> done;
            if (!me.Done.TryGetValue (day, out done)) me.Done [day] = done = new HashSet<int> ();
            done.Add (id);
        }

        string MonthChallenge (User me, int month, int year)
        {
            string prefix = year.ToString ("D4") + "-" + month.ToString ("D2") + "-";
            var items = me.Done.Where (p => p.Key.StartsWith (prefix) && p.Value.Count > 0).OrderBy (p => p.Key)
                .Select (p => new { date = p.Key, count = p.Value.Count }).ToArray ();
            return Json (new { items = items });
        }

        string GetChallenge (User me, string day, NameValueCollection f)
        {
            MarkDone (me, day, f);
            HashSet<int> done;
            me.Done.TryGetValue (day, out done);
            foreach (Challenge c in challenges)
            {
                c.IsCompleted = done != null && done.Contains (c.ChallengeId);
            }
            return Json (new { challs = challenges });
        }
    }
}
