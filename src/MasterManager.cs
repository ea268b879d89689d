/*
 * Holds the game's master data (dungeons, units, skills, gacha, asset bundle versions and
 * time-limited bonuses) in memory and answers id lookups against it. Callers queue a network
 * operation through one of the SetOperation methods with this object as its delegate; on success
 * WWWSuccess matches the operation's exact runtime type and routes it to a setter that replaces
 * the stored data and records the version UserManager reports. List-backed categories keep a
 * parallel dictionary that setters clear and the property rebuilds from the list on its next read.
 * Instance finds or creates the ManagerCollection object and calls Initialize, which fills the
 * gacha list from values built in code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implementing WWWOperationDelegate lets WWWManager report each queued operation's outcome back
/// through WWWSuccess, WWWCancel or WWWFailed.
/// </summary>
public class MasterManager : MonoBehaviour, WWWOperationDelegate
{
	private const string TAG = "MasterManager";

	/// <summary>
	/// Reads the version recorded by the last successful load of that category, or 0 if none has
	/// run; the enum's int value indexes an 11-slot array, so a value of 11 or more throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int GetVersion( MasterDataType type )
	{
		return versions[ (int)type ];
	}

	/// <summary>
	/// Called by each setter only after its data is replaced, so a setter that returns early or
	/// throws leaves the old version in place.
	/// </summary>
	private void UpdateVersion( MasterDataType type )
	{
		versions[ (int)type ] = UserManager.Instance.GetVersion( type );
	}


	//----------------------------- Dungeon

	//-- チュートリアルダンジョン
	private int[] versions = new int[ 11 ];
	/// <summary>
	/// Holds tutorial dungeons sorted by seq; loading them records no version, unlike the other
	/// three dungeon categories.
	/// </summary>
	private List<DungeonMasterModel> tutorialDungeonList = new List<DungeonMasterModel>();
	private Dictionary<int, DungeonMasterModel> tutorialDungeonDictionary = new Dictionary<int, DungeonMasterModel>();

	private List<DungeonMasterModel> TutorialDungeonList { get { return this.tutorialDungeonList; } }
	/// <summary>
	/// Rebuilds from the list whenever it is empty, which is how setters force a refresh: they
	/// clear it. An empty list leaves it empty, so the loop runs on every read, and a duplicate id
	/// in the list throws ArgumentException from Add.
	/// </summary>
	private Dictionary<int, DungeonMasterModel> TutorialDungeonDictionary
	{
		get
		{
			if( tutorialDungeonDictionary.Count < 1 )
			{
				foreach( DungeonMasterModel model in tutorialDungeonList )
				{
					tutorialDungeonDictionary.Add( model.id, model );
				}
			}
			return tutorialDungeonDictionary;
		}
	}

	//-- ノーマルダンジョン
	private List<DungeonMasterModel> dungeonList = new List<DungeonMasterModel>();
	private Dictionary<int, DungeonMasterModel> dungeonDictionary = new Dictionary<int, DungeonMasterModel>();
	private List<DungeonMasterModel> DungeonList { get { return this.dungeonList; } }
	/// <summary>
	/// Same clear-then-rebuild-on-read rule as the tutorial dictionary, over the normal dungeon
	/// list.
	/// </summary>
	private Dictionary<int, DungeonMasterModel> DungeonDictionary
	{
		get
		{
			if( dungeonDictionary.Count < 1 )
			{
				foreach( DungeonMasterModel model in dungeonList )
				{
					dungeonDictionary.Add( model.id, model );
				}
			}
			return dungeonDictionary;
		}
	}

	//-- スペシャルダンジョン
	private List<DungeonMasterModel> specialDungeonList = new List<DungeonMasterModel>();
	/// <summary>
	/// Public field: entries added to it from outside while it is empty stop the property from
	/// rebuilding it from the list.
	/// </summary>
	public Dictionary<int, DungeonMasterModel> specialDungeonDictionary = new Dictionary<int, DungeonMasterModel>();
	public List<DungeonMasterModel> SpecialDungeonList { get { return this.specialDungeonList; } }
	/// <summary>
	/// Same clear-then-rebuild-on-read rule, over the special dungeon list.
	/// </summary>
	public Dictionary<int, DungeonMasterModel> SpecialDungeonDictionary
	{
		get
		{
			if( specialDungeonDictionary.Count < 1 )
			{
				foreach( DungeonMasterModel model in specialDungeonList )
				{
					specialDungeonDictionary.Add( model.id, model );
				}
			}
			return specialDungeonDictionary;
		}
	}

	//-- ゲリラダンジョン
	private List<DungeonMasterModel> guerrillaDungeonList = new List<DungeonMasterModel>();
	public Dictionary<int, DungeonMasterModel> guerrillaDungeonDictionary = new Dictionary<int, DungeonMasterModel>();
	public List<DungeonMasterModel> GuerrillaDungeonList { get { return this.guerrillaDungeonList; } }
	/// <summary>
	/// Same clear-then-rebuild-on-read rule, over the guerrilla dungeon list.
	/// </summary>
	public Dictionary<int, DungeonMasterModel> GuerrillaDungeonDictionary
	{
		get
		{
			if( guerrillaDungeonDictionary.Count < 1 )
			{
				foreach( DungeonMasterModel model in guerrillaDungeonList )
				{
					guerrillaDungeonDictionary.Add( model.id, model );
				}
			}
			return guerrillaDungeonDictionary;
		}
	}

	/// <summary>
	/// The enum's int value indexes this array, so 0 gives normal, 1 special, 2 tutorial and 3
	/// guerrilla dungeons; any other value throws. The live list is returned, so changes a caller
	/// makes to it change the stored data.
	/// </summary>
	public List<DungeonMasterModel> GetDungeonList( GameUtility.DungeonType type )
	{
		List<DungeonMasterModel>[] lists = new List<DungeonMasterModel>[]
		{
			DungeonList,
			SpecialDungeonList,
			TutorialDungeonList,
			guerrillaDungeonList,
		};
		return lists[ (int)type ];
	}
	/// <summary>
	/// Searches tutorial, normal, special, then guerrilla, and returns the first match, so an id
	/// present in two categories resolves to the earlier one; null when no category has it. Each
	/// property read may rebuild its dictionary first.
	/// </summary>
	public DungeonMasterModel GetDungeon( int dungeonId )
	{
		if( TutorialDungeonDictionary.ContainsKey( dungeonId ) ){ return TutorialDungeonDictionary[dungeonId]; }
		if( DungeonDictionary.ContainsKey( dungeonId ) ){ return DungeonDictionary[dungeonId]; }
		if( SpecialDungeonDictionary.ContainsKey( dungeonId ) ){ return SpecialDungeonDictionary[dungeonId]; }
		if( GuerrillaDungeonDictionary.ContainsKey( dungeonId ) ){ return GuerrillaDungeonDictionary[dungeonId]; }

		return null;
	}
	//----------------------------- Unit

	private List<UnitMasterModel> unitList = new List<UnitMasterModel>();
	private Dictionary<int, UnitMasterModel> unitDictionary = new Dictionary<int, UnitMasterModel>();
	/// <summary>
	/// Keyed by a unit's gupm rather than its id; filled only by the UnitEvolutionDictionary
	/// property.
	/// </summary>
	private Dictionary<int, UnitMasterModel> unitEvolutionDictionary = new Dictionary<int, UnitMasterModel>();

	public List<UnitMasterModel> UnitList { get { return this.unitList; } }
	public Dictionary<int, UnitMasterModel> UnitDictionary
	{
		get
		{
			if( unitDictionary.Count < 1 )
			{
				foreach( UnitMasterModel model in unitList )
				{
					unitDictionary.Add( model.id, model );
				}
			}
			return unitDictionary;
		}
	}
	/// <summary>
	/// Reading UnitDictionary first builds the dictionary if needed; the field it then indexes is
	/// that same object.
	/// </summary>
	public UnitMasterModel GetUnit( int id )
	{
		if( !UnitDictionary.ContainsKey( id ) ) return null;
		return unitDictionary[ id ];
	}

	/// <summary>
	/// Maps each non-zero gupm to the unit that carries it, filled from unitList on a read while
	/// empty. Example: unit 5 with gupm 3 gives GetEvolutionUnit(3) = unit 5. A second unit with
	/// the same gupm is skipped, keeping the first, and the duplicate is passed to
	/// GameUtility.Assert.
	/// </summary>
	public Dictionary<int, UnitMasterModel> UnitEvolutionDictionary
	{
		get
		{
			if( unitEvolutionDictionary.Count < 1 )
			{
				foreach( UnitMasterModel model in unitList )
				{
					if( model.gupm == 0 ) continue;
					if( unitEvolutionDictionary.ContainsKey( model.gupm ) ) GameUtility.Assert( true , TAG , "Already contains key:" + model.gupm );
					else unitEvolutionDictionary.Add( model.gupm , model );
				}
			}
			return unitEvolutionDictionary;
		}
	}
	/// <summary>
	/// Returns null when no unit lists this id as its gupm.
	/// </summary>
	public UnitMasterModel GetEvolutionUnit( int id )
	{
		if( !UnitEvolutionDictionary.ContainsKey( id ) ) return null;
		return UnitEvolutionDictionary[id];
	}
	/// <summary>
	/// True exactly when some loaded unit lists this id as its gupm.
	/// </summary>
	public bool IsUnitEvolutable( int id )
	{
		return UnitEvolutionDictionary.ContainsKey( id );
	}

	//----------------------------- LargeUnit

	private Dictionary<int, LUnitOptMasterModel> lUnitOptDictionary = new Dictionary<int, LUnitOptMasterModel>();

	/// <summary>
	/// Filled directly by SetLUnitOptData with no lazy build; returns null for unknown ids or
	/// before any load.
	/// </summary>
	public LUnitOptMasterModel GetLUnitOpt( int id )
	{
		if( !lUnitOptDictionary.ContainsKey( id ) ) return null;
		return lUnitOptDictionary[ id ];
	}

	//----------------------------- Skill

	private static readonly string[] skillNames = { string.Empty , "Recovery" , "Buff" , "Item" , "Attack" };
	/// <summary>
	/// Filled directly by SetSkillData; no list or lazy rebuild for this category.
	/// </summary>
	private Dictionary<int, SkillMasterModel> skillDictionary = new Dictionary<int, SkillMasterModel>();

	public SkillMasterModel GetSkill( int id )
	{
		if( !skillDictionary.ContainsKey( id ) ) return null;
		return skillDictionary[ id ];
	}


	//----------------------------- LargeSkill

	private static readonly string[] lSkillNames = { string.Empty , "Attack" , "Buff" , "Recovery" };
	/// <summary>
	/// Filled directly by SetLargeSkillData, separate from regular skills, so the same id can mean
	/// different skills in the two.
	/// </summary>
	private Dictionary<int, SkillMasterModel> largeSkillDictionary = new Dictionary<int, SkillMasterModel>();

	public SkillMasterModel GetLargeSkill( int id )
	{
		if( !largeSkillDictionary.ContainsKey( id ) ) return null;
		return largeSkillDictionary[ id ];
	}

	//----------------------------- LeaderSkill

	private Dictionary<int, LeaderSkillMasterModel> leaderSkillDictionary = new Dictionary<int, LeaderSkillMasterModel>();

	public LeaderSkillMasterModel GetLeaderSkill( int id )
	{
		if( !leaderSkillDictionary.ContainsKey( id ) ) return null;
		return leaderSkillDictionary[ id ];
	}


	//----------------------------- Gacha

	private List<GachaMasterModel> gachaList = new List<GachaMasterModel>();
	private Dictionary<int, GachaMasterModel> gachaDictionary = new Dictionary<int, GachaMasterModel>();

	private List<GachaMasterModel> specialGachaList = new List<GachaMasterModel>();
	/// <summary>
	/// Emptied by SetGachaData and filled nowhere else in this class, so special gacha lookups find
	/// nothing unless other code adds entries.
	/// </summary>
	private Dictionary<int, GachaMasterModel> specialGachaDictionary = new Dictionary<int, GachaMasterModel>();

	public List<GachaMasterModel> GachaList { get { return this.gachaList; } }
	/// <summary>
	/// Built from gachaList on a read while empty; a duplicate id in the list throws
	/// ArgumentException.
	/// </summary>
	public Dictionary<int, GachaMasterModel> GachaDictionary
	{
		get
		{
			if( gachaDictionary.Count < 1 )
			{
				foreach( GachaMasterModel model in gachaList )
				{
					gachaDictionary.Add( model.id, model );
				}
			}
			return gachaDictionary;
		}
	}

	public List<GachaMasterModel> SpecialGachaList { get { return this.specialGachaList; } }
	public Dictionary<int, GachaMasterModel> SpecialGachaDictionary
	{
		get
		{
			if( specialGachaDictionary.Count < 1 )
			{
				foreach( GachaMasterModel model in specialGachaList )
				{
					specialGachaDictionary.Add( model.id, model );
				}
			}
			return specialGachaDictionary;
		}
	}

	/// <summary>
	/// Normal returns the normal list; every other GachaType value returns the special list.
	/// </summary>
	public List<GachaMasterModel> GetGachaList( GameUtility.GachaType type )
	{
		return type == GameUtility.GachaType.Normal ? GachaList : SpecialGachaList;
	}
	/// <summary>
	/// TryGetValue resets model to null on a miss, which triggers the special lookup; an id in both
	/// lists resolves to the normal entry.
	/// </summary>
	public GachaMasterModel GetGacha( int gachaId )
	{
		GachaMasterModel model = null;
		GachaDictionary.TryGetValue( gachaId, out model );
		if( model == null ) SpecialGachaDictionary.TryGetValue( gachaId, out model );
		return model;
	}
	//----------------------------- Field Item

	private Dictionary<int, FieldItemMasterModel> fieldItemDictionary = new Dictionary<int, FieldItemMasterModel>();

	public FieldItemMasterModel GetFieldItem( int id )
	{
		if( !fieldItemDictionary.ContainsKey( id ) ) return null;
		return fieldItemDictionary[ id ];
	}

	//----------------------------- Slate Reward

	private List<SlateRewardMasterModel> slateRewardList = new List<SlateRewardMasterModel>();
	private Dictionary<int, SlateRewardMasterModel> slateRewardDictionary = new Dictionary<int, SlateRewardMasterModel>();

	/// <summary>
	/// Sorted by sCnt ascending on each load.
	/// </summary>
	public List<SlateRewardMasterModel> SlateRewardList { get { return this.slateRewardList; } }

	/// <summary>
	/// Same clear-then-rebuild-on-read rule as the dungeon dictionaries; SetSlateRewardData clears
	/// it.
	/// </summary>
	private Dictionary<int, SlateRewardMasterModel> SlateRewardDictionary
	{
		get
		{
			if( slateRewardDictionary.Count < 1 )
			{
				foreach( SlateRewardMasterModel model in slateRewardList )
				{
					slateRewardDictionary.Add( model.id, model );
				}
			}

			return slateRewardDictionary;
		}
	}

	public SlateRewardMasterModel GetSlateReward( int id )
	{
		if( !SlateRewardDictionary.ContainsKey( id ) ) return null;
		return SlateRewardDictionary[ id ];
	}

	//----------------------------- AssetBundle

	private Dictionary<int,int> assetBundleUnitDictionary		= new Dictionary<int, int>();
	/// <summary>
	/// These asset bundle maps take an asset id to its version number, one map per bundle kind.
	/// </summary>
	private Dictionary<int,int> assetBundleUnitIconDictionary	= new Dictionary<int, int>();
	private Dictionary<int,int> assetBundleStageDictionary		= new Dictionary<int, int>();
	private Dictionary<int,int> assetBundleStageIconDictionary	= new Dictionary<int, int>();
	private Dictionary<int,int> assetBundleGachaDictionary 		= new Dictionary<int, int> ();

	/// <summary>
	/// The enum's int value picks the map: 0 unit, 1 unit icon, 2 stage, 3 stage icon, 4 gacha;
	/// other values throw. An id absent from that map returns 0.
	/// </summary>
	public int GetAssetBundleVersion( GameUtility.AssetBundleType type , int id )
	{
		Dictionary<int,int>[] dictionaries = new Dictionary<int,int>[]
		{
			assetBundleUnitDictionary,
			assetBundleUnitIconDictionary,
			assetBundleStageDictionary,
			assetBundleStageIconDictionary,
			assetBundleGachaDictionary,
		};
		Dictionary<int,int> dictionary = dictionaries[ (int)type ];
		if( dictionary == null || !dictionary.ContainsKey( id ) ) return 0;
		return dictionary[ id ];
	}

	//----------------------------- Bonus

	private List<BonusModel> bonusModelList = new List<BonusModel>();

	/// <summary>
	/// Scans bonuses in received order and returns the first for this dungeon whose window contains
	/// time, with BeginAt inclusive and EndAt exclusive. Example: a 10:00–12:00 bonus matches 11:59
	/// but not 12:00. Raw Ticks are compared, so DateTimeKind is ignored. Returns null when nothing
	/// matches.
	/// </summary>
	public BonusModel GetBonus( int dungeonId , DateTime time )
	{
		long ticks = time.Ticks;
		foreach( BonusModel model in bonusModelList )
		{
			if( model.dungId == dungeonId )
			{
				if( model.BeginAt.Ticks <= ticks && ticks < model.EndAt.Ticks )
				{
					return model;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Lazily resolves the singleton: looks for a root object named ManagerCollection, else
	/// instantiates the Resources prefab of that name, else creates an empty GameObject. It reuses
	/// an existing MasterManager component or adds one, and calls Initialize each time the cached
	/// instance is set.
	/// </summary>
	public static MasterManager Instance
	{
		get
		{
			if( instance == null )
			{
				GameObject go = GameObject.Find( "/ManagerCollection" );
				if( go == null )
				{
					UnityEngine.Object prefab = Resources.Load( "ManagerCollection" );
					if( prefab )
					{
						go = Instantiate( prefab ) as GameObject;
					}

					if( go == null )
					{
						go = new GameObject( "ManagerCollection" );
					}
				}

				if( go )
				{
					if( go.GetComponent<MasterManager>() )
					{
						instance = go.GetComponent<MasterManager>();
					}
					else
					{
						instance = go.AddComponent<MasterManager>();
					}

					instance.Initialize();
				}
			}

			return instance;
		}
	}

	/// <summary>
	/// Dropping the static reference sends the next Instance read through the lookup again instead
	/// of returning a destroyed component.
	/// </summary>
	public void OnApplicationQuit()
	{
		instance = null;
	}
	void Awake()
	{
		
	}

	void Start()
	{
		
	}

	void Update()
	{
		
	}

	//通常はAllMasterを呼ぶ
	public void SetOperation()
	{
		// Queues the all-master request; its result arrives in WWWSuccess and is stored by
		// SetAllMasterData.
		WWWManager manager = WWWManager.Instance;
		manager.SetOperation(WWWManager.GetOperation< WWWAllMasterOperation >( this ));
	}

	/// <summary>
	/// The result is stored only when Type appears in WWWSuccess's type table; any other operation
	/// type succeeds without changing data.
	/// </summary>
	public void SetOperation<Type>() where Type : WWWOperation
	{
		WWWManager manager = WWWManager.Instance;
		manager.SetOperation(WWWManager.GetOperation< Type >( this ));
	}
	/// <summary>
	/// Build configures the dungeon request for one dungeon type before it is queued.
	/// </summary>
	public void SetDungeonOperation( GameUtility.DungeonType dType )
	{
		WWWManager manager = WWWManager.Instance ;
		manager.SetOperation( WWWManager.GetOperation<WWWDungeonOperation>( this ).Build(dType) );
	}

	/// <summary>
	/// Matches the exact runtime type, so a subclass of a listed operation finds no entry and its
	/// data is dropped. The two arrays are parallel: entry i of types runs entry i of
	/// setDataHandlers, e.g. WWWSkillOperation at index 3 runs SetSkillData, so both must change
	/// together.
	/// </summary>
	public void WWWSuccess ( WWWOperation op )
	{
		Type type = op.GetType ();
		Type[] types = new Type[]
		{
			typeof( WWWDungeonOperation ),
			typeof( WWWUnitOperation ),
			typeof( WWWLUnitOptOperation ),
			typeof( WWWSkillOperation ),
			typeof( WWWLargeSkillOperation ),
			typeof( WWWLeaderSkillOperation ),
			typeof( WWWFieldItemOperation ),
			typeof( WWWSlateRewardOperation ),
			typeof( WWWAssetBundleMasterOperation ),
			typeof( WWWBonusDataOperation ),
			typeof( WWWAllMasterOperation ),
		};
		SetDataHandler[] setDataHandlers = new SetDataHandler[]
		{
			new SetDataHandler( SetDungeonData ),
			new SetDataHandler( SetUnitData ),
			new SetDataHandler( SetLUnitOptData ),
			new SetDataHandler( SetSkillData ),
			new SetDataHandler( SetLargeSkillData ),
			new SetDataHandler( SetLeaderSkillData ),
			new SetDataHandler( SetFieldItemData ),
			new SetDataHandler( SetSlateReward ),
			new SetDataHandler( SetAssetBundleData ),
			new SetDataHandler( SetBonusData ),
			new SetDataHandler( SetAllMasterData ),
		};
		for( int i=0; i<types.Length; i++ )
		{
			if( type == types[i] )
			{
				SetDataHandler setDataHandler = setDataHandlers[i];
				if( setDataHandler != null ) setDataHandler( op );
				return;
			}
		}
	}

	private delegate void SetDataHandler( WWWOperation op );

	/// <summary>
	/// The cast throws InvalidCastException if the operation's result is not a DungeonsModel.
	/// </summary>
	private void SetDungeonData( WWWOperation op )
	{
		DungeonsModel model = (DungeonsModel)op.GetVals();
		SetDungeonData( model.t_dungeon , model.n_dungeon , model.s_dungeon , model.g_dungeon );
	}

	/// <summary>
	/// Each category is replaced only when its array is non-null; a null array keeps the old data
	/// and version. Clearing the dictionary alongside the list makes its property rebuild from the
	/// new list on the next read.
	/// </summary>
	private void SetDungeonData( DungeonMasterModel[] tDungeon , DungeonMasterModel[] nDungeon , DungeonMasterModel[] sDungeon , DungeonMasterModel[] gDungeon )
	{
		if( tDungeon != null )
		{
			tutorialDungeonList.Clear();
			tutorialDungeonDictionary.Clear();
			foreach (DungeonMasterModel model in tDungeon)
			{
				tutorialDungeonList.Add (model);
			}

			// List.Sort is not stable, so dungeons sharing a seq may come out in any relative
			// order.
			tutorialDungeonList.Sort ((DungeonMasterModel m1, DungeonMasterModel m2) =>
			{
				return m1.seq.CompareTo (m2.seq);
			});
		}

		if( nDungeon != null )
		{
			dungeonList.Clear();
			dungeonDictionary.Clear();
			foreach (DungeonMasterModel model in nDungeon)
			{
				dungeonList.Add (model);
			}

			dungeonList.Sort ((DungeonMasterModel m1, DungeonMasterModel m2) =>
			{
				return m1.seq.CompareTo (m2.seq);
			});

			this.UpdateVersion( MasterDataType.NDungeon );
		}

		if( sDungeon != null )
		{
			specialDungeonList.Clear();
			specialDungeonDictionary.Clear();
			foreach (DungeonMasterModel model in sDungeon)
			{
				specialDungeonList.Add (model);
			}

			specialDungeonList.Sort ((DungeonMasterModel m1, DungeonMasterModel m2) =>
			{
				return m1.seq.CompareTo (m2.seq);
			});

			this.UpdateVersion( MasterDataType.SDungeon );
		}

		if( gDungeon != null )
		{
			guerrillaDungeonList.Clear();
			guerrillaDungeonDictionary.Clear();
			foreach (DungeonMasterModel model in gDungeon)
			{
				guerrillaDungeonList.Add (model);
			}

			guerrillaDungeonList.Sort ((DungeonMasterModel m1, DungeonMasterModel m2) => {
				return m1.seq.CompareTo(m2.seq);
			});

			this.UpdateVersion( MasterDataType.GDungeon );
		}
	}

	private void SetUnitData( WWWOperation op )
	{
		WWWUnitAdapter model = (WWWUnitAdapter)op.GetVals();
		SetUnitData(model.units);
	}
	/// <summary>
	/// A null array leaves units and the Unit version unchanged; clearing unitDictionary makes
	/// UnitDictionary rebuild from the new list.
	/// </summary>
	private void SetUnitData( UnitMasterModel[] units )
	{
		if( units == null ){ return; }
		unitList.Clear();
		unitDictionary.Clear();
		foreach (UnitMasterModel model in units)
		{
			unitList.Add (model);
		}

		unitList.Sort ((UnitMasterModel m1, UnitMasterModel m2) =>
		{
			return m1.seq.CompareTo (m2.seq);
		});

		UpdateVersion( MasterDataType.Unit );
	}

	private void SetLUnitOptData( WWWOperation op )
	{
		WWWLUnitOptAdapter model = (WWWLUnitOptAdapter)op.GetVals();
		SetLUnitOptData(model.units);
	}
	/// <summary>
	/// A duplicate id makes Add throw mid-loop, leaving a partly filled dictionary and the old
	/// version.
	/// </summary>
	private void SetLUnitOptData( LUnitOptMasterModel[] units )
	{
		if( units == null ){ return; }
		lUnitOptDictionary.Clear();
		foreach (LUnitOptMasterModel model in units)
		{
			lUnitOptDictionary.Add (model.id, model);
		}

		UpdateVersion( MasterDataType.LUnitOpt );
	}

	private void SetSkillData( WWWOperation op )
	{
		WWWSkillAdapter model = (WWWSkillAdapter)op.GetVals();
		SetSkillData(model.skills);
	}
	/// <summary>
	/// Same replace-on-non-null rule; a duplicate id throws from Add before the version is
	/// recorded.
	/// </summary>
	private void SetSkillData( SkillMasterModel[] skills )
	{
		if( skills == null ){ return; }
		skillDictionary.Clear();
		foreach (SkillMasterModel model in skills)
		{
			skillDictionary.Add (model.id, model);
		}

		UpdateVersion( MasterDataType.Skill );

	}

	/// <summary>
	/// Reads the same adapter type as regular skills but stores into the separate large-skill
	/// dictionary and version.
	/// </summary>
	private void SetLargeSkillData( WWWOperation op )
	{
		WWWSkillAdapter model = (WWWSkillAdapter)op.GetVals();
		SetLargeSkillData(model.skills);
	}
	private void SetLargeSkillData( SkillMasterModel[] skills )
	{
		if( skills == null ){ return; }
		largeSkillDictionary.Clear();
		foreach (SkillMasterModel model in skills)
		{
			largeSkillDictionary.Add (model.id, model);
		}

		UpdateVersion( MasterDataType.LargeSkill );
	}

	private void SetLeaderSkillData( WWWOperation op )
	{
		WWWLeaderSkillAdapter model = (WWWLeaderSkillAdapter)op.GetVals();
		SetLeaderSkillData(model.skills);
	}
	private void SetLeaderSkillData( LeaderSkillMasterModel[] skills )
	{
		if( skills == null ){ return; }
		leaderSkillDictionary.Clear();
		foreach (LeaderSkillMasterModel model in skills)
		{
			leaderSkillDictionary.Add (model.id, model);
		}

		UpdateVersion( MasterDataType.LeaderSkill );
	}

	private void SetFieldItemData( WWWOperation op )
	{
		WWWFieldItemAdapter model = (WWWFieldItemAdapter)op.GetVals();
		SetFieldItemData(model.fieldItems);
	}
	private void SetFieldItemData( FieldItemMasterModel[] fieldItems )
	{
		if( fieldItems == null ){ return; }
		fieldItemDictionary.Clear();
		foreach (FieldItemMasterModel model in fieldItems)
		{
			fieldItemDictionary.Add (model.id, model);
		}

		UpdateVersion( MasterDataType.FItem );
	}

	private void SetSlateReward( WWWOperation op )
	{
		WWWSlateRewardAdapter model = (WWWSlateRewardAdapter)op.GetVals();
		SetSlateRewardData(model.slateRewards);
	}
	/// <summary>
	/// Replaces the list and clears the dictionary so it rebuilds; entries are sorted by sCnt,
	/// ascending.
	/// </summary>
	private void SetSlateRewardData( SlateRewardMasterModel[] items )
	{
		if( items == null ){ return; }
		slateRewardList.Clear();
		slateRewardDictionary.Clear ();

		foreach( SlateRewardMasterModel model in items )
		{
			slateRewardList.Add( model );
		}

		slateRewardList.Sort( (SlateRewardMasterModel m1, SlateRewardMasterModel m2) =>
		{
			return m1.sCnt.CompareTo (m2.sCnt);
		});

		UpdateVersion( MasterDataType.SlateReward );
	}

	private void SetAssetBundleData( WWWOperation op )
	{
		WWWAssetBundleAdapter model = (WWWAssetBundleAdapter)op.GetVals();
		SetAssetBundleData(model);
	}
	/// <summary>
	/// A null asset leaves everything untouched. Each category is replaced only when present, yet
	/// the Asset version is updated even if every category is null.
	/// </summary>
	private void SetAssetBundleData( WWWAssetBundleAdapter asset )
	{
		if( asset == null ){ return; }
		if( asset.units != null )
		{
			assetBundleUnitDictionary.Clear();
			// Each entry stores aid to ver; a duplicate aid in one category throws from Add.
			foreach( AssetBundleMasterModel m in asset.units ) assetBundleUnitDictionary.Add( m.aid , m.ver );
		}

		if( asset.unitsIcon != null )
		{
			assetBundleUnitIconDictionary.Clear();
			foreach( AssetBundleMasterModel m in asset.unitsIcon ) assetBundleUnitIconDictionary.Add( m.aid , m.ver );
		}

		if( asset.stages != null )
		{
			assetBundleStageDictionary.Clear();
			foreach( AssetBundleMasterModel m in asset.stages ) assetBundleStageDictionary.Add( m.aid , m.ver );
		}

		if( asset.stagesIcon != null )
		{
			assetBundleStageIconDictionary.Clear();
			foreach( AssetBundleMasterModel m in asset.stagesIcon ) assetBundleStageIconDictionary.Add( m.aid , m.ver );
		}

		if( asset.gachas != null )
		{
			assetBundleGachaDictionary.Clear();
			foreach( AssetBundleMasterModel m in asset.gachas ) assetBundleGachaDictionary.Add( m.aid , m.ver );
		}

		UpdateVersion( MasterDataType.Asset );
	}

	/// <summary>
	/// A null result is ignored; bonuses record no version in either overload.
	/// </summary>
	private void SetBonusData( WWWOperation op )
	{
		BonusModelList bonusModelList = (BonusModelList)op.GetVals();
		if( bonusModelList == null ){ return; }

		SetBonusData( bonusModelList.bonuses );
	}
	/// <summary>
	/// Received order is kept, which decides which bonus GetBonus returns when windows overlap for
	/// one dungeon.
	/// </summary>
	private void SetBonusData( BonusModel[] bonuses )
	{
		if( bonuses == null ){ return; }
		bonusModelList.Clear();

		foreach( BonusModel model in bonuses )
		{
			bonusModelList.Add( model );
		}
	}

	/// <summary>
	/// Each setter skips its own null section, so a payload with only some sections updates just
	/// those categories and versions. Gacha data is not part of this payload.
	/// </summary>
	private void SetAllMasterData( WWWOperation op )
	{
		AllMasterModel model = (AllMasterModel)op.GetVals();

		// 各マスターデータを同じようにセットする感じで
		SetDungeonData( model.t_dungeon , model.n_dungeon , model.s_dungeon , model.g_dungeon );
		SetUnitData( model.units );
		SetLUnitOptData( model.largeUnits );
		SetSkillData( model.skills );
		SetLargeSkillData( model.largeSkills );
		SetLeaderSkillData( model.leaderSkills );
		SetFieldItemData( model.fieldItems );
		SetSlateRewardData( model.slateRewards );
		SetAssetBundleData( model.asset );
		SetBonusData( model.bonuses );
	}

	/// <summary>
	/// Cancelled and failed operations change nothing, so stored data and versions stay as they
	/// were.
	/// </summary>
	public void WWWCancel ( WWWOperation op )
	{}
	public void WWWFailed ( WWWOperation op )
	{}

	/// <summary>
	/// Run by the Instance getter whenever it sets the instance.
	/// </summary>
	public void Initialize()
	{
		SetGachaData();
	}

	/// <summary>
	/// cid indexes skillNames, e.g. 1 gives "SkillRecoveryController" and 4
	/// "SkillAttackController"; a cid outside 0–4 throws.
	/// </summary>
	public string GetSkillComponentName( int cid )
	{
		return "Skill" + skillNames[ cid ] + "Controller";
	}

	/// <summary>
	/// cid indexes lSkillNames, e.g. 1 gives "LargeSkillAttackController" and 3
	/// "LargeSkillRecoveryController"; a cid outside 0–3 throws.
	/// </summary>
	public string GetLargeSkillComponentName( int cid )
	{
		return "LargeSkill" + lSkillNames[ cid ] + "Controller";
	}

	/// <summary>
	/// Rebuilds the normal gacha list from four entries with ids and costs fixed in code, and
	/// empties the special list; nothing here comes from the server.
	/// </summary>
	private void SetGachaData(){

		gachaList.Clear ();
		NormalGachaMasterModel normalGachaModel = new NormalGachaMasterModel ();
		normalGachaModel.id = 12131024;
		normalGachaModel.cost = 10;
		gachaList.Add (normalGachaModel);

		NormalGachaMasterModel normalGachaModel2 = new NormalGachaMasterModel ();
		normalGachaModel2.id = 22131024;
		normalGachaModel2.cost = 5;
		gachaList.Add (normalGachaModel2);

		NormalGachaMasterModel normalGachaModel3 = new NormalGachaMasterModel ();
		normalGachaModel3.id = 32131024;
		normalGachaModel3.cost = 50;
		gachaList.Add (normalGachaModel3);

		NormalGachaMasterModel normalGachaModel4 = new NormalGachaMasterModel ();
		normalGachaModel4.id = 42131024;
		normalGachaModel4.cost = 5;
		gachaList.Add (normalGachaModel4);

		specialGachaList.Clear ();


	}

	/// <summary>
	/// Set only by the Instance getter and cleared in OnApplicationQuit.
	/// </summary>
	private static MasterManager instance = null;
}
