/*
 * Fills the menu's totals for coin, exp, ticket and slate, and lays out collected pawns on a
 * shelf, once at Start.
 */
using UnityEngine;

public class MenuGetItemsSubController : MonoBehaviour
{
	public GameObject coinNum;
	public GameObject expNum;
	public GameObject vsNum;
	public GameObject slateNum;
	public GameObject[] pawns;		//<! GameObject枠
	public GameObject[] pawnImages;	//<! 実体
	
	// Use this for initialization
	void Start ()
	{
		UIShadowTextController coin = coinNum.GetComponent<UIShadowTextController>();
		coin.Text = GamePlayManager.Instance.TotalCoin.ToString();
		
		UIShadowTextController exp = expNum.GetComponent<UIShadowTextController>();
		exp.Text = GamePlayManager.Instance.TotalExp.ToString();
		
		UIShadowTextController vs = vsNum.GetComponent<UIShadowTextController>();
		vs.Text = GamePlayManager.Instance.TotalTicket.ToString();

		UIShadowTextController slate = slateNum.GetComponent<UIShadowTextController>();
		slate.Text = GamePlayManager.Instance.TotalSlate.ToString();
		
		// ポーンが取れていたら、棚に並べていく
		for (int i = 0; i < 8; ++i) 
		{
			if(i < GamePlayManager.Instance.TotalPawn.Count)
			{
				pawns[i].SetActive(true);
				tk2dSprite pawn = pawnImages[i].GetComponent<tk2dSprite>();
				
				// The sprite name uses the stored pawn value plus one in two digits: a value of 4
				// gives "pawn_l05".
				pawn.spriteId = pawn.GetSpriteIdByName(string.Format("pawn_l{0:D2}", (GamePlayManager.Instance.TotalPawn[i] + 1)));
			}
			else
			{
				pawns[i].SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
