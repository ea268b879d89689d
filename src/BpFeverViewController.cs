/*
 * Plays the "bpfever" animation on this object's AnimationController, then calls the optional
 * finish callback once it completes.
 */
using UnityEngine;

using System;

public class BpFeverViewController : MonoBehaviour, IOverlayView
{
	public void Play(System.Action finish)
	{
		AnimationController anim = gameObject.GetComponent<AnimationController>();
		anim.Play("bpfever", ()=>
		{
			if(finish != null)
				finish();
		});
	}
	
	public void Hided()
	{
	}
}
