/// <summary>
/// Three enums for visual effects: texture shader property names, fade-in and fade-out timing modes
/// (some tied to a collision), and which axes random movement uses.
/// </summary>
public enum RFX4_TextureShaderProperties
{
    _MainTex,
    _DistortTex,
    _Mask,
    _Cutout,
    _CutoutTex,
    _Bump,
    _BumpTex,
    _EmissionTex
}

public enum FadeInOutStatus
{
    In,
    Out,
    InOut,
    In_OutAfterCollision,
    InAfterCollision,
    OutAfterCollision,
    InOutAfterCollision
}

public enum RandomMoveCoordinates
{
    None,
    XY,
    XZ,
    YZ,
    XYZ
}
