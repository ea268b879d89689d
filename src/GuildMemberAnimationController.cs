/*
 * Drives two sprite animations through per-frame delegates. updater runs the member sprite's
 * appear tween and then an endless breathing loop, and arrowUpdater runs the arrow's own
 * bounce-and-wait cycle. StartAppear makes both sprites transparent and starts the tween. When the
 * tween ends, both snap to full size and StartLoop begins the breathing and the arrow cycle, which
 * bounces twice and then waits one second, repeating.
 */
using UnityEngine;

public class GuildMemberAnimationController : MonoBehaviour
{
	public GameObject memberSpriteObj;
	tk2dSprite memberSprite;
	public GameObject arrowSpriteObj;
	tk2dSprite arrowSprite;

	System.Action updater;
	System.Action arrowUpdater;

	float memberCounter;
	float arrowCounter;
	int arrowSequence;

	void Awake()
	{
		memberSprite = memberSpriteObj.GetComponent<tk2dSprite>();
		arrowSprite = arrowSpriteObj.GetComponent<tk2dSprite>();
	}

	void Start()
	{
	}

	void Update()
	{
		if (updater != null) updater();
		if (arrowUpdater != null) arrowUpdater();
	}

	public void StartAppear()
	{
		memberCounter = 0;
		arrowSprite.color = new Color(1, 1, 1, 0);
		memberSprite.color = new Color(1, 1, 1, 0);
		updater = AppearProccess;
		arrowUpdater = null;
	}

	void AppearProccess()
	{
		float appearTime = 0.3f;
		memberCounter += Time.deltaTime;
		if (memberCounter < appearTime) {
			float rate = memberCounter / appearTime;
			// Ease-in curve from 0 to 1 over the tween. At rate 0.5, 1 - cos(π/4) ≈ 0.29, which
			// gives scale ≈ 0.65 and alpha ≈ 0.29.
			float cos = 1 - Mathf.Cos(rate * Mathf.PI / 2);

			memberSpriteObj.transform.localScale = new Vector3(0.5f + cos/2, 0.5f + cos/2, 1);
			memberSpriteObj.transform.localPosition = new Vector3(0, (1-rate) * 20, 0);
			memberSprite.color = new Color(1, 1, 1, cos);

			arrowSpriteObj.transform.localScale = new Vector3(0.5f + cos/2, 0.5f + cos/2, 1);
			arrowSpriteObj.transform.localPosition = new Vector3(0, (1-rate) * -30, 0);
			arrowSprite.color = new Color(1, 1, 1, cos);
		}
		else {
			memberSpriteObj.transform.localScale = Vector3.one;
			memberSprite.color = new Color(1, 1, 1, 1);

			arrowSpriteObj.transform.localScale = Vector3.one;
			arrowSpriteObj.transform.localPosition = Vector3.zero;
			arrowSprite.color = new Color(1, 1, 1, 1);

			StartLoop();
		}
	}

	public void StartLoop()
	{
		memberCounter = 0;
		updater = Loop;
		ArrowChangeSequence(2);
	}

	void Loop()
	{
		float w = Mathf.PI * 1.3f;
		memberCounter += Time.deltaTime * w;
		// Keeps the phase in [0, 2π) so it never grows large. One breath lasts 2π / 1.3π ≈ 1.54
		// seconds.
		if (2 * Mathf.PI <= memberCounter) memberCounter -= 2 * Mathf.PI;
		float sin = Mathf.Sin(memberCounter);

		float scale = 1 + sin * 0.075f;
		// Width swings between 0.925 and 1.075 but is clamped at 0.935, while height swings
		// between 0.92 and 0.98.
		memberSpriteObj.transform.localScale = new Vector3(Mathf.Max(scale, 0.935f), 0.95f + sin * 0.03f, 1);
	}

	void StartArrowMove()
	{
		arrowCounter = 0;
		arrowUpdater = ArrowMove;
	}

	void ArrowMove()
	{
		float w = 2 * Mathf.PI;
		arrowCounter += Time.deltaTime * w;
		// Runs half a sine wave at 2π rad/s, so one bounce lasts half a second and peaks 8 units
		// up at 0.9 scale.
		if (arrowCounter < Mathf.PI) {
			float sin = Mathf.Sin(arrowCounter);
			float scale = 1 - sin * 0.1f;
			
			arrowSpriteObj.transform.localScale = new Vector3(scale, scale, 1);
			arrowSpriteObj.transform.localPosition = new Vector3(0, sin * 8, 0);
		}
		else {
			arrowSpriteObj.transform.localScale = Vector3.one;
			arrowSpriteObj.transform.localPosition = Vector3.zero;

			ArrowChangeSequence();
		}
	}

	void StartArrowWait()
	{
		arrowCounter = 0;
		arrowUpdater = ArrowWait;
	}

	void ArrowWait()
	{
		arrowCounter += Time.deltaTime;
		if (1 < arrowCounter) {
			ArrowChangeSequence();
		}
	}

	void ArrowChangeSequence(int seq)
	{
		arrowSequence = seq;
		switch (arrowSequence)
		{
		case 0:
		case 1:
			StartArrowMove();
			break;
		default: 
			StartArrowWait();
			break;
		}
	}

	void ArrowChangeSequence()
	{
		// Sequences 0 and 1 bounce and sequence 2 waits. StartLoop enters at 2, so the cycle is a
		// one-second wait, then two bounces, then repeat.
		ArrowChangeSequence((arrowSequence + 1) % 3);
	}
}
