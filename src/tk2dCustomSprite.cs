/*
 * Renders a 2D Toolkit sprite through its own Mesh, which it builds from the current sprite
 * definition. It can add per-corner colours and, when isUVExtract is set, sample only a window of
 * the sprite's UV area. Build sizes the vertex, normal, tangent and colour buffers to the
 * definition and fills them through the base class's SetPositions/SetColors. It then pushes those
 * buffers to the mesh, sets UVs through SetMeshUV, and updates the material and collider. The
 * UpdateGeometry, UpdateVertices and UpdateColors overrides refresh parts of that same mesh and
 * reuse the shared buffers. Commit writes quadVertexColors into meshColors, so it needs a prior
 * Build to have allocated that buffer.
 */
#region
using UnityEngine;
#endregion

[AddComponentMenu("2D Toolkit/Sprite/tk2dCustomSprite"), ExecuteInEditMode,
 RequireComponent(typeof(MeshFilter)), RequireComponent(typeof(MeshRenderer))]
public class tk2dCustomSprite : tk2dBaseSprite
{
	Mesh mesh;

	Vector3[] meshVertices;
	Vector3[] meshNormals;
	Vector4[] meshTangents;
	Color32[] meshColors;

	/// <summary>
	/// Colours for the first four vertices, copied by Commit by index 0 to 3; Awake resets them to
	/// four whites when the array is null or empty.
	/// </summary>
	[SerializeField]
	public Color[] quadVertexColors = new[]
	                                  {
	                                  	Color.white, Color.white, Color.white, Color.white
	                                  };
	
	/// <summary>
	/// Read only when isUVExtract is set: width and height are fractions of the sprite's UV span,
	/// and x and y place that window within the space left over.
	/// </summary>
	[SerializeField]
	Rect clipRect;

	public Vector2 Size
	{
		get
		{
			tk2dSpriteDefinition current = CurrentSprite;

			// Bounds takes a centre and a size, so b.size is simply untrimmedBoundsData[1]; for
			// example, a size entry of (64, 32, 0) returns (64, 32).
			Bounds b = new Bounds(new Vector3(current.untrimmedBoundsData[0].x, current.untrimmedBoundsData[0].y, current.untrimmedBoundsData[0].z),
			                      new Vector3(current.untrimmedBoundsData[1].x, current.untrimmedBoundsData[1].y, current.untrimmedBoundsData[1].z));

			return new Vector2(b.size.x, b.size.y);
		}
	}

	public Rect ClipRect
	{
		get
		{
			return clipRect;
		}
		set
		{
			clipRect = value;
		}
	}

