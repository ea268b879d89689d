/*
 * Shows a manage-menu entry's title on a text mesh, and Commit applies the new text to the mesh.
 */
using UnityEngine;

public class GuildManageItemController : MonoBehaviour
{
	public GameObject labelObj;
	tk2dTextMesh label;

	void Awake()
	{
		label = labelObj.GetComponent<tk2dTextMesh>();
	}

	public void Setup(GuildManageViewController.Menu menu)
	{
		label.text = menu.title;
		label.Commit();
	}
}
