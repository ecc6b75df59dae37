using System;

/// <summary>
/// Serializable enum of water styles: normal, ice, dark or islands.
/// </summary>
[Serializable]
public enum WaterType
{
    Normal,
    Ice,
    Dark,
    Islands
}
