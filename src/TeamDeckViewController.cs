/*
 * Fills one deck's character slots from the user's deck table: row deckIndex holds a unit id per
 * slot, and each valid id activates its slot, loads the unit into its property view and hands over
 * the detail delegate.
 */
using UnityEngine;

/// <summary>
/// デッキ表示制御
/// </summary>
public class TeamDeckViewController : MonoBehaviour
{
    public int deckIndex;
    public GameObject[] Characters;

    private UnitDetailViewDelegate unitDetailViewDelegate;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetUnitDetailViewDelegate(UnitDetailViewDelegate dele)
    {
        unitDetailViewDelegate = dele;
    }
	
	public void RefreshDeck()
	{
		UserManager userManager = UserManager.Instance;
		
		// ユーザー情報
		DeckModel deck = userManager.User.Deck;
		int[,] decks = deck.Decks;

		// Loops over Characters, so the table needs at least that many columns; slots holding
		// INVALID_UID are hidden.
		for(int i = 0; i < Characters.Length; ++i)
		{
			GameObject obj = Characters[i];
			int key = decks[deckIndex,i];
			if (key != GameUtility.INVALID_UID)
			{
				obj.SetActive(true);
				
				UnitModel unit = UserManager.Instance.User.GetUnit(key);

                UnitPropertyController controller = obj.GetComponent<UnitPropertyController >();
				controller.Setup(unit);

                TeamUnitViewController tcont = obj.GetComponent<TeamUnitViewController>();
                tcont.SetUnitDetailViewDelegate(unit, unitDetailViewDelegate);
			}
			else
			{
				obj.SetActive(false);
			}
		}
	}
}
