// Stand-in for 2D Toolkit's text mesh: draws nothing, keeps its text, colour, scale and settings; measures text as one unit per character.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = new Vector3(1, 1, 1);
	public float Spacing;
	public int textureGradientX, textureGradientY;

	/// <summary>No font here, so nothing is wrapped: the text comes back as it is.</summary>
	public string FormatText(string source) { return source; }

	/// <summary>
	/// No font here: each character is one unit wide and each line one unit high, at this mesh's
	/// scale. The height is negative, as lines go down.
	/// </summary>
	public Vector2 GetMeshDimensionsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		int width = 0;
		foreach (string line in lines) width = Mathf.Max(width, line.Length);
		return new Vector2(width * scale.x, -lines.Length * scale.y);
	}

	public void Commit() { }
}
