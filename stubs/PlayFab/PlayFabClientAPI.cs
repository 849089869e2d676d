// Stand-in for the PlayFab SDK (the game's server; package not available here): login with a device id, title data from a local JSON file, recorded player events, offline for a number of calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = "BUYMORE";
    }

    public class PlayFabError
    {
        public string ErrorMessage;

        /// <summary>
        /// Returns only the message, while the SDK's report also lists the error details.
        /// </summary>
        public string GenerateErrorReport()
        {
            return ErrorMessage;
        }
    }

    public static class PlayFabClientAPI
    {
        public static readonly List<WriteClientPlayerEventRequest> playerEvents = new List<WriteClientPlayerEventRequest>();

        /// <summary>
        /// Accounts live only in this process's memory, so a restart forgets them, whereas PlayFab
        /// keeps them on its server.
        /// </summary>
        private static readonly HashSet<string> accounts = new HashSet<string>();
        private static string offlineSetting;
        private static int failedCalls;

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest pRequest, Action<LoginResult> pResultCallback, Action<PlayFabError> pErrorCallback)
        {
            if (Offline(pErrorCallback))
            {
                return;
            }
            string id = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(pRequest.AndroidDeviceId ?? ""))).Substring(0, 16);
            bool known = accounts.Contains(id);
            if (!known && pRequest.CreateAccount != true)
            {
                NextFrame.Run(() => pErrorCallback?.Invoke(new PlayFabError { ErrorMessage = "User not found" }));
                return;
            }
            accounts.Add(id);
            LoginResult result = new LoginResult { PlayFabId = id, NewlyCreated = !known, InfoResultPayload = new GetPlayerCombinedInfoResultPayload() };
            // Of InfoRequestParameters only GetTitleData is honoured; PlayFab would also fill the
            // other requested parts of the payload.
            if (pRequest.InfoRequestParameters != null && pRequest.InfoRequestParameters.GetTitleData)
            {
                result.InfoResultPayload.TitleData = ReadTitleData();
            }
            NextFrame.Run(() => pResultCallback?.Invoke(result));
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest pRequest, Action<WriteEventResponse> pResultCallback, Action<PlayFabError> pErrorCallback, object pCustomData = null, Dictionary<string, string> pExtraHeaders = null)
        {
            if (Offline(pErrorCallback))
            {
                return;
            }
            playerEvents.Add(pRequest);
            // EventId is the running count of recorded events, not an id issued by PlayFab.
            WriteEventResponse response = new WriteEventResponse { EventId = playerEvents.Count.ToString() };
            NextFrame.Run(() => pResultCallback?.Invoke(response));
        }

        // PLAYFAB_OFFLINE=N: the network is unreachable for the next N calls (counted afresh when the setting changes)
        private static bool Offline(Action<PlayFabError> pErrorCallback)
        {
            string setting = Environment.GetEnvironmentVariable("PLAYFAB_OFFLINE");
            if (setting != offlineSetting)
            {
                offlineSetting = setting;
                failedCalls = 0;
            }
            int.TryParse(setting, out int calls);
            if (failedCalls >= calls)
            {
                return false;
            }
            failedCalls++;
            NextFrame.Run(() => pErrorCallback?.Invoke(new PlayFabError { ErrorMessage = "Cannot connect to PlayFab: the network is unreachable" }));
            return true;
        }

        private static Dictionary<string, string> ReadTitleData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            string path = Environment.GetEnvironmentVariable("PLAYFAB_TITLEDATA");
            if (string.IsNullOrEmpty(path))
            {
                return data;
            }
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
                {
                    data[entry.Name] = entry.Value.ValueKind == JsonValueKind.String ? entry.Value.GetString() : entry.Value.GetRawText();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("PlayFab: title data " + path + " not read: " + e.Message);
            }
            return data;
        }
    }
}
