/*
 * Keeps one persistent manager that owns at most one session client and one lobby, and polls both
 * on a fixed interval. The connect methods build a request from a code (3 or 4), the version hash
 * and the server endpoint, then create a client that uses a temporary-cache FileCache. SendRequest
 * then starts the lobby. The combined Try methods call ResetConnections on any failure.
 * HandleConnected and HandleLinkEstablished set the state and the interval, which Update uses
 * while the state is not terminated.
 */
using UnityEngine;

public class CHNetManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake; later instances remove their component and leave this unchanged.
    /// </summary>
    public static CHNetManager Instance;
    private SessionClient _currentSocket;
    private OnlineLobby _currentRoom;

    public const byte RetryLimit = 4;

    private float frameTimer = 0f;   // accumulates time

    #region connectivity
    /// <summary>
    /// SendRequest sets this to connecting, the callbacks set it to connected or hosting, and
    /// ResetConnections sets it to terminated.
    /// </summary>
    private ConnectionState _connectionState;
    public bool IsConnected { get { return _connectionState == ConnectionState.connected; } }

    public bool IsReady { get { return IsConnected && OnlineLobby.Instance.IsHost; } }

    /// <summary>
    /// An active client is reused and reported as success; otherwise the client reference is
    /// replaced with a new one using code 3, and the result of Connect is returned.
    /// </summary>
    public bool TryConnectPrimary(ConnectionSettings connectOptions)
    {
        if (_currentSocket != null && _currentSocket.IsActive())
        {
            return true;
        }

        IRequestBuilder connectionRequest = RequestBuilderFactory.Create();
        connectionRequest.SetRelativeCode(3);
        connectionRequest.SetVersion(VersionHash);
        connectionRequest.SetIP(connectOptions.GetServerAddress());
        connectionRequest.SetPort(connectOptions.GetServerPort());

        FileCache cache = new FileCache(Application.temporaryCachePath);
        _currentSocket = new SessionClient(connectionRequest, connectOptions, cache);

        return _currentSocket.Connect();
    }

    #endregion


    public bool IsConnecting { get { return _connectionState == ConnectionState.connecting; } }

    private void OnApplicationQuit()
    {
        ResetConnections();
    }

    /// <summary>
    /// Unlike the primary path, an active client makes this return false, so TryConnect and TryJoin
    /// then go on to ResetConnections. New clients use code 4.
    /// </summary>
    public bool TryConnectFallback(ConnectionSettings connectOptions)
    {
        if (_currentSocket != null && _currentSocket.IsActive())
        {
            return false;
        }

        IRequestBuilder connectionRequest = RequestBuilderFactory.Create();
        connectionRequest.SetRelativeCode(4);
        connectionRequest.SetVersion(VersionHash);
        connectionRequest.SetIP(connectOptions.GetServerAddress());
        connectionRequest.SetPort(connectOptions.GetServerPort());

        FileCache cache = new FileCache(Application.temporaryCachePath);
        _currentSocket = new SessionClient(connectionRequest, connectOptions, cache);

        return _currentSocket.Connect();
    }

    private void Awake()
    {

        // A second manager destroys only this component, not its GameObject.
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

    }

    public void SetTickRate(ushort tickRate)
    {
        // Seconds per poll: a rate of 30 gives 1/30 ≈ 0.0333 s. A rate of 0 gives float infinity,
        // so Update would never poll.
        _frameDelay = 1f / tickRate;
    }

    public bool SendRequest(string address, ushort port, bool isLocal)
    {
        ConnectionSettings settings = new ConnectionSettings();
        settings.SetLocal(isLocal);
        settings.SetServerAddress(address);
        settings.SetServerPort(port);
        return SendRequest(settings);
    }

    public bool PostRequest(string address, ushort port, bool isLocal)
    {
        ConnectionSettings settings = new ConnectionSettings();
        settings.SetLocal(isLocal);
        settings.SetServerAddress(address);
        settings.SetServerPort(port);
        return SendRequest(settings);
    }

    public bool CanAcceptTraffic()
    {
        // True unless faulted; for the host it is true even when faulted.
        return !IsFaulted() || OnlineLobby.Instance.CheckIsHost();
    }

    private float _frameDelay = 0.033333335f;

    public void HandleLinkEstablished(RateConfig rateConfig)
    {
        _connectionState = ConnectionState.hosting;
        _frameDelay = 1f / rateConfig.TickRate;
        DiscordController.Instance.UpdateActivity();
    }

    public bool IsFaulted()
    {
        return _connectionState == ConnectionState.in_state;
    }

    public string VersionHash
    {
        get
        {
            return GlobalVariables.Instance.VersionHash;
        }
    }

    public bool HasPrimaryClient
    {
        get
        {
            return _currentSocket != null && _currentSocket.IsActive();
        }
    }

    public bool SendRequest(ConnectionSettings connectOptions)
    {
        // Only one active lobby at a time; a call made while one is active returns false and
        // changes nothing.
        if (_currentRoom != null && _currentRoom.IsActive())
        {
            return false;
        }

        _currentRoom = new OnlineLobby(connectOptions);
        // Set before starting, so IsConnecting reads true during the attempt; on failure,
        // ResetConnections closes the lobby and any client.
        _connectionState = ConnectionState.connecting;
        if (_currentRoom.TryStartHosting())
        {
            return true;
        }

        ResetConnections();
        return false;
    }

    public void SetPollRate(ushort tickrate)
    {
        _frameDelay = 1f / tickrate;
    }

    public void ResetConnections()
    {
        // Dropping both references makes the next connect build fresh ones; null references are
        // skipped.
        if (_currentSocket != null)
        {
            _currentSocket.Terminate();
            _currentSocket = null;
        }

        if (_currentRoom != null)
        {
            _currentRoom.Terminate();
            _currentRoom = null;
        }

        _connectionState = ConnectionState.terminated;
    }

    public void HandleConnected(RateConfig rateConfig)
    {
        _connectionState = ConnectionState.connected;
        _frameDelay = 1f / rateConfig.TickRate;
        DiscordController.Instance.UpdateActivity();
    }

    public bool TryConnect(ConnectionSettings connectOptions)
    {
        // Short-circuit: the lobby is created only if the client step succeeds, and either failure
        // tears down everything.
        if (TryConnectFallback(connectOptions) && SendRequest(connectOptions))
        {
            return true;
        }

        ResetConnections();
        return false;
    }

    public string LocalServerAddress()
    {
        return GlobalVariables.Instance.VersionHash;
    }

    public bool TryConnectWithPrimary(ConnectionSettings connectOptions)
    {
        if (TryConnectPrimary(connectOptions) && SendRequest(connectOptions))
        {
            return true;
        }

        ResetConnections();
        return false;
    }

    public string ServerLabel()
    {
        return GlobalVariables.Instance.VersionHash;
    }

    public bool TryJoin(ConnectionSettings connectOptions)
    {
        if (TryConnectFallback(connectOptions) && SendRequest(connectOptions))
        {
            return true;
        }

        ResetConnections();
        return false;
    }

    #region Update_Cycle
    public bool IsIdle
    {
        get
        {
            return _connectionState == ConnectionState.terminated;
        }
    }

    private void Update()
    {
        // After ResetConnections, nothing is polled until SendRequest or a callback changes the
        // state.
        if (_connectionState == ConnectionState.terminated)
        {
            return;
        }

        frameTimer += Time.deltaTime;
        // With a 0.0333 s interval and 0.02 s frames, the timer reaches 0.04 on the second frame
        // and polls; resetting it to zero drops the extra time.
        if (frameTimer >= _frameDelay)
        {
            // Each poll cycles the client before the lobby; a null one is skipped.
            if (_currentSocket != null)
            {
                _currentSocket.PerformNetworkCycle();
            }
            if (_currentRoom != null)
            {
                _currentRoom.PerformNetworkCycle();
            }

            frameTimer = 0f;
        }
    }

    #endregion
}
