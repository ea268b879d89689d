/*
 * Shows a page counter as "page/max" and switches the previous and next arrow sprites between two
 * named variants. The _b variants are used when page is 0 for previous and when page equals max
 * for next.
 */
using UnityEngine;

public class GuildMemberPageItemController : MonoBehaviour
{
	public GameObject nextObj;
	tk2dSprite next;
	public GameObject prevObj;
	tk2dSprite prev;
	public GameObject pageLabelObj;
	UIShadowTextController pageLabel;

	void Awake()
	{
		next = nextObj.GetComponent<tk2dSprite>();
		prev = prevObj.GetComponent<tk2dSprite>();
		pageLabel = pageLabelObj.GetComponent<UIShadowTextController>();
	}

	public void SetPage(int page, int max)
	{
		pageLabel.Text = string.Format("{0}/{1}", page, max);

		if (page == 0) {
			prev.spriteId = prev.GetSpriteIdByName("mbg_b_back_b");
		}
		else {
			prev.spriteId = prev.GetSpriteIdByName("mbg_b_back_a");
		}

		// When page and max are both 0, both arrows take the _b sprites.
		if (page == max) {
			next.spriteId = next.GetSpriteIdByName("mbg_b_next_b");
		}
		else {
			next.spriteId = next.GetSpriteIdByName("mbg_b_next_a");
		}
	}
}
