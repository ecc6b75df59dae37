/*
 * Enum choosing between perspective and orthographic camera projection.
 */
using UnityEngine;

public enum CameraProjection {
	Perspective,
	Orthographic,
};
