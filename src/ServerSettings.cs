/// <summary>
/// Enums for the connection lifecycle, which server is connected, log verbosity and authentication
/// mode.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}
