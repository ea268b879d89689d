/*
 * Drives one touchable point in the gacha panel through up to three sprites. Sprites A and B are
 * required and start hidden. Sprite C is optional and used only for the flash. Touch state shows
 * sprite A and plays a sound when it turns on. StartAction and Off show and hide sprite B.
 */
using UnityEngine;

public class GachaPointController : MonoBehaviour, IGachaPanelParts {
	public UnityEngine.GameObject spriteAObj;
	private tk2dSprite spriteA;
	public UnityEngine.GameObject spliteBObj;
	private tk2dSprite spriteB;

	public UnityEngine.GameObject spriteCObj;
	private tk2dSprite spriteC;

	public AudioClip se;

	private bool isTouch = false;

	public bool IsTouch {
		get { 
			return this.isTouch;
		}
		set {
			// Repeating the same value does nothing, so the sound plays only on a change from
			// false to true.
			if(this.isTouch == value)
			{
				return;
			}
			if(value == true)
			{
				SoundManager.Instance.PlayOneShot(this.se);
			}
			this.isTouch = value;
			spriteAObj.SetActive(value);
		}
	}


	void Awake(){
		spriteA = spriteAObj.GetComponent<tk2dSprite> ();
		spriteAObj.SetActive (false);
		spriteB = spliteBObj.GetComponent<tk2dSprite>();
		spliteBObj.SetActive(false);
		if(this.spriteCObj != null)
		{
			spriteC = spriteCObj.GetComponent<tk2dSprite>();
			spriteCObj.SetActive(false);
		}
	}

	void Start () {
	
	}

	public void StartAction(System.Action whenEnd)
	{
		spliteBObj.SetActive(true);
		if(whenEnd != null)
		{
			// The callback runs at once, in the same call that shows sprite B.
			whenEnd();
		}
	}

	public void SetFlash(float scale, float alpha)
	{
		if(this.spriteC == null)
		{
			return;
		}

		if(!this.spriteCObj.activeSelf)
		{
			spriteCObj.SetActive(true);
		}

		spriteC.scale = Vector3.one * scale;
		// Alpha scales every channel, so 0.5 gives (0.5, 0.5, 0.5, 0.5) and darkens the sprite as
		// it fades.
		spriteC.color = Color.white * alpha;
	}

	public void Reset()
	{
		// Goes through the property so sprite A is hidden without playing a sound.
		this.IsTouch = false;
	}
	
	public void Off()
	{
		spriteAObj.SetActive(false);
		spliteBObj.SetActive(false);
	}
}
