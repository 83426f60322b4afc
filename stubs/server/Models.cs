// Part of the stand-in for the game's servers: the records it keeps and answers with.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WordGameServer
{
    public class User
    {
        public int UserId;
        public string Id = "";
        public int Score;
        public int Win;
        public int Lose;
        public int Ruby;
        public int Lv;
        public string FBId = "";
        public string NickName = "";
        public bool IsOnline;
        public string City = "";
        public string Country = "";
        public string Avatar = "";

        [JsonIgnore] public double LastPoll = -1e9;
        [JsonIgnore] public int Status;
        [JsonIgnore] public HashSet<int> Friends = new HashSet<int> ();
        // Finished challenge ids by day (yyyy-MM-dd).
        [JsonIgnore] public Dictionary<string, HashSet<int>> Done = new Dictionary<string, HashSet<int>> ();

        [JsonIgnore] public string Key
        {
            get { return FBId.Length > 0 ? FBId : Id; }
        }
    }

    public class OnlineLevel
    {
        public int OnlineLevelId;
        public string Words = "";
        public string Word = "";
        public string Lang = "en";
        public int WordCount;
        public float Time = 2;
        public bool Validated;
        public float MaxTime = 20;
        public float MinTime = 3;
        public float[] Ratio = new float[0];
    }

    public class Challenge
    {
        public int Ruby;
        public string Word = "";
        public string Words = "";
        public double Target;
        public byte TargetType;
        public int ChallengeId;
        public bool IsCompleted;
        public byte CType;
        public bool Validated;
    }

    // A game invitation: Result 0 while pending, 2 once refused (kept until the inviter hears of it).
    public class Invitation
    {
        public User From;
        public User To;
        public int Bet;
        public string Msg = "";
        public int Result;
    }

    // A player waiting in PlayOnline; RoomId and Other are set once someone pairs with it.
    public class Wait
    {
        public double First;
        public double Last;
        public string RoomId;
        public User Other;
    }
}
