/*
 * Holds a growth option's bp value and a Disabled flag that dims the item to half brightness
 * through its MenuColorController.
 */
using UnityEngine;

public class GuildGrowItemController : MonoBehaviour
{
	public GameObject labelObj;
	tk2dTextMesh label;

	public int bp;

	bool disabled;
	public bool Disabled {
		get { return disabled; }
		set {
			disabled = value;
			float alpha = value ? 0.5f : 1f;
			gameObject.GetComponent<MenuColorController>().SetBrightness(alpha);
		}
	}

	void Awake()
	{
		label = labelObj.GetComponent<tk2dTextMesh>();
	}
}
