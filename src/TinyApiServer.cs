/*
 * Sends JSON requests to HTTP gateways through Unity's WWW, one at a time per queue, and tracks
 * server time and the auth token from the replies. Game requests use a queue created by Initialize
 * and are pumped by a coroutine. Tools requests use a separate queue set up by InitializeForTools
 * and advance only when UpdateToolsRequests is polled. Both queues share the request-id counter
 * and ProcessResponse, which routes transport errors, special-case flags and normal replies to the
 * matching callbacks. The last reply's serverTime, advanced by the local clock, backs all the time
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIDALIN.ArenaStars;
using UnityEngine;

public static class TinyApiServer
{
    public const float SERVER_SYNC_TIME = 15f;
    
    /// <summary>
    /// Shared by the game and tools queues and pre-incremented on send, so ids start at 1 and never
    /// repeat across the two.
    /// </summary>
    private static int _currentRequestId = 0;
    /// <summary>
    /// Replaced by SetPlayerIdAndToken or by a non-empty newAuthToken in any reply, and read again
    /// each time an authenticated request is built.
    /// </summary>
    private static string _authToken = string.Empty;
    
    /// <summary>
    /// Non-null while a game request is in flight; TrySendingRequest sends nothing until WaitForWWW
    /// clears it.
    /// </summary>
    private static BaseServerRequest _currentRequest;
    private static Queue<BaseServerRequest> _queuedRequests;
    private static WWW _currentWWW;
    private static uint _playerId;
    private static string _rootGatewayUrl;
    private static string _gameGatewayUrl;
    private static string _version;

    private static List<string> _staticUrls;
    /// <summary>
    /// Position in _staticUrls, advanced only by NextStaticURL.
    /// </summary>
    private static int _staticUrlIndex;

    public static uint PlayerId 
    { 
        get { return _playerId; } 
    }

    public static string AuthToken
    { 
        get { return _authToken; } 
    }

    public static string CurrentStaticDataUrl
    {
        get
        {
            // Empty string once every static URL has been tried; SetStaticUrls must have run
            // first, because the list is read directly.
            return _staticUrlIndex < _staticUrls.Count ? _staticUrls[_staticUrlIndex] : string.Empty;
        }
    }

    /// <summary>
    /// Moves to the next static URL and reports whether one remains. With two URLs, the first call
    /// returns true and the second false.
    /// </summary>
    public static bool NextStaticURL()
    {
        _staticUrlIndex++;
        return _staticUrlIndex < _staticUrls.Count;
    }


    #region Tools API


    private static string _toolGatewayUrl;
    private static ITinyApiServerCallbacks _callback;
    private static Action<SpecialCaseServerResponse> _toolServerErrorCallback;

    private static BaseServerRequest _currentToolsRequest;
    private static Queue<BaseServerRequest> _queuedToolsRequests;
    private static WWW _currentToolsWWW;

    /// <summary>
    /// Creates the tools queue only once, so a second call keeps any queued tools requests while
    /// updating the URL, the callback and the fixed version.
    /// </summary>
    public static void InitializeForTools(string toolUrl, Action<SpecialCaseServerResponse> serverErrorCallback)
    {
        if (_queuedToolsRequests == null)
        {
            _queuedToolsRequests = new Queue<BaseServerRequest>();
        }
        _version = "0.10.3";
        _toolGatewayUrl = toolUrl;
        _toolServerErrorCallback = serverErrorCallback;
    }

    /// <summary>
    /// A trailing slash is stripped and the last path segment becomes the function name, so "a/b/"
    /// becomes endpoint "a/b" with function "b". The tools gateway is prepended at send time rather
    /// than stored on the request.
    /// </summary>
    public static void SendRequestFromTools(string endpoint, BaseServerRequest request,
        Action<string> completeCallback, Action<string> errorCallback = null)
    {
        var index = endpoint.LastIndexOf("/");
        if (index == endpoint.Length - 1)
        {
            endpoint = endpoint.RemoveLastOccurance("/");
        }
        var splitEndpoints = endpoint.Split('/');
        request.function = splitEndpoints[splitEndpoints.Length - 1];
        request.endpoint = endpoint;
        request.completeCallback = completeCallback;
        request.errorCallback = errorCallback;
        // Queued before the send attempt, so if another tools request is in flight this one waits
        // its turn.
        _queuedToolsRequests.Enqueue(request);
        TrySendingToolsRequest();
    }

    private static void TrySendingToolsRequest()
    {
        if (_currentToolsRequest != null)
            return;
        if (_queuedToolsRequests.Count == 0)
            return;
        
        _currentToolsRequest = _queuedToolsRequests.Dequeue();
        // The id and version are stamped at send time, not at enqueue time.
        _currentToolsRequest.requestId = ++_currentRequestId;
        _currentToolsRequest.version = _version;
        
        string url = _toolGatewayUrl + "/" + _currentToolsRequest.endpoint;
        _currentToolsWWW = CreateWWWRequest(url, _currentToolsRequest);
    }

    /// <summary>
    /// Must be called regularly, such as each frame; tools replies are handled only here, and
    /// handling one starts the next queued request.
    /// </summary>
    public static void UpdateToolsRequests()
    {
        if (_currentToolsWWW != null && _currentToolsWWW.isDone)
        {
            ProcessResponse(_currentToolsWWW, _currentToolsRequest);
            _currentToolsRequest = null;
            // Both fields are cleared before TrySendingToolsRequest, whose guard would otherwise
            // still see a request in flight.
            _currentToolsWWW = null;
            TrySendingToolsRequest();
        }
    }

    #endregion

    /// <summary>
    /// Server time in Unix seconds from the last normal reply. Before any reply it is 0, so
    /// CurrentUnixTime just counts seconds since startup.
    /// </summary>
    private static int _lastServerTime;
    private static float _realtimeAtLastResponse;

    public static int CurrentUnixTime 
    {
        get
        {
            // Server time is extrapolated from the last response using the local clock since that
            // response. For example, a serverTime of 1000 received 7.9 s ago gives 1007, because
            // the cast truncates. The local clock counts from startup, so it does not reset on level load.
            float deltaTime = Time.realtimeSinceStartup - _realtimeAtLastResponse;
            return _lastServerTime + (int)deltaTime;
        }
    }

    public static DateTime CurrentDateTime
    {
        get
        {
            return CurrentUnixTime.UnixTimeSecondsToDateTime();
        }
    }

    /// <summary>
    /// Both bounds are exclusive: a start equal to now does not count as started.
    /// </summary>
    public static bool StartAndEndWithinCurrentTime(DateTime start, DateTime end)
    {
        DateTime currentDateTime = CurrentDateTime;
        return start < currentDateTime && end > currentDateTime;
    }

    /// <summary>
    /// Converts end to Unix seconds against the epoch, then measures from the extrapolated server
    /// time; the result is negative once end has passed.
    /// </summary>
    public static TimeSpan GetTimeSpanLeft(DateTime end)
    {
        int end_unixTimestamp = (int)(end - TinyStringExtensions.EpochTime).TotalSeconds;
        return GetTimeSpanUntil(end_unixTimestamp);
    }

    /// <summary>
    /// Returns end itself as Unix seconds; the current time is not subtracted.
    /// </summary>
    public static int GetTimeLeftUnix(DateTime end)
    {
        return (int)(end - TinyStringExtensions.EpochTime).TotalSeconds;
    }

    /// <summary>
    /// Positive for future timestamps and negative for past ones; GetTimeSpanFrom is its mirror.
    /// </summary>
    public static TimeSpan GetTimeSpanUntil(int unixTimestamp)
    {
        return TimeSpan.FromSeconds(unixTimestamp - CurrentUnixTime);
    }

    public static int GetSecondsUntil(int unixTimestamp)
    {
        return unixTimestamp - CurrentUnixTime;
    }

    public static TimeSpan GetTimeSpanFrom(int unixTimestamp)
    {
        return TimeSpan.FromSeconds(CurrentUnixTime - unixTimestamp);
    }

    /// <summary>
    /// Reflects only the game queue; InitializeForTools does not make this true.
    /// </summary>
    public static bool IsInitialized
    {
        get { return _queuedRequests != null; }
    }

    /// <summary>
    /// Game requests go to the root URL plus "/v" and the version, so root R with version 2 gives
    /// R/v2, while CheckVersion uses the bare root. The queue is replaced, so requests queued
    /// before a second call are dropped.
    /// </summary>
    public static void Initialize(string url, string version, ITinyApiServerCallbacks callback)
    {
        _callback = callback;
        _rootGatewayUrl = url;
        _gameGatewayUrl = url + "/v" + version;
        _version = version;
        
        _queuedRequests = new Queue<BaseServerRequest>();
    }

    /// <summary>
    /// Each base URL gets the same "/v" suffix as the game gateway, using the version current at
    /// this call, so this belongs after Initialize.
    /// </summary>
    public static void SetStaticUrls(string[] staticUrls)
    {
        _staticUrls = new List<string>();
        for (int i = 0; i < staticUrls.Length; ++i)
        {
            string url = staticUrls[i];
            _staticUrls.Add(url + "/v" + _version);
        }
    }

    public static void SetPlayerIdAndToken(uint playerId, string authToken)
    {
        _playerId = playerId;
        _authToken = authToken;
    }

    /// <summary>
    /// Queued on the game queue like any other request, but sent to the unversioned root and
    /// without a function name.
    /// </summary>
    public static void CheckVersion(Action<string> completeCallback, Action<string> errorCallback)
    {
        BaseServerRequest request = new BaseServerRequest();
        request.url = _rootGatewayUrl;
        request.endpoint = "version.php";
        request.completeCallback = completeCallback;
        request.errorCallback = errorCallback;
        _queuedRequests.Enqueue(request);
        TrySendingRequest();
    }

    public static void SendRequest(string endpoint, BaseServerRequest request,
        Action<string> completeCallback = null, Action<string> errorCallback = null)
    {
        var index = endpoint.LastIndexOf("/");
        if (index == endpoint.Length - 1)
        {
            endpoint = endpoint.RemoveLastOccurance("/");
        }
        var splitEndpoints = endpoint.Split('/');
        request.function = splitEndpoints[splitEndpoints.Length - 1];
        request.url = _gameGatewayUrl;
        request.endpoint = endpoint;
        request.completeCallback = completeCallback;
        request.errorCallback = errorCallback;    
        _queuedRequests.Enqueue(request);
        TrySendingRequest();
    }

    /// <summary>
    /// One game request at a time: the next one is dequeued only when none is in flight.
    /// </summary>
    private static void TrySendingRequest()
    {
        if (_currentRequest != null)
            return;
        if (_queuedRequests.Count == 0)
            return;
        
        _currentRequest = _queuedRequests.Dequeue();
        _currentRequest.requestId = ++_currentRequestId;
        _currentRequest.version = _version;
        // Each request carries its own base URL, so version checks and game calls can share the
        // queue.
        string url = _currentRequest.url + "/" + _currentRequest.endpoint;
        _currentWWW = CreateWWWRequest(url, _currentRequest);
        
        // The coroutine waits for the reply; the WWW starts loading when it is created.
        MonoBehaviorUtility.StartCR(WaitForWWW());
    }

    /// <summary>
    /// Yielding a WWW suspends the coroutine until the download finishes. The reply is then
    /// handled, and _currentRequest is cleared before TrySendingRequest so its guard lets the next
    /// request through.
    /// </summary>
    private static System.Collections.IEnumerator WaitForWWW()
    {
        yield return _currentWWW;

        ProcessResponse(_currentWWW, _currentRequest);
        _currentRequest = null;
        _currentWWW = null;
        TrySendingRequest();
    }

    /// <summary>
    /// Deserializes with JsonUtility and returns false, with an error log, when that yields null;
    /// callers use it on the text passed to completeCallback.
    /// </summary>
    public static bool GetResponseOfType<T>(string response, out T responseObj)
        where T : BaseServerResponse, new()
    {
        bool success = true;
        responseObj = JsonUtility.FromJson<T>(response);
        if (responseObj == null)
        {
            success = false;
            UnityEngine.Debug.LogError("[ServerManager] ==> GetResponseOfType Failed Type:" + typeof(T).Name);
        }

        return success;
    }

    /// <summary>
    /// Authenticated requests get the current player id and token here, at send time, so a token
    /// refreshed by the previous reply is used by the next request.
    /// </summary>
    private static WWW CreateWWWRequest(string url, BaseServerRequest request)
    {
        if (request is AuthenticatedServerRequest)
        {
            AuthenticatedServerRequest authenticatedRequest = request as AuthenticatedServerRequest;
            authenticatedRequest.playerId = _playerId;
            authenticatedRequest.authToken = _authToken;
        }
        
        string jsonToSend = JsonUtility.ToJson(request);
        // The JSON is sent as UTF-8.
        byte[] rawBytes = Encoding.UTF8.GetBytes(jsonToSend.ToCharArray());
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        // Passing a body makes WWW send a POST with the JSON content type.
        WWW requestWWW = new WWW(url, rawBytes, headers);
        return requestWWW;
    }

    /// <summary>
    /// Transport errors go to errorCallback or the log; a successful but empty reply calls nothing.
    /// </summary>
    private static void ProcessResponse(WWW wwwRequest, BaseServerRequest request)
    {
        if(string.IsNullOrEmpty(wwwRequest.error) == false)
        {
            if (request.errorCallback != null)
            {
                request.errorCallback(wwwRequest.error);
            }
            else
            {
                Debug.LogError(wwwRequest.error);
            }
        }
        else
        {
            if (string.IsNullOrEmpty(wwwRequest.text) == false)
            {
                string responseText = wwwRequest.text;

                // Special-case replies end processing here, so they neither update server time nor
                // reach completeCallback.
                bool specialCase = HandleSpecialCases(responseText);
                if (specialCase)
                {
                    return;
                }
                
                // Parsed as the base response to read the shared fields; the caller gets the raw
                // text to parse into its own type.
                BaseServerResponse response = JsonUtility.FromJson<BaseServerResponse>(responseText);
                _lastServerTime = response.serverTime;
                _realtimeAtLastResponse = Time.realtimeSinceStartup;
                
                // -1 means no scheduled time, so the callback is told only about real ones.
                if (response.maintenanceStartUnixTime != -1 && _callback != null)
                {
                    _callback.SetMaintenanceModeTime(response.maintenanceStartUnixTime);
                }
            
                if (response.newVersionStartUnixTime != -1 && _callback != null)
                {
                    _callback.SetNewVersionTime(response.newVersionStartUnixTime);
                }

                // An empty or missing token leaves the current one in place.
                if (!response.newAuthToken.IsNullOrEmpty())
                {
                    _authToken = response.newAuthToken;
                }

                if (request.completeCallback != null)
                {
                    request.completeCallback(responseText);
                }
            }
        } // success
    }

    /// <summary>
    /// Checks the flags in a fixed order and handles only the first one set: maintenance, high
    /// load, version mismatch, error, invalid session, banned. Returns true when a flag was
    /// handled.
    /// </summary>
    private static bool HandleSpecialCases(string responseText)
    {
        var response = JsonUtility.FromJson<SpecialCaseServerResponse>(responseText);
        if (response.inMaintenance)
        {
            _callback.InMaintenanceModeCallback();
            return true;
        }
        else if (response.highLoad)
        {
            _callback.HighLoadCallback();
            return true;
        }
        else if (response.versionMismatch)
        {
            _callback.VersionMismatchCallback(response.currentServerVersion);
            return true;
        }
        else if (response.error)
        {
            // Like a normal reply's scheduled times, the error branch checks _callback for null,
            // because tools mode may have no game callback. The other branches assume Initialize
            // has run.
            if (_callback != null)
            {
                _callback.ServerErrorCallback(response);
            }
            if (_toolServerErrorCallback != null)
            {
                // Tools get the same error response as the game callback, and both may run.
                _toolServerErrorCallback.SafeInvoke(response);
            }
            return true;
        }
        else if (response.invalidSession)
        {
            _callback.InvalidSessionCallback();
            return true;
        }
        else if (response.banned)
        {
            _callback.Banned(response.bannedPlayerId);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Time from now until the given Unix time, formatted by ToHMSTimeLeftString.
    /// </summary>
    public static string GetTimeLeftString(int finalEndUnixTime)
    {
        return GetTimeSpanUntil(finalEndUnixTime).ToHMSTimeLeftString();
    }

    public static float DEBUG_NetworkDelay;
}
