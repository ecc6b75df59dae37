using UnityEngine;

/// <summary>This interface provides the functionality to use custom Pools for instantiation and destruction of networked objects.</summary>
/// <remarks>
/// To use your custom IPunPrefabPool, set:
/// <code>PhotonNetwork.PrefabPool = MyOwnPrefabPool;</code>.
///
/// Implement this interface and assign usages via:
/// <code>PhotonNetwork.PrefabPool = myCustomPool;</code>.
///
/// This will be used by the PUN instantiation methods.
///
/// PUN calls GameObject.SetActive(false) on pooling and GameObject.SetActive(true) to get a networked object.
/// </remarks>
public interface IPunPrefabPool
{
    /// <summary>Called to instantiate an object when PUN needs more. </summary>
    /// <remarks>Must return an inactive object. PUN will activate it via SetActive(true).</remarks>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    /// <summary>Called to destroy (or just deactivate and pool) an object.</summary>
    /// <remarks>
    /// To Pool a networked object, implement pooling and also make sure OnPhotonInstantiate is called to reset the values that were networked.
    /// </remarks>
    void Destroy(GameObject gameObject);
}
