/*
 * Merges several meshes into one, appending each mesh's vertex data after transforming positions,
 * normals and tangents by its matrix, and shifting its indices by the number of vertices already
 * gathered. Each source sub-mesh is routed to a destination sub-mesh through the instance's map,
 * so sub-meshes from different meshes can share one slot when their topology agrees. Optionally
 * uv2 is rewritten so each mesh occupies its own tile of a square grid, and nearby vertices are
 * averaged together. The gathered lists are written to the target mesh only at the end.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Valbezo {
    public static class UnityMeshExtensions
    {
        #region SMART COMBINE

       /// <summary>
        /// Copy of CombineInstance struct with subMeshMap feature
        /// This structure is used to combine two meshes into one.
        /// </summary>
        public struct SmartCombineInstance
        {
            //
            // CombineInstance parameters
            //
            public Mesh mesh;
            public Matrix4x4 transform;

            //
            // New parameters
            //
            private Dictionary<int,int> _subMeshMap;
            /// <summary>
            /// A mapping of sub-mesh indices. Each sub-mesh in mesh will be mapped to a new submesh according to this structure.
            /// The structure is: (source mesh sub-mesh idx , destination mesh sub-mesh idx)
            /// </summary>
            public Dictionary<int, int> subMeshMap
            {
                // Created on first read. The dictionary is a reference, so copies of the struct
                // made after it exists see the same entries, while a copy made while it is still
                // null gets its own empty map.
                get
                {
                    if(_subMeshMap==null) _subMeshMap = new Dictionary<int, int>();
                    return _subMeshMap;
                }
            }

            public SmartCombineInstance(Mesh mesh, Matrix4x4 matrix)
            {
                this.mesh = mesh;
                this.transform = matrix;
                // A struct constructor must assign every field; the map stays null until
                // subMeshMap is first read.
                this._subMeshMap = null;
            }

            //Default sub-mesh map: keep sub-meshes indices
            public void DefaultSubMeshMap()
            {
                // Resets to the identity mapping, one entry per sub-mesh of mesh, which must
                // therefore be set first.
                subMeshMap.Clear();
                for (int iSubMesh = 0; iSubMesh < mesh.subMeshCount;iSubMesh++)
                {
                    subMeshMap.Add(iSubMesh,iSubMesh);
                }
            }

        }

        private class SubMeshInfo
        {
            /// <summary>
            /// -1 is not a real topology: it marks a slot created only to fill a gap below a higher
            /// destination index, still waiting for its first sub-mesh.
            /// </summary>
            public MeshTopology topology=(MeshTopology)(-1);
            public List<int> indices = new List<int>();
        }

        /// <summary>
        /// Combine meshes into another mesh.
        /// vertices, normals and tangents are transformed by each instance's matrix
        /// if separateUv2 is true, will put one mesh per tile in uv2
        /// if weldVertices is true vertices closer than weldDistance are merged (position, normal, tangent direction and color are averaged)
        /// </summary>
        public static void SmartCombineMeshes(this Mesh mesh, SmartCombineInstance[] combine, bool separateUv2, bool weldVertices, float weldDistance)
        {
            // Tiles for uv2 form a square grid just large enough for all meshes: 5 meshes give
            // meshesFactor 3 and tiling 1/3, so mesh 4 lands in column 4 % 3 = 1, row 4 / 3 = 1,
            // and its uv2 is scaled by 1/3 then offset by (1/3, 1/3).
            int meshesFactor = Mathf.CeilToInt(Mathf.Sqrt(combine.Length));
            float tiling = 1f/meshesFactor;
            
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector4> tangents = new List<Vector4>();
            List<Color> colors = new List<Color>();
            List<Vector2> uv1 = new List<Vector2>();
            List<Vector2> uv2 = new List<Vector2>();

            List<SubMeshInfo> newSubMeshesInfo = new List<SubMeshInfo>();

            // combine
            for (int iMesh = 0; iMesh < combine.Length; iMesh++)
            {
                // Vertex count before this mesh is appended; every index of this mesh is shifted
                // by it, so if earlier meshes hold 100 vertices, index 0 here becomes 100.
                int verticesSizeBeforeMerge = vertices.Count;

                SmartCombineInstance instance = combine[iMesh];
                Mesh source = instance.mesh;

                Vector3[] sourceVertices = source.vertices;
                Vector3[] sourceNormals = source.normals;
                Vector4[] sourceTangents = source.tangents;
                Color[] sourceColors = source.colors;
                Vector2[] sourceUV1 = source.uv;
                // Missing normals, tangents and uv are zeros and missing colors are white, as for a
                // mesh without them, so every list stays in line with the vertices.
                if (sourceNormals.Length!=sourceVertices.Length) sourceNormals = new Vector3[sourceVertices.Length];
                if (sourceTangents.Length!=sourceVertices.Length) sourceTangents = new Vector4[sourceVertices.Length];
                if (sourceUV1.Length!=sourceVertices.Length) sourceUV1 = new Vector2[sourceVertices.Length];
                if (sourceColors.Length!=sourceVertices.Length)
                {
                    sourceColors = new Color[sourceVertices.Length];
                    for (int i=0;i<sourceColors.Length;i++) sourceColors[i] = Color.white;
                }
      
                Vector2[] sourceUV2 = source.uv2;
                if (sourceUV2==null || sourceUV2.Length!=sourceVertices.Length) {
                    ValbezoDebug.LogWarning("[SmartCombineMeshes] There is no uv2 on one mesh, defaulting to a nasty uvmapping. Please provide one for better result.");

                    // A zero uv2 puts every vertex of this mesh at the corner of its tile when
                    // separateUv2 is set.
                    sourceUV2 = new Vector2[sourceVertices.Length];
                }
                
                // Get matrix for the instance
                Matrix4x4 matrix = instance.transform;
                // Normals are transformed by the inverse transpose so they stay perpendicular to
                // surfaces under non-uniform scale; for an affine matrix its translation column is
                // zero, so MultiplyPoint3x4 adds no offset here.
                Matrix4x4 normalsMatrix = instance.transform.inverse.transpose;

                for (int i=0;i<sourceVertices.Length;i++)
                {
                    sourceVertices[i] = matrix.MultiplyPoint3x4(sourceVertices[i]);

                    sourceNormals[i] = normalsMatrix.MultiplyPoint3x4(sourceNormals[i]).normalized;

                    // Only the direction is transformed and normalized; w keeps the handedness sign.
                    Vector3 tangent = normalsMatrix.MultiplyVector(sourceTangents[i]).normalized;
                    sourceTangents[i] = new Vector4(tangent.x, tangent.y, tangent.z, sourceTangents[i].w);

                    if (separateUv2) {
                        sourceUV2[i] = new Vector2(
                            (iMesh%meshesFactor)*tiling,
                            (iMesh/meshesFactor)*tiling
                            ) 
                            + sourceUV2[i]*tiling;
                    }
                }
                
                // Must remap all this mesh's triangles in all of the submeshes
                vertices.AddRange(sourceVertices);
                normals.AddRange(sourceNormals);
                tangents.AddRange(sourceTangents);
                colors.AddRange(sourceColors);
                uv1.AddRange(sourceUV1);
                uv2.AddRange(sourceUV2);
                 
                for (int iSubMesh=0;iSubMesh< instance.mesh.subMeshCount;iSubMesh++)
                {
                    //offset indices
                    int[] customIndices = source.GetIndices(iSubMesh);
                                       
                    for (int i = 0; i < customIndices.Length; i++)
                        customIndices[i] += verticesSizeBeforeMerge;

                    //Get corresponding new submesh index
                    int destinationSubMesh = instance.subMeshMap.ContainsKey(iSubMesh) ? instance.subMeshMap[iSubMesh] : iSubMesh;

                    // Sub-meshes absent from the map keep their own index, as do those mapped to a
                    // negative value.
                    if(destinationSubMesh<0)
                    {
                        ValbezoDebug.LogError("[SmartCombineMeshes] Negative submesh map value! defaulting to mesh submesh index.");
                        destinationSubMesh = iSubMesh;
                    }

                    MeshTopology currentSubmeshTopology = source.GetTopology(iSubMesh);

                    // A destination past the end grows the list with empty slots up to it
                    // (destination 3 with one slot adds slots 1 to 3), and the first sub-mesh to
                    // reach a slot fixes its topology.
                    if(destinationSubMesh>=newSubMeshesInfo.Count || newSubMeshesInfo[destinationSubMesh].topology==(MeshTopology)(-1))
                    {
                        //add empty submeshes if needed
                        for(int iNewMesh=newSubMeshesInfo.Count;iNewMesh<=destinationSubMesh;iNewMesh++)
                        {
                            newSubMeshesInfo.Add(new SubMeshInfo());
                        }

                        //add indices and topology
                        newSubMeshesInfo[destinationSubMesh].topology = currentSubmeshTopology;
                    }

                    // Every sub-mesh merged into one slot must share its topology, since a mesh
                    // sub-mesh has a single topology; a mismatching one is dropped, though its
                    // vertices stay in the vertex lists unreferenced.
                    if(newSubMeshesInfo[destinationSubMesh].topology!=currentSubmeshTopology)
                    {
                        ValbezoDebug.LogError(   "[SmartCombineMeshes] Submesh at index "+
                                                iSubMesh+
                                                " of mesh at index "+
                                                iMesh+
                                                " has a different topology ( "+
                                                currentSubmeshTopology+
                                                " ) than a previous mesh's submesh at the same index ( "+
                                                newSubMeshesInfo[destinationSubMesh].topology+
                                                " ). Ignoring this submesh!"
                                            );
                    }
                    else
                    {
                        newSubMeshesInfo[destinationSubMesh].indices.AddRange(customIndices);
                    }

                 }
            }

            // Welding only moves matching vertices to shared values; no vertex is removed and the
            // index lists are left unchanged.
            if(weldVertices)
            {
				float weldDistanceSqr=weldDistance*weldDistance;
                // Each vertex is compared with every vertex, itself included, so count is at least
                // one and the pass costs n squared comparisons.
                for(int iVertex=0;iVertex<vertices.Count;iVertex++)
                {
					Vector3 vertex=vertices[iVertex];
					Vector3 normal=Vector3.zero;
					Vector3 weldedVertice=Vector3.zero;
					Vector4 avgTangent=Vector3.zero;
					Vector4 avgColor=Vector4.zero;
					List<int> consideredVertice=new List<int>();
					
                    for(int iVertice=0;iVertice<vertices.Count;iVertice++)
					{
						// Positions are overwritten as the outer loop advances, so later vertices
						// are compared against already-averaged positions and a group's result can
						// depend on vertex order.
						if((vertex-vertices[iVertice]).sqrMagnitude<=weldDistanceSqr)
						{
							consideredVertice.Add(iVertice);
							weldedVertice+=vertices[iVertice];
							normal+=normals[iVertice];
							avgTangent+=tangents[iVertice];
							avgColor+=colors[iVertice].RGBA();
						}
					}
					
					float count=consideredVertice.Count;
					Vector3 newVertice = weldedVertice/count;
					Vector3 newNormal = (normal/count).normalized;
					// The cast drops w, so only the tangent direction is averaged; each vertex
					// keeps its own handedness sign below.
					Vector3 newTangent = ((Vector3)(avgTangent/count)).normalized;
					
                    Color newColor = (avgColor/count).ToColor();

					foreach(int idx in consideredVertice)
					{
						vertices[idx]=newVertice;
						colors[idx]=newColor;
						normals[idx]=newNormal;
						tangents[idx]=new Vector4(newTangent.x,newTangent.y,newTangent.z,tangents[idx].w);
					}
				}
            }

            // Vertices are assigned before the other attributes, whose arrays all have the same
            // length because missing data was padded per mesh above.
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.tangents = tangents.ToArray();
            mesh.colors = colors.ToArray();

            mesh.uv= uv1.ToArray();
            mesh.uv2= uv2.ToArray();
            
			// The sub-mesh count is set before the loop so every index passed to SetIndices
			// already exists; slot i of the result matches destination index i from the maps.
			mesh.subMeshCount = newSubMeshesInfo.Count;

			for(int iSubMesh=0;iSubMesh<newSubMeshesInfo.Count;iSubMesh++)
			{
                mesh.SetIndices(newSubMeshesInfo[iSubMesh].indices.ToArray(),newSubMeshesInfo[iSubMesh].topology,iSubMesh);
			}
        }

        #endregion
    }
}
