// Stand-in for the PlayFab client SDK (PlayFabClientAPI, PlayFabError): the sign-in service is not rebuilt. A login
// succeeds while Application.internetReachability is not NotReachable, and the client is then logged in with a PlayFabId
// made from the id it gave (Engine.Reset logs it out); without a network the login fails through its error callback.
// GetTime answers with this machine's UTC time. UpdatePlayerStatistics and UpdateUserData are answered through their
// result callback while logged in, and fail through their error callback while nobody is.
// Answers come on the next frame, as a web call's would.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ApiEndpoint;
        public string ErrorMessage;
        public string GenerateErrorReport() => ApiEndpoint + ": " + ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        static string playFabId;
        static PlayFabClientAPI() { Engine.Resetting += () => playFabId = null; }

        public static bool IsClientLoggedIn() => playFabId != null;

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Engine.Later(() => resultCallback?.Invoke(new GetTimeResult { Time = DateTime.UtcNow }));
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Fail("/Client/LoginWithCustomID", "Cannot reach the server: no network.", errorCallback);
                return;
            }
            Engine.Later(() =>
            {
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(request.CustomId ?? ""));
                playFabId = Convert.ToHexString(hash, 0, 8);
                resultCallback?.Invoke(new LoginResult { PlayFabId = playFabId });
            });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Answer("/Client/UpdatePlayerStatistics", new UpdatePlayerStatisticsResult(), resultCallback, errorCallback);

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Answer("/Client/UpdateUserData", new UpdateUserDataResult(), resultCallback, errorCallback);

        static void Answer<T>(string api, T result, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (IsClientLoggedIn()) Engine.Later(() => resultCallback?.Invoke(result));
            else Fail(api, "Must be logged in to call this method", errorCallback);
        }

        static void Fail(string api, string message, Action<PlayFabError> errorCallback)
        {
            var error = new PlayFabError { ApiEndpoint = api, ErrorMessage = message };
            Engine.Later(() =>
            {
                Debug.Log("PlayFab " + error.GenerateErrorReport());
                errorCallback?.Invoke(error);
            });
        }
    }
}
