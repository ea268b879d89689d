// Stand-in for 2D Toolkit's sprite collection and sprite definition: plain data, looked up by name.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int Count { get { return spriteDefinitions == null ? 0 : spriteDefinitions.Length; } }

	/// <summary>The index of the named definition; -1 when there is none.</summary>
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < Count; ++i)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return -1;
	}
}

[System.Serializable]
public class tk2dSpriteDefinition
{
	public enum FlipMode { None, Tk2d, TPackerCW }

	public string name;
	public Vector3[] positions = new Vector3[0];
	public Vector3[] normals = new Vector3[0];
	public Vector4[] tangents = new Vector4[0];
	public Vector2[] uvs = new Vector2[0];
	public int[] indices = new int[0];
	// [0] the centre, [1] the size.
	public Vector3[] boundsData = new Vector3[2];
	public Vector3[] untrimmedBoundsData = new Vector3[2];
	public Vector2 texelSize = new Vector2(1, 1);
	public FlipMode flipped = FlipMode.None;
	public Material materialInst;
}
