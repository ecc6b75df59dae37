using UnityEngine;

#if UNITY_MIN_5_5
using UnityEngine.Profiling;
#endif

/// <summary>Interface for objects which want to control what is sent via PhotonView.Serialize(...). Implement it and give the instance to PhotonNetwork.networkingPeer.RegisterPhotonViewSerializable(instance).</summary>
public interface IPunObservable
{
    /// <summary>Called by PUN several times per second, so that your script can write and read synchronization data for the PhotonView.</summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
