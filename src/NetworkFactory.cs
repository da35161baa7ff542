using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The connection to the game server. Listeners may be added before the connection exists; the
/// peer connects when the scene starts and is serviced every frame, which delivers the events.
/// </summary>
public class NetworkFactory : MonoBehaviour, IPhotonPeerListener
{
    private static readonly Dictionary<EventCode, Action<EventData>> _eventListeners = new Dictionary<EventCode, Action<EventData>>();
    private static readonly Dictionary<SubEventCode, Action<EventData>> _subEventListeners = new Dictionary<SubEventCode, Action<EventData>>();
    private static PhotonPeer _peer;

    private void Awake()
    {
        _peer = new PhotonPeer(this);
        _peer.Connect(GameManager.Settings.GameServer, "Hope");
    }

    private void Update()
    {
        _peer?.Service();
    }

    private void OnDestroy()
    {
        _peer?.Disconnect();
        _peer = null;
    }

    public static void AddEventListener(EventCode code, Action<EventData> handler)
    {
        Change(_eventListeners, code, handler, true);
    }

    public static void RemoveEventListener(EventCode code, Action<EventData> handler)
    {
        Change(_eventListeners, code, handler, false);
    }

    public static void AddSubEventListener(SubEventCode code, Action<EventData> handler)
    {
        Change(_subEventListeners, code, handler, true);
    }

    public static void RemoveSubEventListener(SubEventCode code, Action<EventData> handler)
    {
        Change(_subEventListeners, code, handler, false);
    }

    /// <summary>Adds the handler to the code's listeners, or removes it.</summary>
    private static void Change<TCode>(Dictionary<TCode, Action<EventData>> listeners, TCode code, Action<EventData> handler, bool add)
    {
        listeners.TryGetValue(code, out var current);
        listeners[code] = add ? current + handler : current - handler;
    }

    /// <summary>Sends one operation: parameter 0 is the code, 1..n the arguments.</summary>
    public static void SendOperationEvent(OperationEventCode code, params object[] args)
    {
        var parameters = new Dictionary<byte, object> { [0] = code };
        for (int i = 0; i < args.Length; i++)
        {
            parameters[(byte)(i + 1)] = args[i];
        }
        if (_peer == null)
        {
            Debug.LogErrorFormat("NetworkFactory: not connected, {0} not sent", code);
            return;
        }
        _peer.SendOperation((byte)EventCode.Operation, parameters);
    }

    /// <summary>The web API's answer to a sign-in: the game's token for this player.</summary>
    public class DiscuzLoginResponse
    {
        public string Token;
    }

    /// <summary>
    /// Hands a finished web request's text to onSuccess; on failure shows errorTitle with the error
    /// in the top message and hands the error to onError.
    /// </summary>
    public static void PostRequest(UnityWebRequest webRequest, string errorTitle, Action<string> onSuccess, Action<string> onError)
    {
        if (webRequest.result == UnityWebRequest.Result.Success)
        {
            onSuccess(webRequest.downloadHandler.text);
            return;
        }
        Debug.LogErrorFormat("{0}: {1}", errorTitle, webRequest.error);
        Components.IPL.Scripts.TopMessageViewModel.Show(errorTitle + ":" + webRequest.error);
        onError(webRequest.error);
    }

    public void OnEvent(EventData eventData)
    {
        Action<EventData> listeners;
        if (eventData.Code == (byte)EventCode.SubEvent)
        {
            _subEventListeners.TryGetValue((SubEventCode)Convert.ToInt16(eventData.Parameters[0]), out listeners);
        }
        else
        {
            _eventListeners.TryGetValue((EventCode)eventData.Code, out listeners);
        }
        if (listeners == null) return;
        foreach (Action<EventData> listener in listeners.GetInvocationList())
        {
            try
            {
                listener(eventData);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
