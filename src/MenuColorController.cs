/*
 * Dims or brightens every tk2d sprite and text mesh under this object by one factor. Their colors
 * are recorded once in Awake, so later calls always scale from those recorded values.
 */
using UnityEngine;

public class MenuColorController : MonoBehaviour
{
	#region UNITY_CALLBACK
	void Awake()
	{
		// Captured once. Sprites or texts added under this object after Awake are not affected by
		// SetBrightness.
		sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		spritesOriginal = new Color[sprites.Length];
		for (int i = 0; i < sprites.Length; i++)
		{
			spritesOriginal[i] = sprites[i].color;
		}

		texts = gameObject.GetComponentsInChildren<tk2dTextMesh>();
		textsOriginal = new Color[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			textsOriginal[i] = texts[i].color;
		}
	}
	#endregion

	#region PUBLIC_METHOD
	/// <summary>
	/// Multiplies RGB and keeps alpha. Example: brightness 0.5 on (1, 0.8, 0.6) gives (0.5, 0.4,
	/// 0.3), and calling 1.0 afterward restores the original because the base never changes.
	/// </summary>
	public void SetBrightness(float brightness)
	{
		for (int i = 0; i < sprites.Length; i++)
		{
			tk2dBaseSprite s = sprites [i];
			Color o = spritesOriginal [i];
			s.color = new Color(o.r * brightness, o.g * brightness, o.b * brightness, o.a);
		}

		for (int i = 0; i < texts.Length; i++)
		{
			tk2dTextMesh t = texts [i];
			Color o = textsOriginal [i];
			t.color = new Color(o.r * brightness, o.g * brightness, o.b * brightness, o.a);
			t.Commit();
		}
	}
	#endregion

	#region PRIVATE_METHOD
	tk2dBaseSprite[] sprites;
	tk2dTextMesh[] texts;
	Color[] spritesOriginal;
	Color[] textsOriginal;
	#endregion
}
