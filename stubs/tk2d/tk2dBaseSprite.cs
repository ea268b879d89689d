// Stand-in for 2D Toolkit's sprite base class: draws nothing, keeps the collection, sprite id, colour and scale set on it.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour, tk2dRuntime.ISpriteCollectionForceBuild
{
	public enum Anchor { LowerCenter, UpperCenter }

	[SerializeField] protected tk2dSpriteCollectionData collection;
	protected tk2dSpriteCollectionData collectionInst;
	[SerializeField] protected int _spriteId = 0;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = new Vector3(1, 1, 1);
	protected Mesh meshColliderMesh;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { if (value != _spriteId) { _spriteId = value; Rebuild(); } }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; if (CurrentSprite != null) UpdateColors(); }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; if (CurrentSprite != null) UpdateVertices(); }
	}

	/// <summary>The definition of the current sprite, or null when the collection does not hold it.</summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collectionInst == null || collectionInst.spriteDefinitions == null) return null;
			if (_spriteId < 0 || _spriteId >= collectionInst.spriteDefinitions.Length) return null;
			return collectionInst.spriteDefinitions[_spriteId];
		}
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef() { return CurrentSprite; }

	protected void Awake() { collectionInst = collection; }

	/// <summary>The id of the named sprite in this sprite's collection; 0 when it is not there.</summary>
	public int GetSpriteIdByName(string name)
	{
		int id = collectionInst == null ? -1 : collectionInst.GetSpriteIdByName(name);
		return id < 0 ? 0 : id;
	}

	public void SetSprite(string spriteName) { spriteId = GetSpriteIdByName(spriteName); }
	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = collectionInst = newCollection;
		_spriteId = newSpriteId;
		Rebuild();
	}
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = collectionInst = newCollection;
		_spriteId = GetSpriteIdByName(spriteName);
		Rebuild();
	}
	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, string spriteName) { SetSprite(newCollection, spriteName); }

	void Rebuild()
	{
		if (CurrentSprite == null) return;
		UpdateMaterial();
		UpdateGeometry();
	}

	public Bounds GetBounds() { return ScaledBounds(CurrentSprite == null ? null : CurrentSprite.boundsData); }
	public Bounds GetUntrimmedBounds() { return ScaledBounds(CurrentSprite == null ? null : CurrentSprite.untrimmedBoundsData); }

	// data[0] is the centre and data[1] the size, before this sprite's scale.
	Bounds ScaledBounds(Vector3[] data)
	{
		if (data == null || data.Length < 2) return new Bounds(Vector3.zero, Vector3.zero);
		return new Bounds(new Vector3(data[0].x * _scale.x, data[0].y * _scale.y, data[0].z * _scale.z),
		                  new Vector3(Mathf.Abs(data[1].x * _scale.x), Mathf.Abs(data[1].y * _scale.y), Mathf.Abs(data[1].z * _scale.z)));
	}

	/// <summary>Fills the vertex arrays from the current definition, at this sprite's scale.</summary>
	protected void SetPositions(Vector3[] positions, Vector3[] normals, Vector4[] tangents)
	{
		tk2dSpriteDefinition def = CurrentSprite;
		if (def == null) return;
		for (int i = 0; i < positions.Length && i < def.positions.Length; ++i)
			positions[i] = new Vector3(def.positions[i].x * _scale.x, def.positions[i].y * _scale.y, def.positions[i].z * _scale.z);
		for (int i = 0; normals != null && def.normals != null && i < normals.Length && i < def.normals.Length; ++i)
			normals[i] = def.normals[i];
		for (int i = 0; tangents != null && def.tangents != null && i < tangents.Length && i < def.tangents.Length; ++i)
			tangents[i] = def.tangents[i];
	}

	protected void SetColors(Color32[] dest)
	{
		if (dest == null) return;
		Color32 c = _color;
		for (int i = 0; i < dest.Length; ++i) dest[i] = c;
	}

	/// <summary>
	/// Every hook from here down has an empty body or returns 0. So Rebuild, the color and scale
	/// setters and ForceBuild only store values, unlike 2D Toolkit, which rebuilds the mesh,
	/// colours and collider from the definition.
	/// </summary>
	protected void CreateCollider() { }

	public virtual void Build() { }
	public virtual void ForceBuild() { Build(); }
	protected virtual void UpdateGeometry() { }
	protected virtual void UpdateColors() { }
	protected virtual void UpdateVertices() { }
	protected virtual void UpdateMaterial() { }
	protected virtual int GetCurrentVertexCount() { return 0; }

	public bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection) { return collection == spriteCollection; }

	public static T AddComponent<T>(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId) where T : tk2dBaseSprite
	{
		T sprite = go.AddComponent<T>();
		sprite.SetSprite(spriteCollection, spriteId);
		return sprite;
	}

	public static T AddComponent<T>(GameObject go, tk2dSpriteCollectionData spriteCollection, string spriteName) where T : tk2dBaseSprite
	{
		T sprite = go.AddComponent<T>();
		sprite.SetSprite(spriteCollection, spriteName);
		return sprite;
	}

	/// <summary>No atlas is built from the texture here: the object gets the sprite component and no collection.</summary>
	public static GameObject CreateFromTexture<T>(Texture texture, tk2dRuntime.SpriteCollectionSize size, Rect region, Vector2 anchor) where T : tk2dBaseSprite
	{
		GameObject go = new GameObject(texture == null ? "Sprite" : texture.name);
		go.AddComponent<T>();
		return go;
	}
}
