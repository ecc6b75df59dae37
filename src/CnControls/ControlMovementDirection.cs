/*
 * Flags enum of movement axes; Both is the bitwise union of the two, value 3.
 */
using System;
using UnityEngine;

namespace CnControls
{
    [Flags]
    public enum ControlMovementDirection
    {
        Horizontal = 1 << 0,
        Vertical = 1 << 1,
        Both = Horizontal | Vertical
    }
}
