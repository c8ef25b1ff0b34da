/*
 * Extension methods on GameObject: one builds a slash-separated path from the hierarchy root down
 * to the object, and the other merges several MeshFilters into one mesh on a given object. The
 * merge collects each filter's mesh, world matrix and a map from its material slots to a shared
 * list of distinct materials. It passes these to SmartCombineMeshes, then gives the new renderer
 * that same material list, so sub-mesh index and material slot line up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valbezo;

namespace Valbezo {
    // GameObject Extension class
    public static class UnityGameObjectExtensions
    {
        //GetFullName
        // Return the full object name in hierarchy (eg /Player/Character/Torso )
        public static string GetFullName(this GameObject go)
        {
            // Walks up one parent at a time, prepending each name, so Torso under Character under
            // Player gives /Player/Character/Torso, and a root object gives just /name.
            Transform tr=go.transform;
            string path=go.name;
            while (tr.parent!=null)
            {
                tr = tr.parent;
                path=tr.name+"/"+path;
            }
            return "/"+path;
        }


        /// <summary>
        /// Add a combined MeshFilter/MeshRenderer to the current goameobject
        /// </summary>
        public static void AddCombinedMesh(this GameObject go, bool disableFoundMeshRenderer, bool weldVertices, float weldDistance, params MeshFilter[] meshFilters)
        {
            // Does nothing if the object already has either component, so a second call never
            // replaces an existing mesh or material setup.
            if(go.GetComponent<MeshFilter>() != null || go.GetComponent<MeshRenderer>() != null ) return;
            MeshFilter myMeshFilter = go.AddComponent<MeshFilter>();
            MeshRenderer myMeshRenderer = go.AddComponent<MeshRenderer>();

            //Combine meshes
            UnityMeshExtensions.SmartCombineInstance[] combinedMeshes = new UnityMeshExtensions.SmartCombineInstance[meshFilters.Length];
            List<Material> materials = new List<Material>();
            for (int iMesh = 0; iMesh < meshFilters.Length; iMesh++)
            {
                // Vertices are baked with each filter's local-to-world matrix, so the combined
                // mesh holds world coordinates and the target object's own transform is applied on
                // top of them.
                combinedMeshes[iMesh].transform = meshFilters[iMesh].transform.localToWorldMatrix;
                combinedMeshes[iMesh].mesh = meshFilters[iMesh].sharedMesh;

                //Allow to keep correct material order, and may allow to use a combined material
			    MeshRenderer rend = meshFilters[iMesh].GetComponent<MeshRenderer>();
                if(rend!=null)
                {
                    Material[] rendererMaterials = rend.sharedMaterials;
                    for (int iMaterial = 0; iMaterial < rendererMaterials.Length; iMaterial++)
                    {
                        //if material is already found in combinaison, 
                        if(materials.Contains(rendererMaterials[iMaterial]))
                        {
                            // Each distinct material gets one slot shared across meshes: mesh A
                            // with [M1, M2] and mesh B with [M2, M3] give materials [M1, M2, M3]
                            // and maps A {0 to 0, 1 to 1}, B {0 to 1, 1 to 2}.
                            combinedMeshes[iMesh].subMeshMap[iMaterial] = materials.FindIndex(material=>material == rendererMaterials[iMaterial]);
                        }
                        else
                        {
                            materials.Add(rendererMaterials[iMaterial]);
                            combinedMeshes[iMesh].subMeshMap[iMaterial] =materials.Count-1;
                        }

                        if(disableFoundMeshRenderer) rend.enabled=false;
                    }

                }
                else 
                {
                    // With no entries in its map, this mesh's sub-meshes keep their own indices in
                    // the combined mesh.
                    ValbezoDebug.LogWarning("[AddCombinedMesh] No renderer on MeshFilter "+meshFilters[iMesh].name + ", it will be assigned materials according to its basics submeshes indices.");
                }
            }

            //Create combined mesh
            Mesh combinedMesh = new Mesh();
            combinedMesh.SmartCombineMeshes(combinedMeshes,true,weldVertices, weldDistance);
            myMeshFilter.sharedMesh = combinedMesh;
            // The material array is in the same order as the indices written to the maps, so
            // combined sub-mesh i draws with materials[i].
            myMeshRenderer.sharedMaterials = materials.ToArray();
        }
    }
}
