/*
 * Holds the next and previous controls of a ranking list. Each boolean swaps its button between an
 * active and an inactive sprite. NextMessage and PrevMessage, received by name, pass the press on
 * to the onNext and onPrev callbacks.
 */
using System;
using UnityEngine;

public class RankingListViewController : MonoBehaviour
{
	const string TAG = "RankingListViewController";
	public GameObject nextButtonObj;
	private tk2dSprite nextButton;
	public GameObject prevButtonObj;
	private tk2dSprite prevButton;
	private bool nextButtonEnable = false;
	private bool prevButtonEnable = false;

	void Awake()
	{
		nextButton = nextButtonObj.GetComponent<tk2dSprite>();
		prevButton = prevButtonObj.GetComponent<tk2dSprite>();
	}

	/// <summary>
	/// true shows the _a sprite and false the _b sprite. The flag is only stored and displayed;
	/// NextMessage does not read it.
	/// </summary>
	public bool NextButton
	{
		get { return nextButtonEnable; }
		set
		{
			this.nextButtonEnable = value;
			if (value)
			{
				nextButton.spriteId = nextButton.GetSpriteIdByName("mbg_b_next_a");
			}
			else
			{
				nextButton.spriteId = nextButton.GetSpriteIdByName("mbg_b_next_b");
			}
		}
	}

	public bool PrevButton
	{
		get { return prevButtonEnable; }
		set
		{
			prevButtonEnable = value;
			if (value)
			{
				prevButton.spriteId = prevButton.GetSpriteIdByName("mbg_b_back_a");
			}
			else
			{
				prevButton.spriteId = prevButton.GetSpriteIdByName("mbg_b_back_b");
			}
		}
	}
	public System.Action onNext;

	/// <summary>
	/// Runs onNext whether or not NextButton is true, and does nothing when no callback is set.
	/// </summary>
	void NextMessage()
	{
		if(onNext != null)
		{
			onNext.Invoke();
		}
	}

	public System.Action onPrev;

	/// <summary>
	/// Same as NextMessage, but for the previous control and onPrev.
	/// </summary>
	void PrevMessage()
	{
		if(onPrev != null)
		{
			onPrev.Invoke();
		}
	}

}
