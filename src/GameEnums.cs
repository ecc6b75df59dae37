/*
 * Game-wide enums for scene state, play mode, action pacing, request kind, font role and
 * purchasable modifications; Modification is marked serializable.
 */
using System;

public enum SceneState
{
    InMenu,
    Intro,
    InGame
}

public enum TypePlay
{
    None,
    Single,
    Two,
    Online,
    FakeOnline,
    Viewer
}

public enum TypeAction
{
    BySpeed,
    ByTime,
    AutoSpeed,
    AutoTime,
    None
}

public enum TypeRequest
{
    user,
    nonUser
}

public enum FontType
{
    Content,
    Title,
    Other
}

[Serializable]
public enum Modification
{
    None,
    Hint,
    Coin
}
