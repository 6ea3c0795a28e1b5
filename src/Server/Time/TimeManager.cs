using System;
using System.Net;
using System.Net.Sockets;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Server.Time
{
    // Times that the player's clock cannot change: PlayFab's server time and an NTP time server's.
    public class TimeManager
    {
        // The NTP server NtpTime asks; the default is this machine.
        public static string ntpServer = "127.0.0.1";
        const int ntpTimeoutMs = 2000;

        public bool IsLoginIn()
        {
            return PlayFabClientAPI.IsClientLoggedIn();
        }

        // Answers with PlayFab's UTC time once it arrives; when PlayFab fails, with NtpTime().
        public void ServerTime(Action<DateTime> callback)
        {
            PlayFabClientAPI.GetTime(new GetTimeRequest(),
                result => callback?.Invoke(result.Time),
                error =>
                {
                    Debug.LogWarning("Server time failed: " + error.GenerateErrorReport());
                    callback?.Invoke(NtpTime().ToUniversalTime());
                });
        }

        // The NTP server's time in local time, like the times it is compared with; this machine's clock
        // when the server does not answer.
        public static DateTime NtpTime()
        {
            try
            {
                var data = new byte[48];
                // Leap indicator 0, version 3, mode 3 (client).
                data[0] = 0x1B;
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.ReceiveTimeout = ntpTimeoutMs;
                    socket.Connect(new IPEndPoint(Dns.GetHostAddresses(ntpServer)[0], 123));
                    socket.Send(data);
                    socket.Receive(data);
                }
                // The transmit timestamp: big-endian seconds and fraction since 1900.
                ulong seconds = (ulong)data[40] << 24 | (ulong)data[41] << 16 | (ulong)data[42] << 8 | data[43];
                ulong fraction = (ulong)data[44] << 24 | (ulong)data[45] << 16 | (ulong)data[46] << 8 | data[47];
                double ms = seconds * 1000.0 + fraction * 1000.0 / 0x100000000L;
                return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ms).ToLocalTime();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("NTP time failed: " + ex.Message);
                return DateTime.Now;
            }
        }
    }
}
