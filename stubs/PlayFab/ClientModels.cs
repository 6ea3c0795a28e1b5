// Stand-in for PlayFab.ClientModels: the request and result models of the client calls the stand-in API answers.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class PlayFabRequestCommon { }

    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }

    public class GetTimeRequest : PlayFabRequestCommon { }
    public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon { public string TitleId; public string CustomId; public bool? CreateAccount; }
    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon { public string TitleId; public string AndroidDeviceId; public string OS; public string AndroidDevice; public bool? CreateAccount; }
    public class LoginResult : PlayFabResultCommon { public string PlayFabId; public string SessionTicket; public bool NewlyCreated; public DateTime? LastLoginTime; }

    public class StatisticUpdate { public string StatisticName; public int Value; public uint? Version; }
    public class StatisticValue { public string StatisticName; public int Value; public uint Version; }
    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }
    public class GetPlayerStatisticsRequest : PlayFabRequestCommon { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult : PlayFabResultCommon { public List<StatisticValue> Statistics; }

    public enum UserDataPermission { Private, Public }
    public class UserDataRecord { public string Value; public DateTime LastUpdated; public UserDataPermission? Permission; }
    public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; public List<string> KeysToRemove; public UserDataPermission? Permission; }
    public class UpdateUserDataResult : PlayFabResultCommon { public uint DataVersion; }
    public class GetUserDataRequest : PlayFabRequestCommon { public List<string> Keys; public string PlayFabId; public uint? IfChangedFromDataVersion; }
    public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; public uint DataVersion; }

    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }
    public class GetLeaderboardRequest : PlayFabRequestCommon { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }
}
