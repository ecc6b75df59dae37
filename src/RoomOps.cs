/*
 * Byte-backed enums for joining rooms, lobby kinds, matchmaking, event receivers and property
 * scopes, plus an internal enum of join operations.
 */
using System;

public enum JoinMode : byte
{
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3
}

internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}

public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}

public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2
}

public enum ReceiverGroup : byte
{
    Others = 0,
    All = 1,
    MasterClient = 2
}

[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0x00,
    Game = 0x01,
    Actor = 0x02,
    /// <summary>
    /// GameAndActor is 0x03, the union of both flags.
    /// </summary>
    GameAndActor = Game | Actor
}
