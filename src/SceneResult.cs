using UnityEngine;

/// <summary>
/// Scene result.
/// シーンの結果です
/// </summary>
public enum SceneResult
{
	/// <summary>
	/// Retry means the scene should be run again rather than the game moving on.
	/// </summary>
	Success,
	Failed,
	Retry,
}
