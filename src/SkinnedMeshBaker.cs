/*
 * Bakes the current pose of every skinned mesh on active objects below this one into static
 * meshes, one combined object per shared material, and hides the originals; UnFreeze undoes this.
 * Freeze calls UnFreeze first, so freezing twice replaces the combined objects rather than
 * stacking them. Both methods find those objects only by the name prefix that Freeze gives them.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine;

public class SkinnedMeshBaker : MonoBehaviour
{
    public static SkinnedMeshBaker Instance;
    public bool useShadow;
    void Awake()
    {
        Instance = this;
    }

    public void Freeze()
    {
        UnFreeze();
        SkinnedMeshRenderer[] allSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        Mesh mesh = new Mesh();
        Dictionary<Material, List<CombineInstance>> combinedMeshDictionary = new Dictionary<Material, List<CombineInstance>>();
        for (int i = 0; i < allSkinnedMeshRenderers.Length; i++)
        {
            // Grouping by shared material makes each group one mesh with one material.
            if (!combinedMeshDictionary.ContainsKey(allSkinnedMeshRenderers[i].sharedMaterial))
            {
                combinedMeshDictionary.Add(allSkinnedMeshRenderers[i].sharedMaterial, new List<CombineInstance>());
            }
            List<CombineInstance> combineList = combinedMeshDictionary[allSkinnedMeshRenderers[i].sharedMaterial];

            Mesh meshTemp = new Mesh();
            // BakeMesh copies the renderer's current skinned pose into a temporary mesh, which is
            // freed after combining.
            allSkinnedMeshRenderers[i].BakeMesh(meshTemp);
            CombineInstance combineInstance = new CombineInstance();
            combineInstance.mesh = meshTemp;
            Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
            Vector3 parentScale = allSkinnedMeshRenderers[i].transform.parent.localScale;
            Vector3 localScale = allSkinnedMeshRenderers[i].transform.localScale;
            
            // Inverts the product of the parent's and the renderer's own local scale: a parent
            // scale of 2 with an own scale of 0.5 gives 1/2/0.5 = 1, so no change, while 2 and 2
            // give 0.25. This reads transform.parent, so every skinned renderer needs a parent.
            parentScale.x = 1/parentScale.x/localScale.x;
            parentScale.y = 1/parentScale.y/localScale.y;
            parentScale.z = 1/parentScale.z/localScale.z;
            Matrix4x4 scaleMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(Vector3.zero), parentScale);
            // Applies the scale correction to the vertices first, then maps them from the
            // renderer's world placement into this object's local space.
            combineInstance.transform = worldToLocal * allSkinnedMeshRenderers[i].localToWorldMatrix* scaleMatrix;

            combineList.Add(combineInstance);
            // The skinned original is hidden rather than removed, so UnFreeze can show it again.
            allSkinnedMeshRenderers[i].enabled = false;
        }

        foreach (Material material in combinedMeshDictionary.Keys)
        {
            GameObject combinedMeshObject = new GameObject("Combined Mesh - " + material.name);
            combinedMeshObject.transform.parent = transform;
            combinedMeshObject.transform.localPosition = Vector3.zero;
            combinedMeshObject.transform.localScale = Vector3.one;
            combinedMeshObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            MeshFilter combinedMeshFilter;
            combinedMeshFilter = combinedMeshObject.AddComponent<MeshFilter>();
            combinedMeshFilter.mesh = new Mesh();
            // Merges all instances into a single submesh and applies each instance's transform.
            combinedMeshFilter.mesh.CombineMeshes(combinedMeshDictionary[material].ToArray(), true, true);
            foreach (CombineInstance baked in combinedMeshDictionary[material])
            {
                // The temporary baked meshes are no longer needed once their data is in the
                // combined mesh.
                Destroy(baked.mesh);
            }
            MeshRenderer combinedMeshRenderer = combinedMeshObject.AddComponent<MeshRenderer>();
            combinedMeshRenderer.material = material;
            if (useShadow)
            {
                combinedMeshRenderer.shadowCastingMode = ShadowCastingMode.On;
                combinedMeshRenderer.receiveShadows = true;
            }
            else
            {
                combinedMeshRenderer.shadowCastingMode = ShadowCastingMode.Off;
                combinedMeshRenderer.receiveShadows = false;
            }
        }
	}

    /// <summary>
    /// Hides and destroys the combined objects that Freeze made, with their meshes; other
    /// MeshRenderers below this object, such as rigid parts, stay as they are.
    /// </summary>
    public void UnFreeze()
    {
        MeshRenderer[] allMeshRenderer = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < allMeshRenderer.Length; i++)
        {
            if (allMeshRenderer[i].name.StartsWith("Combined Mesh - "))
            {
                // Disabled first because Destroy only takes effect at the end of the frame; the
                // mesh is destroyed separately because destroying the GameObject does not free it.
                allMeshRenderer[i].enabled = false;
                Destroy(allMeshRenderer[i].GetComponent<MeshFilter>().mesh);
                Destroy(allMeshRenderer[i].gameObject);
            }
        }
        // Every skinned renderer below is re-enabled, including any that Freeze never hid.
        SkinnedMeshRenderer[] allSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < allSkinnedMeshRenderers.Length; i++)
        {
            allSkinnedMeshRenderers[i].enabled = true;
        }
    }
}
