/*
 * Styles the team decoration for the user's active deck: RefreshDeck, run on Start and callable
 * again after a deck change, picks the sprite named mme_part_ plus a letter for the deck and tints
 * the optional lines.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// Team deco controller.
/// </summary>
public class TeamDecoController : MonoBehaviour
{
	public GameObject[] decoSpriteObjs;
	private tk2dSlicedSprite[] decoSprites;

	public GameObject[] decoLineObjs;
	private tk2dSlicedSprite[] decoLines;

    private static readonly Color[] lineColors = {
        new Color(180.0f / 255.0f, 111.0f / 255.0f, 87.0f / 255.0f),
        new Color(109.0f / 255.0f, 164.0f / 255.0f, 179.0f / 255.0f),
        new Color(131.0f / 255.0f, 175.0f / 255.0f, 91.0f / 255.0f),
        new Color(194.0f / 255.0f, 169.0f / 255.0f, 55.0f / 255.0f),
    };

	void Awake()
	{
		//Deco Sprite
		decoSprites = new tk2dSlicedSprite[decoSpriteObjs.Length];
		for (int i = 0; i < decoSprites.Length; ++i) {
			decoSprites [i] = decoSpriteObjs [i].GetComponent<tk2dSlicedSprite>();
		}

		//Deco Line
		if (0 < decoLineObjs.Length) {
			// decoLines stays null when no line objects are set, which RefreshDeck checks before
			// tinting.
			decoLines = new tk2dSlicedSprite[decoLineObjs.Length];
			for (int i = 0; i < decoLines.Length; ++i) {
				decoLines [i] = decoLineObjs [i].GetComponent<tk2dSlicedSprite> ();
			}
		}
	}

	void Start()
	{
		RefreshDeck ();
	}

	public void RefreshDeck()
	{
		UserManager userManager = UserManager.Instance;
		DeckModel deckModel = userManager.User.Deck;
		
		int activeDeckIndex = deckModel.ActiveDeckIndex;

		int[,] decks = deckModel.Decks;
		
		StringBuilder sb = new StringBuilder();
		sb.Append ("mme_part_");
		// Deck index 0 gives 'a' and index 2 gives 'c', so the name becomes mme_part_c.
		byte[] a = { (byte)('a' + activeDeckIndex) };
		sb.Append (System.Text.Encoding.ASCII.GetString (a));
		string decoName = sb.ToString ();

		foreach (tk2dSlicedSprite sprite in decoSprites) {
			sprite.spriteId = sprite.GetSpriteIdByName (decoName);
		}

		//Deco line
		if (decoLines != null) {
			foreach (tk2dSlicedSprite sprite in decoLines) {
				// lineColors holds four entries, so tinting needs activeDeckIndex 0 to 3; each
				// sprite keeps its own alpha.
				Color color = lineColors [activeDeckIndex];
				sprite.color = new Color (color.r, color.g, color.b, sprite.color.a);
			}
		}
	}
}
