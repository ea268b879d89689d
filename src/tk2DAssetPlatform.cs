using System;
using UnityEngine;

/// <summary>
/// Serializable, so a list of platforms and their resolution scales can be stored with an asset.
/// </summary>
[Serializable]
public class tk2dAssetPlatform
{
	/// <summary>
	/// Platform name.
	/// </summary>
    public string name = String.Empty;
	/// <summary>
	/// Scale of this platform. 1, 0.5 etc
	/// </summary>
	public float scale = 1.0f;

	/// <summary>
	/// Constructs an entry in the platform list
	/// </summary>
	/// <param name="name">Platform identifier</param>
	/// <param name="scale">Resolution scale</param>
	public tk2dAssetPlatform(string name, float scale) {
		this.name = name;
		this.scale = scale;
	}

}
