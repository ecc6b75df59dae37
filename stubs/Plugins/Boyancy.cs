// Stand-in for the Boyancy water-buoyancy script of the sailboat scenery: buoyancy physics is not
// rebuilt, the component only exists so that TurnOffSailboat can find and remove it.
using UnityEngine;

public class Boyancy : MonoBehaviour
{
}
