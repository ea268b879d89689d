/*
 * Skins the four edges of a stage frame from a tk2d sprite collection, choosing the sprites by
 * stage id.
 */
using UnityEngine;

public class StageViewController : MonoBehaviour
{
	public GameObject Top;
	private tk2dSprite topSprite; 
	public GameObject Left;
	private tk2dSprite leftSprite;
	public GameObject Right;
	private tk2dSprite rightSprite;
	public GameObject Bottom;
	private tk2dSprite bottmSprite;



	void Awake()
	{
		topSprite = Top.GetComponent<tk2dSprite>();
		leftSprite = Left.GetComponent<tk2dSprite>();
		rightSprite = Right.GetComponent<tk2dSprite>();
		bottmSprite = Bottom.GetComponent<tk2dSprite>();
	}

	void Update()
	{
	}
	
	public void Build(int sid, tk2dSpriteCollectionData data)
	{
		// Sprite names pad sid to three digits. For example, sid 7 gives st007_t for the top and
		// st007_b, shared by left, right and bottom.
		topSprite.SetSprite(data, string.Format("st{0:D3}_t", sid));
		leftSprite.SetSprite(data, string.Format("st{0:D3}_b", sid));
		rightSprite.SetSprite(data, string.Format("st{0:D3}_b", sid));
		bottmSprite.SetSprite(data, string.Format("st{0:D3}_b", sid));
	}
	
}
