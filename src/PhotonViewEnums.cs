/// <summary>
/// Enums configuring a networked view: how ownership may change, how state syncs, and which
/// transform or rigidbody values are serialized.
/// </summary>
public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}

public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}

public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}
