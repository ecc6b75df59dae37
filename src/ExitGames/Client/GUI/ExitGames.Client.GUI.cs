namespace ExitGames.Client.GUI
{
    /// <summary>
	/// Typ: Gizmo types
	/// </summary>
    public enum GizmoType
    {
        /// <summary>
        /// Wire and solid variants alternate: even values are wire, odd values are solid.
        /// </summary>
        WireSphere,
        Sphere,
        WireCube,
        Cube,
    }
}
