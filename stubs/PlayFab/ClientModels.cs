// Stand-in for the PlayFab SDK's PlayFab.ClientModels (package not available here): the request and result types the game uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetTitleData;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public Dictionary<string, string> TitleData;
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string TitleId;
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    /// <summary>
    /// PlayFab's LoginResult has more fields, such as SessionTicket; only these three exist here.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class WriteClientPlayerEventRequest
    {
        public string EventName;
        public Dictionary<string, object> Body;
    }

    public class WriteEventResponse
    {
        public string EventId;
    }
}
