using System;
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap 
{
	/// <summary>
	/// Class capable of building intermediary data for tk2dTileMap's colliders with
	/// vertex welding and removing duplicate faces.
	/// </summary>
	public static class ColliderBuilder {
		/// <summary>
		/// Build or update the tileMap with collider data.
		/// </summary>
		/// <param name="tileMap">
		/// The <see cref="tk2dTileMap"/> to build the collider for.
		/// </param>
		/// <param name="forceBuild">
		/// If this is true, the existing collider will be deleted and rebuilt from scratch.
		/// </param>
		public static void Build(tk2dTileMap tileMap, bool forceBuild) {
			// Without forceBuild only dirty chunks are rebuilt; forceBuild rebuilds every
			// non-empty chunk.
			bool buildIncremental = !forceBuild;
			
			int layerCount = tileMap.Layers.Length;
			for (int layerIdx = 0; layerIdx < layerCount; ++layerIdx) {		
				Layer layer = tileMap.Layers[layerIdx];
				// Layers that are empty or have collider generation off are skipped entirely,
				// leaving any existing collider as it is.
				if (layer.IsEmpty || 
				    !tileMap.data.Layers[layerIdx].generateCollider) {
					continue;
				}
				
				for (int y = 0; y < layer.numRows; ++y) {
					// baseX and baseY are tile coordinates of the chunk origin, used for the row
					// parity offset.
					int baseY = y * layer.divY;
					for (int x = 0; x < layer.numColumns; ++x) {
						int baseX = x * layer.divX;
						
						SpriteChunk chunk = layer.GetChunk(x, y);
						
						if (buildIncremental) {
							if (!chunk.Dirty) {
								continue;
							}
						}
						
						if (chunk.IsEmpty) {
							continue;
						}
						
						BuildForChunk(tileMap, chunk, baseX, baseY);
					}
				}
			}
		}
		
		public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, int baseX, int baseY) {
			Vector3[] vertices = new Vector3[0];
			int[] indices = new int[0];
			
			BuildLocalMeshForChunk(tileMap, chunk, baseX, baseY, ref vertices, ref indices);
			
			// weld vertices (may not be what we want in tile-based colliders, but required for generating edge colliders)
			if(indices.Length > 6) {	// minimum two triangles for welding / degenerate filtering
				vertices = WeldVertices(vertices, ref indices);
				indices = RemoveDuplicateFaces(indices);
			}
			
			// No collider geometry in the chunk removes its collider data instead of leaving an
			// old mesh.
			if (vertices.Length > 0) {
				if (chunk.colliderMesh != null) {
					// The old collider mesh is destroyed before a new one is taken, so meshes do
					// not pile up across rebuilds.
					UnityEngine.Object.DestroyImmediate(chunk.colliderMesh);
					chunk.colliderMesh = null;
				}
		
				if (chunk.meshCollider == null) {
					chunk.meshCollider = chunk.gameObject.GetComponent<MeshCollider>();
					if (chunk.meshCollider == null) {
						chunk.meshCollider = chunk.gameObject.AddComponent<MeshCollider>();
					}
				}
		
				chunk.colliderMesh = tileMap.GetOrCreateMesh();
				chunk.colliderMesh.vertices = vertices;
				chunk.colliderMesh.triangles = indices;
				chunk.colliderMesh.RecalculateBounds();
				if (tileMap.serializeRenderData) {
					chunk.mesh.RecalculateNormals();
				}
		
				chunk.meshCollider.sharedMesh = chunk.colliderMesh;
			}
			else {
				chunk.DestroyColliderData(tileMap);
			}
		}
		
		private static void BuildLocalMeshForChunk(tk2dTileMap tileMap, SpriteChunk chunk, int baseX, int baseY, 
												   ref Vector3[] vertices, ref int[] indices) { 
			List<Vector3> meshVertices = new List<Vector3>();
			List<int> meshIndices = new List<int>();
			
			// Sprite ids outside 0..size-1 are treated as no tile.
			int size = tileMap.SpriteCollectionInst.spriteDefinitions.Length;
			Vector3 scale = tileMap.data.tileSize;
			
			// user defined prefab
			UnityEngine.Object[] prefabs = tileMap.data.tilePrefabs;
			
			float tileOffsetX = 0.0f, tileOffsetY = 0.0f;
			tileMap.data.GetTileOffset(out tileOffsetX, out tileOffsetY);
			
			int[] spriteIds = chunk.spriteIds;
			
			for (int y = 0; y < tileMap.partitionSizeY; ++y) {
				// Odd rows shift right by tileOffsetX for staggered layouts; with baseY 0, row 1
				// shifts and row 0 does not.
				float currOffX = ((baseY + y) & 1) * tileOffsetX;
				for (int x = 0; x < tileMap.partitionSizeX; ++x) {
					int tile = spriteIds[y * tileMap.partitionSizeX + x];
					
					Vector3 tilestart = new Vector3(scale.x * (x + currOffX), scale.y * (y), 0);
					
					// Add in sprite collider
					if (tile < 0 || tile >= size) {
						continue;
					}
					
					// Tiles that spawn a prefab get no collider here; the prefab supplies its own.
					if (prefabs[tile])
						continue;
					
					tk2dSpriteDefinition def = tileMap.SpriteCollectionInst.spriteDefinitions[tile];
					// Indices are offset by the current vertex count so each tile refers to its
					// own vertices.
					int offset = meshVertices.Count;
					if (def.colliderType == tk2dSpriteDefinition.ColliderType.Box) {
					    // Box collider data is stored as a centre followed by half-extents, giving
					    // corners at centre minus and plus the extents.
					    Vector3 a = def.colliderVertices[0] + tilestart;
					    Vector3 db = def.colliderVertices[1];
					    Vector3 v0 = a - db;
					    Vector3 v3 = a + db;
						
						// 8 corners
						meshVertices.Add(new Vector3(v0.x, v0.y, v0.z));
						meshVertices.Add(new Vector3(v0.x, v0.y, v3.z));
						meshVertices.Add(new Vector3(v3.x, v0.y, v0.z));
						meshVertices.Add(new Vector3(v3.x, v0.y, v3.z));
						
						meshVertices.Add(new Vector3(v0.x, v3.y, v0.z));
						meshVertices.Add(new Vector3(v0.x, v3.y, v3.z));
						meshVertices.Add(new Vector3(v3.x, v3.y, v0.z));
						meshVertices.Add(new Vector3(v3.x, v3.y, v3.z));
						
						int[] box_indices = {
							2,1,0,
							3,1,2,
							4,5,6,
							6,5,7,
							6,7,3,
							6,3,2,
							1,5,4,
							0,1,4
						};
						foreach (int i in box_indices)
							meshIndices.Add(offset + i);
					}
					else if (def.colliderType == tk2dSpriteDefinition.ColliderType.Mesh) {
						// mesh has to be convex
						for (int vi = 0; vi < def.colliderVertices.Length; ++vi) {
							Vector3 mv = def.colliderVertices[vi] + tilestart;
							meshVertices.Add(mv);
						}
						foreach (int i in def.colliderIndicesFwd)
							meshIndices.Add(offset + i);
					}
				}
			}
			
			vertices = meshVertices.ToArray();
			indices = meshIndices.ToArray();
		}
		
		#region Welding And Filtering
		// comparer for welding vertices
		private static int CompareWeldVertices(Vector3 a, Vector3 b) {
			// Vertices closer than 0.01 on every axis are merged into one.
			const float epsilon = 0.01f;
			float d = a.x - b.x;
			if (Mathf.Abs(d) > epsilon)
				return (int)Mathf.Sign(d);
			d = a.y - b.y;
			if (Mathf.Abs(d) > epsilon)
				return (int)Mathf.Sign(d);
			d = a.z - b.z;
			if (Mathf.Abs(d) > epsilon)
				return (int)Mathf.Sign(d);
			return 0;
		}
		
		// welds together vertices
		// notes regarding the generated vertices:
		// * they are sorted in ascending x order
		// in case you decide to rely on a diffent order, you may need to look more closely
		private static Vector3[] WeldVertices(Vector3[] vertices, ref int[] indices) {
			// get a sorted vert index array
			int[] sortedVertIndices = new int[vertices.Length];
			for(int i = 0; i < vertices.Length; ++i) {
				sortedVertIndices[i] = i;
			}
			Array.Sort<int>( sortedVertIndices, (int a, int b) => { return CompareWeldVertices( vertices[a], vertices[b] ); } );
			
			// get a vert index remap
			// generate unique verts
			List<Vector3> tempVerts = new List<Vector3>();
			
			int[] vertexMap = new int[vertices.Length];
			// vertices[sortedVertIndices[0]] throws on an empty array; the caller only welds when
			// there are more than two triangles.
			Vector3 lastUniqueVert = vertices[sortedVertIndices[0]];
			tempVerts.Add(lastUniqueVert);
			vertexMap[sortedVertIndices[0]] = tempVerts.Count - 1;
			for(int i = 1; i < sortedVertIndices.Length; ++i) {
				Vector3 v = vertices[sortedVertIndices[i]];
				if(CompareWeldVertices( v, lastUniqueVert ) != 0) {
					//unique
					lastUniqueVert = v;
					tempVerts.Add( lastUniqueVert );
					vertexMap[sortedVertIndices[i]] = tempVerts.Count - 1;
				}
				// Duplicate vertices map to the last unique vertex, which is the one they compared
				// equal to.
				vertexMap[sortedVertIndices[i]] = tempVerts.Count - 1;	// make sure we assign a map index for the current vertex
			}
			
			// remap indices
			for(int i = 0; i < indices.Length; ++i) {
				// Indices are rewritten in place through the ref parameter.
				indices[i] = vertexMap[indices[i]];
			}
			
			return tempVerts.ToArray();
		}
		
		// Remove duplicate faces. Requirements: front face must be wound in the same direction, and you only have front faces.
		// NOTE: if you are building a meshC Collider in the futrue, stick to <=255 vert meshes:
		// "Convex mesh must contain between 4 and 255 vertices. (triangle count must be between 4 & 256)"
		private static int CompareDuplicateFaces(int[] indices, int face0index, int face1index) {
			for(int i = 0; i < 3; ++i) {
				int res = indices[face0index + i] - indices[face1index + i];
				if(res != 0)
					return res;
			}
			return 0;
		}
		/// <summary>
		/// Both copies of a duplicated face are dropped, which removes the shared inner wall
		/// between adjacent boxes; a face repeated three times keeps one copy.
		/// </summary>
		private static int[] RemoveDuplicateFaces(int[] indices) {
			// sort each face by verticie index, so we are insensitive to cw\ccw changes in winding
			int[] sortedFaceIndices = new int[indices.Length];
			for(int i = 0; i < indices.Length; i += 3) {
				// Each face's indices are sorted only for comparison; the output keeps the
				// original winding.
				int[] faceIndices = new int[] {
					indices[i + 0],
					indices[i + 1],
					indices[i + 2]
				};
				Array.Sort<int>(faceIndices);
				sortedFaceIndices[i + 0] = faceIndices[0];
				sortedFaceIndices[i + 1] = faceIndices[1];
				sortedFaceIndices[i + 2] = faceIndices[2];
			}
			
			// get a triangle index array
			int[] triangleIndices = new int[indices.Length / 3];
			for(int i = 0; i < indices.Length; i += 3) {
				triangleIndices[i / 3] = i;
			}
			
			// sort the array of indices, using the comparer - this will make dups adjecent to each other
			Array.Sort<int>( triangleIndices, (int a, int b) => { return CompareDuplicateFaces( sortedFaceIndices, a, b ); } );
			
			List<int> finalIndices = new List<int>();
			// copy only unique triangles
			for(int i = 0; i < triangleIndices.Length; ++i) {
				if(i == triangleIndices.Length - 1 || CompareDuplicateFaces( sortedFaceIndices, triangleIndices[i], triangleIndices[i + 1] ) != 0) {
					// last triangle, or next triange was not a dup => unique
					for(int v = 0; v < 3; ++v) {
						finalIndices.Add(indices[ triangleIndices[i] + v ]);
					}
				} else {
					// Skips the matching neighbour so neither face of the pair is copied.
					i++;	// we have a match, skip the next one as well!
				}
			}
			return finalIndices.ToArray();
		}	
		#endregion
	}
}
