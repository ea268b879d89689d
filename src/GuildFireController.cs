/*
 * Animates a fire by cycling a sprite through three named frames about three times a second, and
 * scales a light object to a per-frame value in step with each frame.
 */
using UnityEngine;

public class GuildFireController : MonoBehaviour
{
	public GameObject fireSpriteObj;
	tk2dSprite fireSprite;
	public GameObject lightSpriteObj;

	string[] fireSpriteNames = { "mbg_guild02", "mbg_guild03", "mbg_guild04" };
	float[] lightScale = { 0.9f, 0.75f, 0.85f };

	float counter;
	int seq;

	void Awake()
	{
		fireSprite = fireSpriteObj.GetComponent<tk2dSprite>();
	}

	void Start()
	{
		ChangeSequence(0);
	}

	void Update()
	{
		counter += Time.deltaTime;
		if (0.333f < counter) {
			// Wraps 0→1→2→0, and the counter resets to zero, so any time above 0.333 is dropped
			// rather than carried over.
			ChangeSequence((seq+1) % 3);
			counter = 0;
		}
	}

	void ChangeSequence(int _seq)
	{
		seq = _seq;
		fireSprite.spriteId = fireSprite.GetSpriteIdByName(fireSpriteNames[seq]);
		lightSpriteObj.transform.localScale = new Vector3(lightScale[seq], lightScale[seq], 1);
	}
}
