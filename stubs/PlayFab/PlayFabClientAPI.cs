// Stand-in for the PlayFab client SDK (PlayFabClientAPI, PlayFabError): no sign-in service. Nobody is logged in unless a
// test sets LoggedIn (Engine.Reset clears it), GetTime answers with this machine's UTC time, and every call that needs a
// login fails through its error callback.
// Answers come on the next frame, as a web call's would.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode { Unknown, ConnectionError, ServiceUnavailable, NotAuthenticated }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;
        public string GenerateErrorReport() => ApiEndpoint + ": " + ErrorMessage;
        public override string ToString() => GenerateErrorReport();
    }

    public static class PlayFabClientAPI
    {
        public static bool LoggedIn;
        static PlayFabClientAPI() { Engine.Resetting += () => LoggedIn = false; }

        public static bool IsClientLoggedIn() => LoggedIn;

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Engine.Later(() => resultCallback?.Invoke(new GetTimeResult { Time = DateTime.UtcNow, Request = request, CustomData = customData }));
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Fail("/Client/LoginWithCustomID", PlayFabErrorCode.ServiceUnavailable, "No PlayFab service is reachable from this build.", errorCallback, customData);

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Fail("/Client/LoginWithAndroidDeviceID", PlayFabErrorCode.ServiceUnavailable, "No PlayFab service is reachable from this build.", errorCallback, customData);

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => NeedsLogin("/Client/UpdatePlayerStatistics", errorCallback, customData);

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => NeedsLogin("/Client/GetPlayerStatistics", errorCallback, customData);

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => NeedsLogin("/Client/UpdateUserData", errorCallback, customData);

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => NeedsLogin("/Client/GetUserData", errorCallback, customData);

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => NeedsLogin("/Client/GetLeaderboard", errorCallback, customData);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => NeedsLogin("/Client/UpdateUserTitleDisplayName", errorCallback, customData);

        static void NeedsLogin(string api, Action<PlayFabError> errorCallback, object customData)
            => Fail(api, PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method", errorCallback, customData);

        static void Fail(string api, PlayFabErrorCode code, string message, Action<PlayFabError> errorCallback, object customData)
        {
            var error = new PlayFabError { ApiEndpoint = api, HttpCode = 0, HttpStatus = code.ToString(), Error = code, ErrorMessage = message, CustomData = customData };
            Engine.Later(() =>
            {
                Debug.Log("PlayFab " + error.GenerateErrorReport());
                errorCallback?.Invoke(error);
            });
        }
    }
}
