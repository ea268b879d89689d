/// <summary>
/// Plain field container that UserModel consumes: its constructor and Update copy the scalar and
/// message fields through Renewal, where bTicket becomes vsTicket, and then merge books and units.
/// UserModel does not copy staMax, staRecTime, bDeck, ver, dHash, dDungId, dFid, bHash, cDHash,
/// gRules, nDung, sDung or gDung, so those values live only on this object. Both books and units
/// must be non-null when it is passed to UserModel.
/// </summary>
public sealed class LoadUserModel
{
	public string name;

	public int lv;

	public int exp;

	public GameUtility.Attr attr;

	public int costMax;

	public int staMax;

	public string staRecTime;

	public int staDrug;

	public long coin;

	public int point;

	public int mstone;

	public int reviews;

	public int slate;

	public int bTicket;

	public int[] bDeck;

	public int nowLvExp;

	public int nextLvExp;

	public RewardRgeModel rewardRge;

	public int[] slateReHis;

	public SynBonusModel[] synBonuses;

	public string lmsg;

	public string nLmsg;

	public string nLmsgDate;

	public ScrollInfoModel[] imsg;

	public string gmsg;

	public string nGmsg;

	public string nGmsgDate;

	public string emsg;

	public string emsgBegin;

	public string emsgEnd;

	public GpGachaModel fGacha;

	public RareGachaModel rGacha;

	public RareGachaModel rEGacha;

	public EventGachaModel eGacha;

	public int lgwCnt;

	public WelcomeBonusModel[] lgwItems;

	public int lgcCnt;

	public LoginItemModel[] lgcItems;

	public int lgCnt;

	public LoginItemModel[] lgItems;

	public int[] ver;

	public UserBookModel[] books;

	public AddUnitModel[] units;

	public int monMax;

	public string dHash;

	public int dDungId;

	public int dFid;

	public string bHash;

	public string cDHash;

	public GRuleModel[] gRules;

	public LoadUserDungeonModel[] nDung;

	public LoadUserDungeonModel[] sDung;

	public LoadUserDungeonModel[] gDung;
}