	public bool isUVExtract = false;
	void SetMeshUV(Vector2[] uvs)
	{
		if (isUVExtract)
		{
			tk2dSpriteDefinition tSD = collectionInst.spriteDefinitions[spriteId];
			
			// With clipRect (0.5, 0.5, 0.5, 0.5), tmpMax is (0.25, 0.25) and tmpMin is (0.75,
			// 0.75); x = 0 puts the window at the start and x = 1 at 1 - width.
			Vector2 tmpMax = new Vector2((1.0f - clipRect.width) * clipRect.x, (1.0f - clipRect.height) * clipRect.y);
			Vector2 tmpMin = new Vector2(tmpMax.x + clipRect.width, tmpMax.y + clipRect.height);
			
			Vector2[] tmpUV = new Vector2[4];
			
			Vector2 tmpUVMax = new Vector2(Mathf.Clamp01(tmpMax.x), Mathf.Clamp01(tmpMax.y));
			Vector2 tmpUVMin = new Vector2(Mathf.Clamp01(tmpMin.x), Mathf.Clamp01(tmpMin.y));
			
			// Each corner is interpolated between uvs[0] and uvs[3]. For FlipMode.Tk2d and
			// TPackerCW the fractions are swapped, with U following the y fraction and V the x
			// fraction, and corners 1 and 2 trade places.
			if (tSD.flipped == tk2dSpriteDefinition.FlipMode.Tk2d)
			{
				Vector2 tmpA = new Vector2(Mathf.Lerp(tSD.uvs[0x0].x, tSD.uvs[0x3].x, tmpUVMax.y), Mathf.Lerp(tSD.uvs[0x0].y, tSD.uvs[0x3].y, tmpUVMax.x));
				Vector2 tmpB = new Vector2(Mathf.Lerp(tSD.uvs[0x0].x, tSD.uvs[0x3].x, tmpUVMin.y), Mathf.Lerp(tSD.uvs[0x0].y, tSD.uvs[0x3].y, tmpUVMin.x));
				
				tmpUV[0x0] = new Vector2(tmpA.x, tmpA.y);
				tmpUV[0x1] = new Vector2(tmpA.x, tmpB.y);
				tmpUV[0x2] = new Vector2(tmpB.x, tmpA.y);
				tmpUV[0x3] = new Vector2(tmpB.x, tmpB.y);
			}
			else if (tSD.flipped == tk2dSpriteDefinition.FlipMode.TPackerCW)
			{
				Vector2 tmpA = new Vector2(Mathf.Lerp(tSD.uvs[0x0].x, tSD.uvs[0x3].x, tmpUVMax.y), Mathf.Lerp(tSD.uvs[0x0].y, tSD.uvs[0x3].y, tmpUVMax.x));
				Vector2 tmpB = new Vector2(Mathf.Lerp(tSD.uvs[0x0].x, tSD.uvs[0x3].x, tmpUVMin.y), Mathf.Lerp(tSD.uvs[0x0].y, tSD.uvs[0x3].y, tmpUVMin.x));
				
				tmpUV[0x0] = new Vector2(tmpA.x, tmpA.y);
				tmpUV[0x2] = new Vector2(tmpB.x, tmpA.y);
				tmpUV[0x1] = new Vector2(tmpA.x, tmpB.y);
				tmpUV[0x3] = new Vector2(tmpB.x, tmpB.y);
			}
			else
			{
				Vector2 tmpA = new Vector2(Mathf.Lerp(tSD.uvs[0x0].x, tSD.uvs[0x3].x, tmpUVMax.x), Mathf.Lerp(tSD.uvs[0x0].y, tSD.uvs[0x3].y, tmpUVMax.y));
				Vector2 tmpB = new Vector2(Mathf.Lerp(tSD.uvs[0x0].x, tSD.uvs[0x3].x, tmpUVMin.x), Mathf.Lerp(tSD.uvs[0x0].y, tSD.uvs[0x3].y, tmpUVMin.y));
				
				tmpUV[0x0] = new Vector2(tmpA.x, tmpA.y);
				tmpUV[0x1] = new Vector2(tmpB.x, tmpA.y);
				tmpUV[0x2] = new Vector2(tmpA.x, tmpB.y);
				tmpUV[0x3] = new Vector2(tmpB.x, tmpB.y);
			}			
			mesh.uv = tmpUV;
		}
		else
		{
			mesh.uv = uvs;
		}
	}

	public void ClearQuadVertexColors()
	{
		quadVertexColors = new[]
		                   {
		                   	Color.white, Color.white, Color.white, Color.white
		                   };
	}

	public void Commit()
	{
		// Commit must run after Build, because meshColors is allocated there and must hold at
		// least four entries.
		tk2dSpriteDefinition def = collectionInst.spriteDefinitions[spriteId];

		for (int i = 0; i < 4; ++i)
			meshColors[i] = quadVertexColors[i];
		mesh.colors32 = meshColors;

		SetMeshUV(def.uvs);
	}

	void Awake()
	{
		// Creates the mesh before Build runs so Build reuses it; DontSave keeps it out of the
		// scene file, which is why OnDestroy frees it by hand.
		base.Awake();
		mesh = new Mesh();
		mesh.hideFlags = HideFlags.DontSave;
		GetComponent<MeshFilter>().mesh = mesh;

		if ( quadVertexColors == null || quadVertexColors.Length < 1 )
		{
			ClearQuadVertexColors();
			// Commit only runs when the colour buffer already exists, since it indexes meshColors.
			if (meshColors != null)
				Commit();
		}

		if (Collection)
		{
			// An out-of-range id falls back to sprite 0 so that Build can index spriteDefinitions.
			if (_spriteId < 0 || _spriteId >= Collection.Count)
				_spriteId = 0;

			Build();
		}
	}

	protected void OnDestroy()
	{
		// Both meshes are owned by this component, so each is destroyed here.
		if (mesh)
			Destroy(mesh);
		if (meshColliderMesh)
			Destroy(meshColliderMesh);
	}

