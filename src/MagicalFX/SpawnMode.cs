/*
 * Two spawn modes for an effect, Static or OnDirection.
 */
using UnityEngine;

namespace MagicalFX
{
    public enum SpawnMode
    {
        Static,
        OnDirection
    }
}
