/*
 * Lists one group of dialog buttons; Awake deactivates its GameObject so the group starts hidden.
 */
using UnityEngine;

public class DialogButtonController : MonoBehaviour
{
		public GameObject[] Buttons;

		public DialogButtonController()
		{
		}

		private void Awake()
		{
				base.gameObject.SetActive(false);
		}
}
