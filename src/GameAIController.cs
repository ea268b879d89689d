/*
 * Runs the enemy turn. Build picks an ordered chain of GameAI filters by AI type, and StartEnemyAI
 * runs that chain over a snapshot of the board to choose one unit move and collect the chain-skill
 * units. StartEnemyTurn then moves that unit between its two cells over several frames, swaps it
 * on the board and calls the handler, so it must follow StartEnemyAI, whose chosen indices and uid
 * it reads. Static, chain and large skills each run one unit at a time from their own queue or
 * stack, then call their own finish handler. StartEnemyLargeSkillAI fills the set that
 * PlayLargeSkill reads.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AI_TYPE = WaveManager.EnemyWaveDate.AI_TYPE;
using AI_LEVEL = WaveManager.EnemyWaveDate.AI_LEVEL;

public class GameAIController : GameMainSubController {

	private static readonly string TAG = "GameAIController";

	private delegate void GameAIBuildAction( List<GameAI> list );
	public delegate void GameAiHandler();
	private delegate void MoveUnitDelegate( int col, int row );

	private UnitRootController unitRoot;
	private FieldRootController fieldRoot;
	
	private GameAIController.GameAiHandler finishStaticSkill;
	private GameAIController.GameAiHandler finishChainSkill;
	private GameAIController.GameAiHandler finishLargeSkill;
	private Queue<UnitController> skillQue = new Queue<UnitController>();
	
	/// <summary>
	/// Keyed by unit Uid, so each unit is stored once even if it is listed twice.
	/// </summary>
	private Hashtable useLargeSkill = new Hashtable();
	private Stack<UnitController> largeSkillStack = new Stack<UnitController>();
	
	private bool isMoveAnimation;
	private float moveAnimationTimer;
	private float moveAnimationTime = 0.3f;
	/// <summary>
	/// Target gap between move sounds; StartEnemyTurn divides the move time into whole steps of
	/// about this length.
	/// </summary>
	private readonly float moveSETime = 0.28f;
	private float moveSEIntervalTime;
	private float moveSEIntervalTimer;

	private GameUtility.Number2 fromIndex = GameUtility.Number2.Empty;
	private GameUtility.Number2 goToIndex = GameUtility.Number2.Empty;
	private int targetUid;
	private Vector2 fromVec2;
	private Vector2 toVec2;
	private GameObject moveObj;
	private GameAIController.GameAiHandler finish;
	public AudioClip moveSE;
	private bool isMoveSEPlaying;
	private GameAISkill[] aiSkills;
	private GameAI[] aiList;
	
	/// <summary>
	/// Set by each Build method; only BuildEasy sets it true, which makes the first turn start from
	/// GameAINoAttacker's results instead of the seeds.
	/// </summary>
	private bool isFirstNoAttack;
	private int chainSkillCount;
	private Queue<UnitController> chainSkillDoUnits = new Queue<UnitController>();
	private Stack rootStack = new Stack();
	
// ---------------------------------------------------------------
	
	private void OnDestroy() {
		finish = null;
	}

	protected override void Start() {
		base.Start();
		
		this.unitRoot = gameMain.UnitRoot;
		this.fieldRoot = gameMain.FieldRoot;
		
		// The order matters: DoStaticSkill stops at the first skill that acts, while SetChainSkill
		// tries all four.
		List<GameAISkill> skills = new List<GameAISkill>(4);
		skills.Add(new GameAISkillAttack());
		skills.Add(new GameAISkillRecovery());
		skills.Add(new GameAISkillBuffUp());
		skills.Add(new GameAISkillBuffDown());
		aiSkills = skills.ToArray();
	}
	
	private void Update() {
		float delta = Time.deltaTime;
		MoveAnimation( delta );
	}
	
	private void MoveAnimation( float deltaTime ) {
		if (!isMoveAnimation) return;
		
		moveAnimationTimer += deltaTime;
		if ( moveAnimationTimer < moveAnimationTime ) {
			float t = Mathf.Sin(90.0f * moveAnimationTimer /moveAnimationTime * Mathf.Deg2Rad);
			Vector2 result = Vector2.Lerp(fromVec2, toVec2, t);
			moveObj.transform.localPosition = new Vector3(result.x, result.y, 0.0f);
			MoveSEPlay();
		}
		else {
			moveAnimationTimer = 0.0f;
			isMoveAnimation = false;
			UnitController controller = moveObj.GetComponent<UnitController>();
			// The board swap happens only when the cell changed; a move to the same cell just
			// ends.
			if ( fromIndex.col != goToIndex.col || fromIndex.row != goToIndex.row ) {
				unitRoot.ChangeUnits( fromIndex.col, fromIndex.row, goToIndex.col, goToIndex.row );
			}
			controller.OffMove( true );
			if ( finish != null ) {
				finish.Invoke();
				finish = null;
			}
		}
	}
	
	private void MoveSEPlay() {
		if ( isMoveSEPlaying ) return;
		SoundManager.Instance.PlayOneShot( moveSE );
		isMoveSEPlaying = true;
		// The flag clears after one interval, so a move plays its sound about once per interval
		// instead of every frame.
		Invoke("OffMoveSEFlag", moveSEIntervalTime );
	}
	
	private void OffMoveSEFlag() {
		isMoveSEPlaying = false;
	}
	
	public void StartEnemyLargeSkillAI() {
		useLargeSkill.Clear();
		
		List<UnitController> units = unitRoot.GetEnemyUnits();
		foreach ( UnitController unit in units ) {
			if ( unit.IsUseLargeSkill() && unit.Stand == GameUtility.UnitStand.Enemy ) {
				useLargeSkill[ unit.Uid ] = unit;
			}
		}
	}
	
	/// <summary>
	/// Each occupied cell gets a new AIUnit holding the unit and its board index, and empty cells
	/// stay null. The AI routines work on this grid.
	/// </summary>
	private AIUnit[,] CreateUnitDatas() {
		AIUnit[,] resultUnits = new AIUnit[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
		for ( int col = 0; col < GameUtility.FIELD_COL; col++ ) {
			for ( int row = 0; row < GameUtility.FIELD_ROW; row++ ) {
				GameObject unitObj = unitRoot.GetUnit( col, row );
				if ( unitObj != null ) {
					UnitController unit = unitObj.GetComponent<UnitController>();
					AIUnit aiUnit = new AIUnit( unit, unitRoot.GetUnitIndex( col, row ) );
					resultUnits[col, row] = aiUnit;
				}
				else {
					resultUnits[col, row] = null;
				}
			}
		}
		return resultUnits;
	}

	private bool[,] CreateFieldItems() {
		bool[,] resultFieldItems = new bool[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
		for ( int col = 0; col < GameUtility.FIELD_COL; col++ ) {
			for ( int row = 0; row < GameUtility.FIELD_ROW; row++ ) {
				resultFieldItems[col, row] = fieldRoot.ExistFieldItem( col, row );
			}
		}
		return resultFieldItems;
	}
	
	public void Build( AI_TYPE type ) {
		List<GameAI> list = new List<GameAI>();
		
		// On the tutorial's first enemy turn only the tutorial AI runs, whatever type is passed.
		if ( GameManager.Instance.IsPlayTutorial && GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.EnemyTurn1 ) {
			Tutorial1( list );
			aiList = list.ToArray();
			return;
		}
		
		// The array is indexed by (int)type, so its order must follow the AI_TYPE values; a value
		// past the end throws IndexOutOfRangeException.
		GameAIBuildAction[] actions = new GameAIBuildAction[] {
			new GameAIBuildAction( BuildLeader ),			//LEADER
			new GameAIBuildAction( BuildCombo ),			//COMBO
			new GameAIBuildAction( BuildNormal ),			//NORMAL
			new GameAIBuildAction( BuildEasy ),			//EASY
			new GameAIBuildAction( BuildLarge ),			//LARGE
		};
		GameAIBuildAction action = actions[ (int)type ];
		if ( action != null ) {
			action( list );
		}
		aiList = list.ToArray();
	}
	
	private void BuildLeader( List<GameAI> list ) {
		list.Add( new GameAIKillUnit() );
		list.Add( new GameAILeader() );
		list.Add( new GameAIMaxCombo() );
		list.Add( new GameAIMaxAttacker() );
		list.Add( new GameAIFarToNearMove() );
		list.Add( new GameAIMove() );
		isFirstNoAttack = false;
	}
	
	private void BuildCombo( List<GameAI> list ) {
		list.Add( new GameAIKillUnit() );
		list.Add( new GameAIMaxCombo() );
		list.Add( new GameAIMaxAttacker() );
		list.Add( new GameAIFarToNearMove() );
		list.Add( new GameAIMove() );
		isFirstNoAttack = false;
	}
	
	private void BuildNormal( List<GameAI> list ) {
		list.Add( new GameAIKillUnit() );
		list.Add( new GameAIMaxAttacker() );
		list.Add( new GameAIFarToNearMove() );
		list.Add( new GameAIMove() );
		isFirstNoAttack = false;
	}
	
	private void BuildEasy( List<GameAI> list ) {
		list.Add( new GameAINoLeader() );
		list.Add( new GameAINoCombo() );
		list.Add( new GameAIFarToNearMove() );
		list.Add( new GameAIMove() );
		isFirstNoAttack = true;
	}
	
	private void BuildLarge( List<GameAI> list ) {
		list.Add( new GameAIMaxAttacker() );
		isFirstNoAttack = false;
	}
	
	private void Tutorial1( List<GameAI> list ) {
		list.Add( new GameAITutorial01() );
		isFirstNoAttack = false;
	}
	
	/// <summary>
	/// The first AI gets the seeds, or GameAINoAttacker's results on an easy first turn, and each
	/// later AI narrows the previous results. One entry of the final list, picked at random,
	/// becomes the move.
	/// </summary>
	public int StartEnemyAI( GameAISeed[] seeds, bool isFirstTurn ) {
		AIUnit[,] aiUnits = CreateUnitDatas();
		bool[,] fieldItems = CreateFieldItems();
		GameAIResult[] results = null;

		if ( isFirstNoAttack && isFirstTurn ) {
			GameAI noAttack = new GameAINoAttacker();
			results = noAttack.DoAction( seeds, aiUnits, fieldItems );
		}

		foreach ( GameAI ai in aiList ) {
			GameAIResult[] current = null;
			if ( results == null ) {
				current = ai.DoAction( seeds, aiUnits, fieldItems );
			}
			else {
				current = ai.DoAction( results, aiUnits, fieldItems );
			}
			// A null from a later AI stops the chain and keeps the last results. A null while
			// nothing has matched yet leaves results null, so the next AI starts from the seeds
			// again.
			if ( current == null && results != null ) break;
			results = current;
		}

		// If every AI returned null, GameAIRandom chooses from the full seed list.
		if ( results == null ) {
			GameAI ai = new GameAIRandom();
			results = ai.DoAction( seeds, aiUnits, fieldItems );
		}

		// The integer Range excludes its upper bound, so any index of results can be picked.
		int idx = UnityEngine.Random.Range( 0, results.Length );
		GameAIResult result = results[ idx ];
		fromIndex = result.fromIndex;
		goToIndex = result.toIndex;
		targetUid = result.unit.Uid;
		
		// The chain-skill queue is cleared on every call but refilled only in battle.
		chainSkillDoUnits.Clear();
		
		if ( GamePlayManager.Instance.IsBattle ) {
			SetChainSkill( result, aiUnits );
		}

		return targetUid;
	}
	
	public void PlayStaticSkill( GameAiHandler m ) {
		skillQue.Clear();
		finishStaticSkill = m;
		List<UnitController> units = unitRoot.GetEnemyUnits();
		foreach ( UnitController unit in units ) {
			// Dead units and units whose status has the HIDE bit are skipped.
			if ( unit.Dead || ( unit.Status & UnitStatus.HIDE ) > 0 ) {
				continue;
			}
			skillQue.Enqueue( unit );
		}
		DoStaticSkill();
	}
	
	/// <summary>
	/// The snapshot is rebuilt for each unit, so it reflects the board after earlier units' skills.
	/// A unit with no skill to use recurses straight to the next, while OnSkill's callback resumes
	/// the chain. The handler passed to PlayStaticSkill is called without a null check.
	/// </summary>
	private void DoStaticSkill( ) {
		if ( skillQue.Count > 0 ) {
			AIUnit[,] aiUnits = CreateUnitDatas();
			UnitController unit = skillQue.Dequeue();
			bool isDo = false;
			foreach ( GameAISkill skill in aiSkills ) {
				if ( skill.DoAction( unit.Uid, aiUnits, false ) ) {
					isDo = true;
					break;
				}
			}
			if ( isDo ) {
				unit.OnSkill( NextStaticSkill );
			}
			else {
				DoStaticSkill();
			}
		}
		else {
			finishStaticSkill();
		}
	}
	
	void NextStaticSkill( UnitController unit, ushort hkey ) {
		DoStaticSkill();
	}
	
	private void SetChainSkill( GameAIResult seed, AIUnit[,] units ) {
		
		// The chosen move is applied to the snapshot first, so skill checks see the board as it
		// will be after the move.
		GameAI.MoveUnits( units,
			seed.fromIndex.col,
			seed.fromIndex.row,
			seed.toIndex.col,
			seed.toIndex.row,
			seed.unit.Size );
		
		for ( int col = 0; col < GameUtility.FIELD_COL; col++ ) {
			for ( int row = 0; row < GameUtility.FIELD_ROW; row++ ) {
				AIUnit unit = units[col, row];
				if ( unit == null ) continue;
				if ( unit.unit.Stand != GameUtility.UnitStand.Enemy ) continue;
				if ( (unit.unit.Status & UnitStatus.HIDE) > 0 ) continue;
				
				foreach ( GameAISkill skill in aiSkills ) {
					// There is no break, so a unit is queued once for each skill that acts and can
					// appear more than once.
					if ( skill.DoAction( unit.unit.Uid, units, true ) ) {
						chainSkillDoUnits.Enqueue( unit.unit );
					}
				}
			}
		}
	}
	
	public void PlayChainSkill( GameAiHandler m ) {
		this.finishChainSkill = m;
		chainSkillCount = 0;
		DoChainSkill();
	}
	
	private void DoChainSkill( ) {
		if ( chainSkillDoUnits.Count > 0 ) {
			UnitController unit = chainSkillDoUnits.Dequeue();
			// SkillReady gets 1, 2, 3 and so on in queue order, one unit every 0.2 s, and the
			// handler runs once the queue is empty.
			unit.SkillReady = ++chainSkillCount;
			Invoke("DoChainSkill", 0.2f);
		}
		else if ( finishChainSkill != null ) {
			finishChainSkill();
		}
	}
	
	public void PlayLargeSkill( GameAIController.GameAiHandler m ) {
		largeSkillStack.Clear();
		finishLargeSkill = m;
		// Units come from a Hashtable in no set order, and the stack uses them in reverse push
		// order.
		foreach ( UnitController unit in useLargeSkill.Values ) {
			if ( unit != null ) {
				largeSkillStack.Push( unit );
			}
		}
		DoLargeSkill();
	}
	
	private void DoLargeSkill( ) {
		if ( largeSkillStack.Count > 0 ) {
			UnitController unit = largeSkillStack.Pop();
			unit.OnSkill( NextLargeSkill );
		}
		else {
			// Called without a null check, so PlayLargeSkill needs a handler.
			finishLargeSkill();
		}
	}
	
	void NextLargeSkill( UnitController unit, ushort hkey ) {
		DoLargeSkill();
	}
	
	public void StartEnemyTurn( GameAIController.GameAiHandler m ) {
		finish = m;
		moveObj = unitRoot.GetUnit( targetUid );
		UnitController controller = moveObj.GetComponent<UnitController>();
		controller.OnMove();
		fromVec2 = FiledDefaultPos[ fromIndex.col, fromIndex.row ];
		toVec2 = FiledDefaultPos[ goToIndex.col, goToIndex.row ];
		moveAnimationTimer = 0.0f;
		// 0.002 s per unit of distance: a 300-unit move takes 0.6 s. A move to the same cell gives
		// 0 s, so the next Update ends it at once.
		moveAnimationTime = Mathf.Abs( ( toVec2 - fromVec2 ).magnitude ) * 0.002f;
		// For 0.6 s, 0.6 / 0.28 gives 2 sounds spaced 0.3 s apart; a move shorter than 0.28 s gets
		// a single sound.
		int count = Mathf.Max( 1, (int)( moveAnimationTime / moveSETime ) );
		moveSEIntervalTime = moveAnimationTime / count;
		isMoveAnimation = true;
	}
}
