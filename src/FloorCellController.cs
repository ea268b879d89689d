/*
 * Drives one floor row in a scrolling list. Build loads the floor's master data for a dungeon,
 * writes its name and area count, and picks the new label or the cleared icon from the user's
 * saved progress for that floor. Each frame, Update rewrites the stamina text from GetStaminaCost,
 * and LateUpdate compares the same cost with the user's current and maximum stamina to set the
 * mask and the cell's Disabled flag. Build must run before the first Update, because both frame
 * methods read the model and dungeon it sets.
 */
using UnityEngine;

public class FloorCellController : MonoBehaviour
{
	private FloorMasterModel model;
	private DungeonMasterModel dungeon;

	public GameObject FloorName;
	private tk2dTextMesh fName;
	
	public GameObject FloorStamina;
	private tk2dTextMesh stamina;
	
	public GameObject FloorArea;
	private tk2dTextMesh area;

	public GameObject PopIcon;
	private tk2dSprite mPopIcon;
	
	public GameObject newText;

	public GameObject mask;
	private tk2dSlicedSprite maskSprite;

	private UIScrollCellController cell;

	private bool tutorialDisable;

	/// <summary>
	/// Reads the floor model set by Build, so it throws if read before Build.
	/// </summary>
	public int Id { get { return model.id; } }

	private void Awake()
	{
		fName = FloorName.GetComponent<tk2dTextMesh>();
		stamina = FloorStamina.GetComponent<tk2dTextMesh>();
		area = FloorArea.GetComponent<tk2dTextMesh>();
		mPopIcon = PopIcon.GetComponent<tk2dSprite>();
		maskSprite = mask.GetComponent<tk2dSlicedSprite>();
		cell = gameObject.GetComponent<UIScrollCellController>();
		newText.SetActive(false);
		PopIcon.SetActive(false);
	}

	void Update()
	{
		SetStamina();
	}

	/// <summary>
	/// Picks one of three states: a cost above the maximum stamina (or tutorial lock) dims and
	/// disables the cell; a cost within the maximum but above current stamina dims it but leaves it
	/// tappable, so the list can offer stamina recovery; otherwise the mask is cleared. The alpha
	/// is only lowered to 0.6, never raised.
	/// </summary>
	void LateUpdate()
	{
		int s = GetStaminaCost();
		if (s > UserManager.Instance.GetStaminaMax() || tutorialDisable) {
			if (maskSprite.color.a > 0.6f) {
				maskSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);
			}
			cell.Disabled = true;
		} else if (UserManager.Instance.GetStamina() < s) {
			if (maskSprite.color.a > 0.6f) {
				maskSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);
			}
			cell.Disabled = false;
		} else {
			maskSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			cell.Disabled = false;
		}
	}

	public void Build(int id, int dungeonId)
	{
		dungeon = MasterManager.Instance.GetDungeon(dungeonId);
		model = dungeon.GetFloor(id);
		fName.text = model.name;
		fName.Commit();
		area.text = string.Format("{0:00}", model.areaCnt);
		area.Commit();
		UserDungeonModel dun = UserManager.Instance.GetDungeon(dungeonId);
		if (dun == null) {
			ShowNew();
		} else {
			UserFloorModel flrdun = dun.GetFloor(id);
			// A floor with no user record, or one not yet broken into, counts as new.
			if (flrdun == null || !flrdun.Breaked) {
				ShowNew();
			} else if (flrdun.Cleared) {
				newText.SetActive(false);
				PopIcon.SetActive(true);
				mPopIcon.spriteId = mPopIcon.GetSpriteIdByName("mhd_f_cle");
			} else {
				PopIcon.SetActive(false);
				newText.SetActive(false);
			}
		}
		// Build clears the tutorial lock, so SetTutorialClear has to be called after Build to take
		// effect.
		tutorialDisable = false;
	}

	public void SetTutorialClear()
	{
		newText.SetActive(false);
		PopIcon.SetActive(true);
		mPopIcon.spriteId = mPopIcon.GetSpriteIdByName("mhd_f_cle");
		tutorialDisable = true;
	}

	private void SetStamina()
	{
		int s = GetStaminaCost();
		if (s != model.sta) {
			// Gradient index 2 marks a cost changed by a bonus. The format pads to two digits, so
			// a cost of 5 shows as "05".
			stamina.textureGradientX = 2;
		} else {
			stamina.textureGradientX = 0;
		}
		stamina.text = string.Format("{0:00}", s);
		stamina.Commit();
	}

	private void ShowNew()
	{
		newText.SetActive(true);
		PopIcon.SetActive(false);
	}	

	public int GetStaminaCost()
	{
		bool isRate = false;
		System.DateTime dt = WWWManager.Instance.Now;
		BonusModel bm = MasterManager.Instance.GetBonus(dungeon.id, dt);
		if (bm != null && bm.type == GameUtility.BonusType.Stamina) {
			// Dungeons open on all weekdays need the bonus's own time window. Other dungeons rely
			// only on the weekday check and ignore BeginAt and EndAt.
			if (dungeon.dwDay == GameUtility.Week.All) {
				if (bm.BeginAt < dt && bm.EndAt > dt) {
					isRate = true;
				}
			} else if (GameUtility.IsTargetWeek(dungeon.dwDay)) {
				isRate = true;
			}
		}
		int stamina = model.sta;
		if (isRate) {
			// The bonus argument is a percentage and the result is truncated: base 15 with arg 50
			// gives 7.5, stored as 7.
			stamina = (int)(stamina * (bm.arg / 100.0f));
		}
		return stamina;
	}
}
