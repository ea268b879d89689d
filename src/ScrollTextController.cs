/*
 * Finds the text mesh on labelObj in Awake; Setup then writes and commits new text.
 */
using UnityEngine;

public class ScrollTextController : MonoBehaviour {
	
	public GameObject labelObj;
	
	tk2dTextMesh label;
	public tk2dTextMesh Label {
		get { return label; }
		set { label = value; }
	}
	
	void Awake()
	{
		label = labelObj.GetComponent<tk2dTextMesh>();
	}
	
	/// <summary>
	/// Awake must run first; until then label is still null.
	/// </summary>
	public void Setup (string text)
	{
		label.text = text;
		label.Commit();
	}
}
