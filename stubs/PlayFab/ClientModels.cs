// Stand-in for PlayFab.ClientModels: the request and result models of the client calls the stand-in API answers.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class PlayFabRequestCommon { }

    public class PlayFabResultCommon { }

    public class GetTimeRequest : PlayFabRequestCommon { }
    public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon { public string CustomId; public bool? CreateAccount; }
    /// <summary>
    /// LoginResult carries only PlayFabId here; the SDK's result also has fields such as
    /// SessionTicket and NewlyCreated.
    /// </summary>
    public class LoginResult : PlayFabResultCommon { public string PlayFabId; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

    public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult : PlayFabResultCommon { }
}
