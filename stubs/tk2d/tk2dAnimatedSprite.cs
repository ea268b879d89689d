// Stand-in for 2D Toolkit's sprite animation: no frames are shown, so a clip that is played ends at once.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteAnimationClip
{
	public string name;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public tk2dSpriteAnimation anim;
	public int clipId = 0;

	public bool Playing { get { return false; } }

	/// <summary>The index of the named clip in anim; -1 when there is none.</summary>
	public int GetClipIdByName(string name)
	{
		if (anim == null || anim.clips == null) return -1;
		for (int i = 0; i < anim.clips.Length; ++i)
			if (anim.clips[i] != null && anim.clips[i].name == name) return i;
		return -1;
	}

	public void Play() { }
	public void Stop() { }
}