	public override void Build()
	{
		tk2dSpriteDefinition def = collectionInst.spriteDefinitions[spriteId];

		meshVertices = new Vector3[def.positions.Length];
		meshColors = new Color32[def.positions.Length];
		// Definitions without normals or tangents get zero-length arrays rather than null.
		meshNormals = new Vector3[0];
		meshTangents = new Vector4[0];
		if (def.normals != null && def.normals.Length > 0)
		{
			meshNormals = new Vector3[def.normals.Length];
		}
		if (def.tangents != null && def.tangents.Length > 0)
		{
			meshTangents = new Vector4[def.tangents.Length];
		}

		SetPositions(meshVertices, meshNormals, meshTangents);
		SetColors(meshColors);

		// Build can run before Awake (for example through GetCurrentVertexCount), so the mesh is
		// created here if needed.
		if (mesh == null)
		{
			mesh = new Mesh();
			mesh.hideFlags = HideFlags.DontSave;
			GetComponent<MeshFilter>().mesh = mesh;
		}

		// Clearing first means the old triangle list cannot reference vertices the new, possibly
		// shorter, vertex array lacks; triangles are also assigned last for this reason.
		mesh.Clear();
		mesh.vertices = meshVertices;
		mesh.normals = meshNormals;
		mesh.tangents = meshTangents;
		mesh.colors32 = meshColors;
		SetMeshUV(def.uvs);
		mesh.triangles = def.indices;

		UpdateMaterial();
		CreateCollider();
	}

	public static new tk2dCustomSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId)
	{
		return AddComponent<tk2dCustomSprite>(go, spriteCollection, spriteId);
	}
	
	public static new tk2dCustomSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, string spriteName)
	{
		return AddComponent<tk2dCustomSprite>(go, spriteCollection, spriteName);
	}
	
	public static new GameObject CreateFromTexture(Texture texture, tk2dRuntime.SpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		return CreateFromTexture<tk2dCustomSprite>(texture, size, region, anchor);
	}
	
	protected override void UpdateGeometry() { UpdateGeometryImpl(); }
	protected override void UpdateColors() { UpdateColorsImpl(); }
	protected override void UpdateVertices() { UpdateVerticesImpl(); }
	
	protected void UpdateColorsImpl() {
		SetColors(meshColors);
		mesh.colors32 = meshColors;
	}
	
	protected void UpdateVerticesImpl() {
		tk2dSpriteDefinition def = collectionInst.spriteDefinitions[spriteId];
		// Only normals and tangents are resized here; the vertex buffer keeps its length, so this
		// path assumes the vertex count is unchanged.
		if ((def.normals == null ? 0 : def.normals.Length) != meshNormals.Length) {
			meshNormals = (def.normals != null && def.normals.Length > 0)?new Vector3[def.normals.Length]:new Vector3[0];
		}
		if ((def.tangents == null ? 0 : def.tangents.Length) != meshTangents.Length) {
			meshTangents = (def.tangents != null && def.tangents.Length > 0)?new Vector4[def.tangents.Length]:new Vector4[0];
		}
		SetPositions(meshVertices, meshNormals, meshTangents);
		mesh.vertices = meshVertices;
		mesh.normals = meshNormals;
		mesh.tangents = meshTangents;
		SetMeshUV(def.uvs);
		mesh.bounds = GetBounds();
	}
	
	protected void UpdateGeometryImpl() {
		// A missing mesh is built in full, and the code below then repeats the upload.
		if (mesh == null) {
			// Create mesh
			Build();
		}
		
		tk2dSpriteDefinition def = collectionInst.spriteDefinitions[spriteId];
		
		// The buffers are reallocated only when the vertex count changes; otherwise they are
		// reused.
		if (meshVertices == null || meshVertices.Length != def.positions.Length) {
			meshVertices = new Vector3[def.positions.Length];
			meshNormals = (def.normals != null && def.normals.Length > 0)?new Vector3[def.normals.Length]:new Vector3[0];
			meshTangents = (def.tangents != null && def.tangents.Length > 0)?new Vector4[def.tangents.Length]:new Vector4[0];
			meshColors = new Color32[def.positions.Length];
		}
		
		SetPositions(meshVertices, meshNormals, meshTangents);
		SetColors(meshColors);
		
		mesh.Clear();
		
		mesh.vertices = meshVertices;
		mesh.normals = meshNormals;
		mesh.tangents = meshTangents;
		mesh.colors32 = meshColors;
		
		SetMeshUV(def.uvs);
		
		mesh.bounds = GetBounds();
		
		mesh.triangles = def.indices;
	}
	
	protected override void UpdateMaterial()
	{
		// The material is reassigned only when it differs, which avoids a needless assignment to
		// renderer.material.
		if (renderer.sharedMaterial != collectionInst.spriteDefinitions[spriteId].materialInst)
		{
			renderer.material = collectionInst.spriteDefinitions[spriteId].materialInst;
		}
	}
	
	protected override int GetCurrentVertexCount()
	{
		// Lazily builds so callers get a count even before Awake.
		if (meshVertices == null)
		{
			Build();
		}
		return meshVertices.Length;
	}
	
	public override void ForceBuild()
	{
		base.ForceBuild();
		// Rebinds the mesh to the MeshFilter after the base rebuild.
		GetComponent<MeshFilter>().mesh = mesh;
	}
}
