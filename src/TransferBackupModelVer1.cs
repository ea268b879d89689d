/// <summary>
/// Plain backup record with deck, favorite, new-unit and read-mail id arrays plus one tutorial flag
/// value.
/// </summary>
public class TransferBackupModelVer1
{
	public int[] decks;

	public int[] favoriteUnits;
	public int[] newUnits;
	public int[] readMails;

	public int extTutorialFlag;
}
