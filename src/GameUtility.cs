/*
 * Holds game-wide helpers in one static class: unit-list sorting, shared constants and enums, date
 * and elapsed-time text, guerrilla-dungeon schedule checks, curve and vector math, scene-tree
 * walks, user-id digit scrambling and save-data transfer. Sorting is built in layers. Caster
 * functions turn list cell objects into UnitModel, small IComparer<UnitModel> classes each compare
 * one field, and UnitModelComparerBuilder nests them through PairComparerT so later comparers only
 * break ties. UnitModelCastComparer then adapts the chain to the non-generic IComparer. Many
 * helpers read singleton state (MenuManager, UserManager, MasterManager, WWWManager, SaveManager)
 * on every call, so results follow what those hold at that moment. ExportTransferBackup and
 * ImportTransferBackup share one rule: a lone 0 element stands for an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

using LeaderSkillType = LeaderSkill.LeaderSkillType;

public static class GameUtility
{
	/// <summary>
	/// Pairs one point's world and screen positions with a time value; the constructor sets all
	/// three together.
	/// </summary>
	public struct ST_POINT //点情報
	{
		public Vector3 worldPos;
		public Vector2 screenPos;
		public float time;
		public ST_POINT(Vector3 wp, Vector2 sp, float t)
		{
			worldPos = wp;
			screenPos = sp;
			time = t;
		}
		/// <summary>
		/// screenPos receives Vector3.zero through Unity's implicit Vector3-to-Vector2 conversion,
		/// which drops z.
		/// </summary>
		public static ST_POINT Zero()
		{
			return new ST_POINT(
				Vector3.zero,
				Vector3.zero,
				0.0f);
		}
	};

	/// <summary>
	/// Grid coordinates with a separate empty marker. Only Empty sets isEmpty; the constructor,
	/// zero and default(Number2) are all non-empty, so (0,0) and Empty differ only in IsEmpty.
	/// </summary>
	public struct Number2
	{
		public int col;
		public int row;
		private bool isEmpty;

		public Number2(int col, int row)
		{
			this.col = col;
			this.row = row;
			isEmpty = false;
		}

		public static Number2 zero
		{
			get
			{
				return new Number2(0, 0);
			}
		}

		public static Number2 Empty
		{
			get
			{
				// Built without a constructor call, so each field must be assigned before return
				// to satisfy definite assignment.
				Number2 ret;
				ret.col = 0;
				ret.row = 0;
				ret.isEmpty = true;
				return ret;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return isEmpty;
			}
		}
	}

	/// <summary>
	/// Base for non-generic comparers over boxed UnitModel. Cast throws ArgumentException for null
	/// or any other type instead of returning null, so subclasses can use its result without
	/// checks.
	/// </summary>
	public abstract class UnitModelSorterBase : IComparer
	{
		public abstract int Compare(object x, object y);

		public UnitModel Cast(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentException("null error", "obj");
			}
			if (!(obj is UnitModel))
			{
				throw new ArgumentException("type error", "obj");
			}
			return (UnitModel)obj;
		}
	}

	/// <summary>
	/// Compares with comparer1 and consults comparer2 only on a tie, giving lexicographic order.
	/// comparer2 may be null, and ties then stay 0; comparer1 must be set.
	/// </summary>
	public class PairComparerT<Type> : IComparer<Type>
	{
		private IComparer<Type> comparer1;
		private IComparer<Type> comparer2;

		public PairComparerT(IComparer<Type> _comparer1, IComparer<Type> _comparer2)
		{
			comparer1 = _comparer1;
			comparer2 = _comparer2;
		}

		public int Compare(Type x, Type y)
		{
			int ret = comparer1.Compare(x, y);
			if ((ret == 0) && (comparer2 != null))
			{
				ret = comparer2.Compare(x, y);
			}
			return ret;
		}
	}

	/// <summary>
	/// Adapts a typed comparer to IComparer by converting both arguments through an
	/// IUnitModelCaster; an exception thrown by the caster propagates out of Compare.
	/// </summary>
	public class UnitComparer : IComparer
	{
		private IUnitModelCaster caster;
		private IComparer<UnitModel> comparer;

		public UnitComparer(IUnitModelCaster _caster, IComparer<UnitModel> _comparer)
		{
			caster = _caster;
			comparer = _comparer;
		}

		public int Compare(object x, object y)
		{
			UnitModel modelX = caster.Cast(x);
			UnitModel modelY = caster.Cast(y);
			return comparer.Compare(modelX, modelY);
		}
	}

	/// <summary>
	/// Same adaptation as UnitComparer, but it takes the UnitModelCaster delegate, so the static
	/// ...ToUnitModel methods below can be passed directly.
	/// </summary>
	public class UnitModelCastComparer : IComparer
	{
		private UnitModelCaster caster;
		private IComparer<UnitModel> comparer;

		public UnitModelCastComparer(UnitModelCaster _caster, IComparer<UnitModel> _comparer)
		{
			caster = _caster;
			comparer = _comparer;
		}

		public int Compare(object x, object y)
		{
			return comparer.Compare(caster(x), caster(y));
		}
	}

	/// <summary>
	/// Collects comparers in priority order and folds them into one IComparer. The first appended
	/// decides, and each later one only breaks ties left by all earlier ones.
	/// </summary>
	public class UnitModelComparerBuilder
	{
		private UnitModelCaster caster;
		private List<IComparer<UnitModel>> list = new List<IComparer<UnitModel>>();

		public UnitModelComparerBuilder(UnitModelCaster _caster)
		{
			caster = _caster;
		}

		public void Append(IComparer<UnitModel> comparer)
		{
			list.Add(comparer);
		}

		public IComparer Make()
		{
			// With no comparers the result is null, so callers must handle a null comparer.
			if (list.Count == 0)
			{
				return null;
			}
			else if (list.Count == 1)
			{
				return new UnitModelCastComparer(caster, list[0]);
			}
			// f is declared before it is assigned so the lambda can call itself. Each call removes
			// the head of list and pairs it with the rest: [Rar, Lv, Uid] becomes Pair(Rar,
			// Pair(Lv, Uid)). Once Make returns, only the last comparer is left in list.
			Func<IComparer<UnitModel>> f = null;
			f = () =>
			{
				IComparer<UnitModel> one = list[0];
				list.RemoveAt(0);
				if (list.Count == 1)
				{
					return new PairComparerT<UnitModel>(one, list[0]);
				}
				return new PairComparerT<UnitModel>(one, f());
			};
			return new UnitModelCastComparer(caster, f());
		}
	}

	public class RarSorter : IComparer<UnitModel>
	{
		/// <summary>
		/// Subtracts x from y so the order is descending: x.Rarity 5 against y.Rarity 3 gives -2,
		/// so the higher rarity sorts first.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Rarity - x.Rarity;
		}
	}

	public class LvSorter : IComparer<UnitModel>
	{
		/// <summary>
		/// Descending by level, like RarSorter.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Lv - x.Lv;
		}
	}

	public class HpSorter : IComparer<UnitModel>
	{
		/// <summary>
		/// Descending by Hp.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			int ret = y.Hp - x.Hp;
			return ret;
		}
	}

	public class AtkSorter : IComparer<UnitModel>
	{
		/// <summary>
		/// Descending by AtkTotal.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			return y.AtkTotal - x.AtkTotal;
		}
	}

	public class CosSorter : IComparer<UnitModel>
	{
		/// <summary>
		/// Descending by Cost.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			return y.Cost - x.Cost;
		}
	}

	public class UidSorter : IComparer<UnitModel>
	{
		/// <summary>
		/// Ascending by Uid (x minus y), unlike the stat sorters above.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			return x.Uid - y.Uid;
		}
	}

	public class NumberSorter : IComparer<UnitModel>
	{
		public int Compare(UnitModel x, UnitModel y)
		{
			// Ascending by Number.
			return x.Number - y.Number;
		}
	}

	public class AttrSorter : IComparer<UnitModel>
	{
		public int Compare(UnitModel x, UnitModel y)
		{
			// Ascending by the Attr enum value, so Fire (0) sorts before Dark (4).
			return (int)x.Attr - (int)y.Attr;
		}
	}

	/// <summary>
	/// Puts units in MenuManager's favorite set first. Two favorites, or two non-favorites, tie at
	/// 0 so a following comparer decides their order.
	/// </summary>
	public class FavSorter : IComparer<UnitModel>
	{
		public int Compare(UnitModel x, UnitModel y)
		{
			MenuManager mm = MenuManager.Instance;
			int uidX = x.Uid;
			int uidY = y.Uid;
			bool favX = mm.FavoriteUnitContains(uidX);
			bool favY = mm.FavoriteUnitContains(uidY);
			int ret = 0;
			if (favX && (!favY)) { ret = -1; }
			else if ((!favX) && favY) { ret = 1; }
			return ret;
		}
	}

	public class ReservedSorter : IComparer<UnitModel>
	{
		public int Compare(UnitModel x, UnitModel y)
		{
			UserModel user = UserManager.Instance.User;
			MenuManager mm = MenuManager.Instance;
			int uidX = x.Uid;
			int uidY = y.Uid;
			// A unit counts as reserved when the current user's deck holds it or MenuManager
			// reports it exploring. Reserved units sort first and ties return 0.
			bool reservedX = user.IsDecked(uidX) || mm.IsExploring(uidX);
			bool reservedY = user.IsDecked(uidY) || mm.IsExploring(uidY);
			int ret = 0;
			if (reservedX && (!reservedY)) { ret = -1; }
			else if ((!reservedX) && reservedY) { ret = 1; }
			return ret;
		}
	}

	public class FilterSorter : IComparer<UnitModel>
	{
		/// <summary>
		/// Reads MenuManager.FilterFlag on every comparison and moves units that pass IsFiltered
		/// ahead of the rest. With flag 0 every unit passes, so all of them compare equal.
		/// </summary>
		public int Compare(UnitModel x, UnitModel y)
		{
			int filterFlag = MenuManager.Instance.FilterFlag;
			bool filteredX = IsFiltered(x, filterFlag);
			bool filteredY = IsFiltered(y, filterFlag);
			int ret = 0;
			if (filteredX && (!filteredY)) { ret = -1; }
			else if ((!filteredX) && filteredY) { ret = 1; }
			return ret;
		}
	}

	//////////////////////////////////////////////

	public enum TutorialState
	{
		Finish					= -1,
		Begin					= 0,		// リード画面へ

		Regist					= 100,		// 登録確認ダイアログ(0に移行すれば再度ダイアログのOKやリトライが可能
		SetUserInfo				= 200,		// ユーザ情報決定ダイアログ(0に移行すれば再度OKやリトライが可能

		BreakDungeon1			= 300,		// 1つめのダンジョン終了時ダイアログ

		DeckEditStart			= 400,		// デッキ編集開始時ダイアログ
		DeckEdit400				= 401,		// デッキ編集チュートリアルダイアログ（ダイアログ）下画面に移動し先攻をタップ
		DeckEdit401				= 402,		// デッキ編集チュートリアルダイアログ（ダイアログ）先攻のユニット選択
		DeckEdit402				= 403,		// デッキ編集チュートリアルダイアログ（ダイアログ）攻撃側を選択
		DeckEdit403				= 404,		// デッキ編集チュートリアルダイアログ（ダイアログ）下画面に移動し後攻をタップ
		DeckEdit404				= 405,		// デッキ編集チュートリアルダイアログ（ダイアログ）後攻のユニット選択
		DeckEdit404_2			= 406,		// デッキ編集チュートリアルダイアログ（ダイアログ）後攻のユニット選択時のダイアログ
		DeckEdit405				= 407,		// デッキ編集チュートリアルダイアログ（ダイアログ）後攻のユニット選択時のダイアログ
		DeckEdit406				= 408,		// デッキ編集チュートリアルダイアログ（ダイアログ）ドロップ枠を指す
		DeckEdit407				= 409,		// デッキ編集チュートリアルダイアログ（ダイアログ）ドロップで氷をセット
		DeckEdit408				= 410,		// デッキ編集チュートリアルダイアログ（ダイアログ）デッキ表示画面へ戻るためにドロップ枠を再度指す
		DeckEdit409				= 411,		// デッキ編集チュートリアルダイアログ（ダイアログ）デッキ表示画面へ戻るためにドロップ枠を再度指
		DeckEdit411				= 412,		// デッキ編集完了、クエスト・スタートボタンを指す。部隊編集時に使用

		BreakDungeon2			= 500,		// 2つめのダンジョン終了時ダイアログ

		Gacha600				= 600,		// ガチャ画面案内ダイアログ
		Gacha601				= 601,		// ガチャ画面案内ダイアログ
		Gacha602				= 602,		// ガチャ画面案内ダイアログ ガチャを引いてください
		GachaRun				= 700,		// ガチャを引いてください…Mとの会話は通常の進行の中で行う(リモートからの応答による）
		Gacha615				= 701,		// 案内ダイアログ
		/// <summary>
		/// Shares the value -1 with Finish, so the two names compare equal.
		/// </summary>
		Gacha621				= -1,		// プレゼントボックスを指す
		SkipTutorial			= 9999,		// チュートリアルダイアログの完全非表示用
	};

	public enum IdPrefix
	{
		/// <summary>
		/// Base values for id ranges. The FirstSelectUnit ids below sit just above Unit's 3000000.
		/// </summary>
		SpecialDungeon         = 1100000,
		GuerrillaDungeon       = 1200000,	// ゲリラダンジョン
		Unit                   = 3000000,
		Skill                  = 4000000,
		LargeSkill             = 4200000,
	};

	// DungeonStartアニメ用にシーンを挟むダンジョン番号
	public static int TutorialDungeon  = 1000001;

	public static readonly string RETRY_PRODUCT_ID = "jp.zenvitia.sb.sbacrystal_001";

	public static readonly int APP_ID         = 0;
	public static readonly string APP_KEY     = "YOUR_APP_KEY";

	public static readonly string URL_SHIKIN  = @"http://mobile.publisher.example/reg/shikin/index.html";
	public static readonly string URL_PRIVACY_POLICY = @"http://mobile.publisher.example/reg/sb/privacy/";
	public static readonly string URL_RULES   = @"http://mobile.publisher.example/reg/rules/index.html";
	public static readonly string URL_NEWS    = @"http://sb.publisher.example/latestinfo/index.html";
	public static readonly string URL_HELP    = @"http://sb.publisher.example/member/help/index.html";
	public static readonly string URL_FAQ     = @"http://sb.publisher.example/member/faq/index.html";
	public static readonly string URL_OFFICIAL= @"http://sb.publisher.example/index.html";
	public static readonly string URL_OPERATION = @"http://sb.publisher.example/member/index.html";
	public static readonly string URL_TOKUSHOHO = @"http://mobile.publisher.example/reg/trade/index.html";
	public static readonly string URL_SUPPORT = @"http://www.publisher.example/support/list.html";
	public static readonly string URL_GOOGLE_PLAY = @"http://play.google.com/store/apps/details?id=jp.zenvitia.bm";
	public static readonly string URL_REVIEW_SITE = "http://play.google.com/store/apps/details?id=jp.zenvitia.bm";
	// アプリ攻略サイトリスト
	public static readonly string[] URL_CONQUEST_SITES =
	{
		"http://app.famitsu.com/category/game-tips/s-board/",
		"http://www.appbank.net/2014/02/19/iphone-application/752833.php",
		"http://octoba.net/archives/20140210-android-feature-summonsboard.html"
	};

	// 情報バーの表示時間
	public static readonly float INFOMATION_BAR_CUTIN_TIME = 0.35f;
	// 情報バーの表示継続時間
	public static readonly float INFOMATION_BAR_WAIT_TIME = 2.0f;
	// 情報バーの左スクロールスピード
	public static readonly float INFOMATION_BAR_SCROLL_SPEED = 0.50f;	// 単位ピクセル/秒
	// 情報バーの左端コネクタの横幅と単体アイテム横幅の比
	public static readonly float INFOMATION_BAR_LEFT_HAND_ASPECT = 0.17f;	// 0.0f～1.0f

	public static readonly float CHECK_UPDATE_INTERVAL = 10.0f;	// ポーリングする時間(秒)
	public static readonly float CHECK_UPDATE_TIMEOUT = 5.0f;	// WWWタイムアウト（秒）
	public static readonly float CACHE_TIME_MAIL = 1.0f;	// メールのキャッシュ可能時間(秒)(メールにはモデルが含まれるため所持キャラが切り替わった場合再取得する必要がある

	/// <summary>
	/// The board is FIELD_COL by FIELD_ROW cells; IsInArea and MOVE_RANGE_MAX are derived from
	/// these.
	/// </summary>
	public static readonly int FIELD_COL = 4;
	public static readonly int FIELD_ROW = 4;
	public static readonly int FIELD_SIZE = 154;	//一つのパネルのサイズ
	public static readonly int FIELD_OFFSET = 5;	//間隔
	/// <summary>
	/// Static initializers run in textual order, so this line must stay below FIELD_COL and
	/// FIELD_ROW. On the 4 by 4 board it is 3, one less than the longer side.
	/// </summary>
	public static readonly int MOVE_RANGE_MAX = Mathf.Max(FIELD_COL, FIELD_ROW)-1;	//一度の移動格子数
	public static readonly int UNIT_MAX_NUM = 4;	//一度に編成できるユニットの数
	public static readonly int EVOLUTION_MATERIAL_NUM_MAX = 4;

	public static int CHARACTER_MAX_NUM = 6;
	public static int STAGE_NUM = 1;

	public static string ProjectName = "bm";
	public static readonly string PlatformDir = "adr/";
	public static readonly int INVALID_UID = 0; // MemberID（ユーザー固有ID）の不正値
	public static readonly int DATE_LINE = 4;

	public static readonly int StaminaRecoverDuration = 6; // スタミナ１回復にかかる時間(分)

	public static readonly int MAIL_NUM_MAX = 100;
	public static readonly int MSTONE_COUNT_MAX = 9999;
	public static readonly int SLATE_COUNT_MAX = 9999;
	public static readonly int VS_TICKET_COUNT_MAX = 999;
	public static readonly int COIN_COUNT_MAX = 999999999;
	public static readonly int SUB_ATTR_LV_MAX = 4;
	public static readonly int GUILD_NURTURE_LEVEL_MAX = 33;

	public static readonly int STA_DRUG_NUM_MAX_IN_VIEW = 999; // スタミナ回復薬の最大所持可能数(見かけ)
	public static readonly int STA_DRUG_NUM_MAX = 9999;        // スタミナ回復薬の最大所持可能数

	public static readonly float MENU_UNIT_ANIM_SCALE = 0.8f;	// メニュー画面でのモンスター表示倍率

	public static readonly int COST_RECOVER_STAMINA_STONE = 1;		// スタミナ全快に必要な魔法石数
	public static readonly int COST_EXT_MONSTER_BOX_STONE = 1;		// 部屋拡張に必要な魔法石数
	public static readonly int COST_POINT_GACHA = 300;
	public static readonly int EXT_MONSTER_BOX_NUM = 5;				// 1回あたりの拡張数
	public static readonly int EXT_MONSTER_BOX_LIMIT = 400;			// 拡張数制限

	public static readonly int EXPLORE_NUM_MAX = 3;	// ギルド探索の最大数

	/// <summary>
	/// One entry per explore slot, three in all, matching EXPLORE_NUM_MAX.
	/// </summary>
	public static readonly int[] EXPLORE_UNLOCK_RANK = { 1, 30, 60 };	// 探索スロットの解除条件
	public static readonly int[] EXPLORE_TIMES = { 1, 3, 5, 10, 20 };

	public static string AssetBundleExt    = ".unity3d";

	public static readonly int COMPOSITE_TUTORIAL_UNLOCK_DUNGEON_ID = 1000004;	// 錬成チュートリアル解放ダンジョンのID
	public static readonly int REVIEW_DIALOG_DUNGEON_ID = 1000008;	// レビュー依頼開始ダンジョンのID

	// チュートリアルダイアログの表示位置
	public static Vector3[] TutorialDialogPosition = {
		new Vector3(0.0f, 0.0f, 0.0f),
		new Vector3(0.0f, 300.0f, 0.0f),
		new Vector3(0.0f, -300.0f, 0.0f),
		new Vector3(0.0f, 150.0f, 0.0f),
		new Vector3(0.0f, -150.0f, 0.0f),
		new Vector3(0.0f, -200.0f, 0.0f),
	};

	/// <summary>
	/// Indexed by Dir: Top, Bottom, Left and Right give +y, -y, -x and +x unit steps. The array has
	/// Dir.Num entries, so Dir.None (5) is out of range.
	/// </summary>
	public static  Vector3[] DIR_VECTOR3 = new Vector3[(int)Dir.Num]
	{
		new Vector3(0, 1, 0),
		new Vector3(0, -1, 0),
		new Vector3(-1, 0, 0),
		new Vector3(1, 0, 0),
	};

	/// <summary>
	/// Euler angles per Dir, in the same order as DIR_VECTOR3. Top turns 90 degrees about z, Bottom
	/// 270, Left turns 180 about y, and Right has none.
	/// </summary>
	public static  Vector3[] DIR_LOTATION = new Vector3[(int)Dir.Num]
	{
		new Vector3(0, 0, 90),
		new Vector3(0, 0, 270),
		new Vector3(0, 180, 0),
		new Vector3(0, 0, 0),
	};


	//ピクセルをFieldの座標系に変換するための変数
	//1pixelが何worldの移動距離になるか


	public static float onePixel = 0.0020833334f;
	public static Vector2 NativeResolution = new Vector2(640.0f, 960.0f); // カメラ視点解像度
	/// <summary>
	/// Scales a pixel length by onePixel, so 100 pixels gives about 0.2083.
	/// </summary>
	public static float pixelToRate(float pixel)
	{
		return pixel * onePixel;
	}

	public static readonly int BP_FEVER_BONUS_MULTIPLE = 5;	// ボーナスタイム倍率
	public static readonly int BP_FEVER_USER_RANK  = 20;	// ボーナスタイム発動ランク

	public enum RewardType
	{
		None                   = 0,
		Monster                = 1,
		Coin                   = 2,
		Point                  = 3,
		Bp                     = 4,
	};

	public enum BonusType
	{
		None                   = 0,
		Exp                    = 1,
		Coin                   = 2,
		Pawn                   = 3,
		Treasure               = 4,
		Ticket                 = 5,
		Stamina                = 6,
	};

	public enum RarityType
	{
		None                    = 0,
		Normal                  = 1,
		HighNormal              = 2,
		Rare                    = 3,
		SuperRare               = 4,
		UltraSuperRare          = 5,
		Num                     = 6,
	};

	// チュートリアル用ガチャＩＤ
	public enum GachaId
	{
		None          = 0,
		NormalIos      = 11131024,
		RareIos        = 21131024,
		Rare11Ios      = 31131024,
		SpecialIos     = 41131024,
		NormalAndroid  = 12131024,
		RareAndroid    = 22131024,
		Rare11Android  = 32131024,
		SpecialAndroid = 42131024,
		/// <summary>
		/// The unsuffixed names share the Android values (Normal equals NormalAndroid, and so on),
		/// so they compare equal to them.
		/// </summary>
		Normal         = 12131024,
		Rare           = 22131024,
		Rare11         = 32131024,
		Special        = 42131024,
	};

	// チュートリアルガチャに使われる特定の初期セットユニットＩＤを返す
	public enum FirstSelectUnit
	{
		Fire		= 3000001,
		Water		= 3000004,
		Wood		= 3000007,
	};


	public enum AttackType
	{
		Normal = 0,
		Counter,
		Combo,
		Skill,
		Buff,
		AddAttack,
	};

	public enum UnitType
	{
		None = 0,
		Composition,
		Evolution,
	}

	/// <summary>
	/// Finds which bit among the low 17 equals status and returns its position, so 1 &lt;&lt; 4
	/// gives 4. Zero, values with several bits, or a bit above 16 fall through to 0, the same
	/// result as bit 0.
	/// </summary>
	public static int GetBuffTypeIndex(BuffType status)
	{
		for (int i = 0; i < 17; i++)
		{
			if ((int)status == (1 << i))
			{
				return i;
			}
		}
		return 0;
	}

	public static string GetUnitTypeString(UnitType type)
	{
		string[] unitTypesNames =
		{
			string.Empty,
			StringUtility.UNIT_TYPE_COMPOSITION,
			StringUtility.UNIT_TYPE_EVOLUTION,
		};
		// Indexes the array by the enum value, so the array must follow UnitType order; None maps
		// to an empty string.
		return unitTypesNames[(int)type];
	}

	public enum TutorialPosition
	{
		// 3個
		Middle,
		Upper,
		Lower,
		// 盤用
		UpperMiddle,
		LowerMiddle,
		// ゲームスタート後の下側表示用
		GameLower,
	}

	public enum LoginBonusType
	{
		Point = 400,
		Coin = 500,
		BTicket = 700,
		Stone = 800,
		StaDrug = 900,
		BoxExpander = 901,
	};

	public enum Ability
	{
		None = 0,
		Flying,
		FItemALL,

		/// <summary>
		/// Num is set to the last flag, FItemALL (2). IsFiltered uses it as the number of ability
		/// filter bits.
		/// </summary>
		Num                    = FItemALL,
	};

	public enum SynBonusType
	{
		None                   = 0,
		SkillUp                = 1,
		BigSuccess             = 2,
		SuperSuccess           = 3,
	};

	// ゲリラの曜日
	public enum Week
	{
		/// <summary>
		/// All (0) means no weekday restriction. Mon to Sun use bits 0 to 6, while R1 to R5 (bits 7
		/// to 11) select a guerrilla rule: IsTargetWeek strips those bits and GetGRule reads them.
		/// </summary>
		All							= 0,
		Mon							= (1 << 0),
		Tue							= (1 << 1),
		Wed							= (1 << 2),
		Thu							= (1 << 3),
		Fri							= (1 << 4),
		Sat							= (1 << 5),
		Sun							= (1 << 6),
		R1							= (1 << 7),
		R2							= (1 << 8),
		R3							= (1 << 9),
		R4							= (1 << 10),
		R5							= (1 << 11),
	}

	public enum Affinity
	{
		Weak = 0,
		Normal = 1,
		Strong = 2,
	}

	public enum AgeType
	{
		None = 0,
		Under16 = 1,
		Under20 = 2,
		Over20 = 3,
	}

	public enum AssetBundleType
	{
		Unit = 0,
		UnitIcon = 1,
		Stage = 2,
		StageIcon = 3,
		Gacha = 4,
		Sound = 5,
	}

	/// <summary>
	/// Fire to Dark index AttrColorTable and the attribute filter bits. Num (5) is the count, and
	/// None (-1) lies outside every table.
	/// </summary>
	public enum Attr
	{
		Fire = 0,
		Water = 1,
		Wood = 2,
		Holy = 3,
		Dark = 4,
		Num = 5,
		None = -1,
	}

	public enum BattleBonusFlag
	{
		First = 1,
		BPFever = 2,
	}

	public enum BookStatus
	{
		None = 0,
		Checked = 1,
		Geted = 2,
	}

	public enum CompositionResult
	{
		Success = 0,
		BigSuccess = 1,
		SuperSuccess = 2,
		Num = 3,
	}

	public enum DamageType
	{
		Val = 0,
		HpPercent = 1,
		MaxHpPercent = 2,
	}

	public enum Dir
	{
		Top = 0,
		Bottom = 1,
		Left = 2,
		Right = 3,
		Num = 4,
		None = 5,
	}

	public enum DropItem
	{
		Coin = 0,
		Ticket = 1,
		Pawn01 = 2,
		Pawn02 = 3,
		Pawn03 = 4,
		Pawn04 = 5,
		Num = 6,
	}

	public enum DungeonType
	{
		Normal = 0,
		Special = 1,
		Tutorial = 2,
		Guerrilla = 3,
		Num = 4,
	}

	public enum ExtTutorialFlag
	{
		None = 0,
		Evolution = 1,
		Battle = 2,
		GuildIntro = 4,
		Guild = 8,
		Composite = 16,
		BattleTicket = 32,
		Mail = 64,
		Explore = 128,
		GpGacha = 256,
		BPFever = 512,
		SlateList = 1024,
		UserReview = 2048,
	}

	public enum FieldObject
	{
		None = 0,
		Rock = 1,
	}

	public enum GachaType
	{
		Normal = 0,
		Special = 1,
		Num = 2,
	}

	public enum GuildSearchMemberType
	{
		UserId = 1,
		Recommend = 2,
	}

	public enum GuildSearchType
	{
		UserId = 2,
		Recommend = 3,
		GuildId = 4,
	}

	public enum KnockBackType
	{
		Once = 0,
		Blow = 1,
	}

	public enum MailType
	{
		Battle = 2,
		Guild = 3,
		Ranking = 4,
		AllBonus = 5,
		PurchaseBonus = 6,
		LoginBonus = 7,
		MdCode = 8,
		BattleBonus = 9,
	}

	public enum MoveDir
	{
		TL = 0,
		T = 1,
		TR = 2,
		L = 3,
		R = 4,
		BL = 5,
		B = 6,
		BR = 7,
		Num = 8,
		None = 9,
	}

	public enum Race
	{
		Beast = 0,
		Water = 1,
		Flight = 2,
		Human = 3,
		Spirit = 4,
		Demon = 5,
		Strength = 6,
		Substance = 7,
		Dragon = 8,
		Legend = 9,
		Num = 10,
		Anonymous = 11,
	}

	public enum RankingFlag
	{
		NoData = 0,
		Running = 1,
		Finished = 2,
		Error = 999,
	}

	public enum RarityRank
	{
		Gold = 1,
		Silver = 2,
		Bronze = 3,
		Normal = 4,
		/// <summary>
		/// Num shares the value 4 with Normal.
		/// </summary>
		Num = 4,
	}

	public enum Size
	{
		Normal = 0,
		Large = 1,
		Num = 2,
	}

	public enum SkillRange
	{
		/// <summary>
		/// Power-of-two flags, so ranges combine with |. SkillRangeAround (510) equals
		/// TL|T|TR|L|R|BL|B|BR, the eight cells around Self.
		/// </summary>
		Self = 1,
		TL = 2,
		T = 4,
		TR = 8,
		L = 16,
		R = 32,
		BL = 64,
		B = 128,
		BR = 256,
		V = 512,
		H = 1024,
		CL = 2048,
		CR = 4096,
		All = 8192,
	}

	public enum SortFilter
	{
		/// <summary>
		/// Bit layout read by IsFiltered. The five attribute flags take bits 0 to 4 in Attr order,
		/// and ability flags start at bit 5 (Attr.Num), each at its Ability value minus one.
		/// </summary>
		AttrFire = 1,
		AttrWater = 2,
		AttrWood = 4,
		AttrHoly = 8,
		AttrDark = 16,
		AbilityFlying = 32,
		AbilityFItemALL = 64,
	}

	public enum TabType
	{
		Home = 0,
		Monster = 1,
		Shop = 2,
		Gacha = 3,
		Battle = 4,
		Guild = 5,
		Etc = 6,
		Num = 7,
	}

	public enum TutorialFloor
	{
		First = 2000001,
		Second = 2000002,
	}

	public enum UnitStand
	{
		Player = 0,
		Enemy = 1,
		Num = 2,
		None = 3,
	}

	public enum ViewControllerArg
	{
		None = 0,
		Mail = 1,
		SlateList = 2,
	}

	public static string GetLoginBonusItemName(LoginBonusType type)
	{
		switch (type)
		{
		case LoginBonusType.Point:   return StringUtility.LOGIN_BONUS_TYPE_POINT;
		case LoginBonusType.Coin:    return StringUtility.LOGIN_BONUS_TYPE_COIN;
		case LoginBonusType.BTicket: return StringUtility.LOGIN_BONUS_TYPE_BTICKET;
		case LoginBonusType.Stone:   return StringUtility.LOGIN_BONUS_TYPE_STONE;
		case LoginBonusType.StaDrug: return StringUtility.LOGIN_BONUS_TYPE_STA_DRUG;
		case LoginBonusType.BoxExpander: return StringUtility.LOGIN_BONUS_TYPE_BOX_EXPANDER;
		}
		// Types not listed above return an empty string.
		return string.Empty;
	}

	public static string GetLoginBonusItemNumber(LoginBonusType type, int num)
	{
		switch (type)
		{
		case LoginBonusType.Point:
			return string.Format(StringUtility.LOGIN_BONUS_TYPE_POINT_NUM_FORMAT, num);
		case LoginBonusType.Coin:
			return string.Format(StringUtility.LOGIN_BONUS_TYPE_COIN_NUM_FORMAT, num);
		case LoginBonusType.BTicket:
			return string.Format(StringUtility.LOGIN_BONUS_TYPE_BTICKET_NUM_FORMAT, num);
		case LoginBonusType.Stone:
			return string.Format(StringUtility.LOGIN_BONUS_TYPE_STONE_NUM_FORMAT, num);
		case LoginBonusType.StaDrug:
			return string.Format(StringUtility.LOGIN_BONUS_TYPE_STA_DRUG_NUM_FORMAT, num);
		case LoginBonusType.BoxExpander:
			// BoxExpander multiplies num by 5, the same figure as EXT_MONSTER_BOX_NUM, so 2
			// expanders display as 10.
			return string.Format(StringUtility.LOGIN_BONUS_TYPE_BOX_EXPANDER_NUM_FORMAT, num * 5);
		}
		// Any other type falls back to the bare number with no format.
		return num.ToString();
	}

	public enum BattleResult
	{
		Win       = (1 << 0),
		Lose      = (1 << 1),
		/// <summary>
		/// Win and Lose are bits 0 and 1. GiveUp is 3, equal to Win | Lose, so a mask test for
		/// either bit also matches GiveUp.
		/// </summary>
		GiveUp    = 3,
	}

   	public static string LocalAssetBundlePath
	{
		get
		{
			// Always points at the Android folder under the streaming assets path, whatever
			// platform is running.
			return Application.streamingAssetsPath + "/AssetBundles/"
				+ "Android";
		}
	}

	/// <summary>
	/// Returns {title, explanation} for the ability's bit: Flying (1) tests bit 0 and FItemALL (2)
	/// tests bit 1. If both bits are set the later one wins, and Ability.None leaves both entries
	/// null.
	/// </summary>
	public static string[] GetAbilityMsg(Ability ability)
	{
		string[] title=new string[]{StringUtility.ABILITY_FLYING_TITLE,StringUtility.ABILITY_FITEMALL_TITLE};
 		string[] summary=new string[]{StringUtility.ABILITY_FLYING_EXPLAIN,StringUtility.ABILITY_FITEMALL_EXPLAIN};
		string[] ret = new string[2];
		for (int i = 0; i < 2; i++)
		{
			if (((int)ability & 0x01 << i) > 0)
			{
 				ret[0] = title[i];
 				ret[1] = summary[i];
			}
		}
		return ret;
	}

	/// <summary>
	/// Counts right shifts until zero, which is the position of the highest set bit plus one.
	/// Flying (1) gives 1, FItemALL (2) gives 2 and None gives 0.
	/// </summary>
	public static int GetAbilityId(GameUtility.Ability ability)
	{
		int work = ((int)ability);
		int ret = 0;
		while (0 < work)
		{
			work >>= 1;
			ret++;
		}
		return ret;
	}

	public static string GetLeaderSkillSpriteName(int lSkill)
	{
		LeaderSkillMasterModel leaderSkill= MasterManager.Instance.GetLeaderSkill(lSkill);
		// A missing master record falls back to the same icon as a non-Static leader skill, so
		// only Static skills get the other sprite.
		if (leaderSkill == null)
		{
			return "mmi_icon04";
		}

		// 常時 or 戦闘
		if (leaderSkill.sType == LeaderSkillType.Static)
		{
			return "mmi_icon05";
		}
		else
		{
			return "mmi_icon04";
		}
	}

	public static string GetAbilitySpriteName(Ability ability)
	{
		// None returns null rather than an empty name. Other values are formatted with two digits,
		// so FItemALL gets the suffix 02.
		if (ability == Ability.None)
		{
			return null;
		}
		return string.Format("mmi_nicon{0:D2}", GetAbilityId(ability));
	}

	public static int RarityToAtkCnt(int rarity)
	{
		// Reads the table directly, so rarity must be 0 to 8; rarity 5 gives 3. Any other value
		// throws IndexOutOfRangeException.
		return RarityToAtkCntTable[rarity];
	}

	private static readonly int[] RarityToAtkCntTable = {0, 1, 2, 2, 2, 3, 3, 4, 4,};

	public static bool IsInArea( int col, int row )
	{
		// Bounds check in cell indices: 0 inclusive up to FIELD_COL or FIELD_ROW exclusive.
		return (0 <= col && col < FIELD_COL) && (0 <= row && row < FIELD_ROW);
	}

	public static bool IsInArea(Vector3 pos)
	{
		// Computes half the board extent around the origin with integer math. Both sizes are even,
		// so each half is (154 + 5) * 2 = 318 and a position must lie within -318..318; an odd
		// size would add half a panel (77).
		float sizeMap_X = FIELD_COL % 2 > 0 ? (FIELD_SIZE + FIELD_OFFSET) * (FIELD_COL / 2) + FIELD_SIZE / 2 : (FIELD_SIZE + FIELD_OFFSET) * (FIELD_COL / 2);
		float sizeMap_Y = FIELD_ROW % 2 > 0 ? (FIELD_SIZE + FIELD_OFFSET) * (FIELD_ROW / 2) + FIELD_SIZE / 2 : (FIELD_SIZE + FIELD_OFFSET) * (FIELD_ROW / 2);

		if (pos.y > sizeMap_X  || pos.y < -sizeMap_X  || pos.x > sizeMap_Y  || pos.x < -sizeMap_Y )
		{
			return false;
		}
		return true;
	}

	public static float ComboPow(int comboCnt)
	{
		// Up to one combo the multiplier is 1. Above that it grows by an eighth per combo, so 2
		// gives 1.25 and 8 gives 2.0.
		if (comboCnt <= 1)
		{
			return 1.0f;
		}
		return ((float)comboCnt / 8.0f) + 1.0f;
	}

	public static readonly int SkillRangeAround = 510;
	public static readonly int MaxCombo     = 32;
	public static readonly int MaxComboUnit = 8;

	/// <summary>
	/// Conditional on DEBUG: without that symbol every call, including its argument expressions, is
	/// compiled out, so nothing passed here should have side effects the game depends on.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public static void Log(string tag, string msg)
	{
		string log = string.Format("{0:yyyy/MM/dd hh:mm:ss.fffff}", DateTime.Now);
		Debug.Log(tag + " : " + msg + "   " + log);
	}
	/// <summary>
	/// Not conditional, so it runs in every build. It logs the tag and message as an error with a
	/// timestamp and then throws a plain Exception, so a failed condition always aborts the caller.
	/// </summary>
	public static void Assert(bool condition, string tag, string msg)
	{
		if (!condition)
		{
			string log = string.Format("{0:yyyy/MM/dd hh:mm:ss.fffff}", DateTime.Now);
			Debug.LogError(tag + " : " + msg + "   " + log);
			throw new System.Exception();
		}
	}

	public static string BonusNameFromType(BonusType type, int arg)
	{
		// Indexed by BonusType, so the entries must follow that enum's order.
		string[] bonusNames =
		{
			string.Empty,
			"EXP",
			"コイン",
			"ドロップ",
			"コイン箱",
			"バトチケ",
			"スタミナ",
		};

		string tail = string.Empty;
		// arg is read as a percentage. Above 100 it becomes a whole multiplier (250 gives 2,
		// truncated); otherwise it becomes a 1/n fraction with n = 100 / arg, so 50 gives 1/2 and
		// 100 gives 1/1.
		if (100 < arg)
		{
			tail = string.Format("{0}倍", arg / 100);
		}
		else
		{
			tail = string.Format("1/{0}", 100 / arg);
		}

		return bonusNames[(int)type] + tail;
	}

	public static readonly int MailCheckMax = 30;

	public static readonly int[] BetCounts = { 1, 2, 3, 4, 5 };

	/// <summary>
	/// Power-of-two status values, so several statuses can be tested in one mask.
	/// </summary>
	public static int GuildStatusJoining = 1;
	public static int GuildStatusJoined = 2;
	public static int GuildStatusRecruiting = 4;
	public static int GuildStatusRecruited = 8;
	public static int GuildStatusJoinCanceled = 16;
	public static int GuildStatusKicked = 32;
	public static int GuildStatusLeft = 64;
	public static int GuildStatusDissolved = 128;

	/// <summary>
	/// 所持チケットで賭けられ、かつ指定Bet以下となる最大のBet額を返す。
	/// </summary>
	public static int ClampBetCount(int betCount, int ownedTicket)
	{
		// 列挙の上位から検索。
		for (int i = BetCounts.Length - 1; 0 <= i; i--)
		{
			// Walks BetCounts from 5 down and skips amounts the owned tickets cannot cover. For
			// example, betCount 4 with 3 tickets skips 5 and 4 and returns 3.
			int ticket = BetCounts[i];
			if (ownedTicket < ticket)
			{
				continue;
			}
			if (ticket <= betCount)
			{
				return ticket;
			}
		}
		// Reached when no entry fits, such as with zero tickets or a betCount below 1; 1 is
		// returned regardless of ownedTicket.
		return 1;
	}

	public static string ToDateString(long date)
	{
		// Splits a six-digit YYMMDD value by division and does not range-check the parts, so
		// 123456 gives 2012.34.56. Values of 999999 or more return the fixed unsupported text.
		if (date < 999999)
		{
			int year = (int)(date / 10000) + 2000;
			int month = (int)((date % 10000) / 100);
			int day = (int)(date % 100);
			return string.Format("{0}.{1}.{2}", year, month, day);
		}
		return "unsupported format";
	}

	public static GuildListModel ToGuildListModel(GuildModel model)
	{
		GuildListModel ret = new GuildListModel();
		ret.gid = model.id;
		ret.gName = model.name;
		ret.gLv = model.lv;
		ret.gCnt = model.mCnt;
		ret.gMaxCnt = model.maxMCnt;
		// createdAt is divided by 1000000, which drops its six lowest digits.
		ret.gCreatedAt = model.createdAt / (1000000L);
		ret.uid = model.mUid;
		ret.uName = model.mName;
		ret.uLMid = model.mMid;
		return ret;
	}

	// それぞれを互いのモデルに必要なボーナスタイプにして返す（対応してないものはRewardType.None
	public static RewardType BonusTypeToRewardType(LoginBonusType type)
	{
		// Only Point and Coin have a RewardType; every other type, listed or not, gives None.
		switch (type)
		{
		case LoginBonusType.Point: return RewardType.Point;
		case LoginBonusType.Coin : return RewardType.Coin;
		case LoginBonusType.BTicket : return RewardType.None;
		case LoginBonusType.Stone : return RewardType.None;
		}
		return RewardType.None;
	}

	public static bool IsLoginBonusTypeUnit(int type)
	{
		// Values above 10000 are treated as units rather than LoginBonusType codes, which all lie
		// between 400 and 901.
		return 10000 < type;
	}

	public static string AttrFileName(Attr attr)
	{
		// Attr starts at 0 but the file numbers start at 1, so Fire gives suffix 01; None gives an
		// empty string.
		if (attr == Attr.None)
		{
			return string.Empty;
		}
		return string.Format("mg_izo_{0:D2}", ((int)attr) + 1);
	}

	public enum NurtureType
	{
		None = 0,
		HP = 1,
		Atk = 2,
		Crit = 3
	}

	public static readonly Color[] NurtureColorTable =
	{
		new Color(1.0f, 0.59607846f, 0.85490197f, 1.0f),	// HPの特訓
		new Color(1.0f, 0.47058824f, 0.0f, 1.0f),	// Atkの特訓
		new Color(0.91764706f, 1.0f, 0.4627451f, 1.0f),	// Critの特訓
	};

	public static Color GetNutureColor(NurtureType type)
	{
		// NurtureColorTable has no entry for None, hence the offset: HP (1) reads index 0 and None
		// returns white.
		if (type == NurtureType.None)
		{
			return Color.white;
		}
		return NurtureColorTable[(int)type - 1];
	}

	public static int MaxBattleClass = 16;
	public static int LimitYear = 2099;

	public enum OSType
	{
		None = 0,
		Ios,
		Android,
		Dbg
	}

	public static AbstractFactory GetFactory(string name)
	{
		// A null or empty name returns null. An unknown name also returns null, because the Assert
		// in the default branch is passed true and does not throw.
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		AbstractFactory factory = null;
		switch (name)
		{
		case "GameFactory":
			factory = GameFactory.Instance;
			break;
		case "UnitFactory":
			factory = UnitFactory.Instance;
			break;
		case "MenuFactory":
			factory = MenuFactory.Instance;
			break;
		default:
			Assert((true), "GameUtility", "Factory not found:" + name);
			break;
		}
		return factory;
	}

	/// <summary>
	/// One color per Attr in enum order, Fire through Dark; Attr.None has no entry.
	/// </summary>
	public static readonly Color[] AttrColorTable =
		{
			new Color(1.0f, 0.26f, 0.0f, 1.0f),
			new Color(0.22f, 0.8f, 1.0f, 1.0f),
			new Color(0.04f, 0.85f, 0.0f, 1.0f),
			new Color(1.0f, 1.0f, 0.06f, 1.0f),
			new Color(0.64f, 0.18f, 1.0f, 1.0f),
		};

	// 最初を後ろに置いているのは、（RH）=>（TwoAttr）=>（SingleAttr）を表現したいが、
	// 単一属性の（G）はGradientEndとStartが等しくなって動かないから。
	public static readonly int[,] AttrGradieTable =
		{
			{4,0},{1,1},{0,1},{3,1},{2,1},{4,0}
		};

	/// <summary>
	/// MD5ハッシュ値を求める.
	/// </summary>
	/// <param name="s">入力文字列</param>
	/// <returns>入力文字列のMD5ハッシュ値 (string)</returns>
	public static string MD5(string s)
	{
		// Hashes the UTF-8 bytes and writes each of the 16 result bytes as two lowercase hex
		// digits, giving a 32-character string.
		var b1 = Encoding.UTF8.GetBytes(s);
		var md5 = new MD5CryptoServiceProvider();
		var result = md5.ComputeHash(b1);
		StringBuilder sb = new StringBuilder();
		foreach (byte b in result)
		{
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}

	// ベクトルa、bの間の角度を求める
	public static float GetBetweenVectorAngle(Vector2 a, Vector2 b)
	{
		// Returns radians in 0..π from the normalized dot product. A zero-length vector makes the
		// division NaN, and Acos passes the NaN through.
		return Mathf.Acos(
			Vector2.Dot(a, b)
			/
			(a.magnitude * b.magnitude)
		);
	}

	// ベクトルa、bの間の角度を求める
	public static float GetBetweenVectorAngle(Vector3 a, Vector3 b)
	{
		// Same computation as the 2D overload.
		return Mathf.Acos(
			Vector3.Dot(a, b)
			/
			(a.magnitude * b.magnitude)
		);
	}

	// 点pから線分abへの最近点を求める（線分の範囲外ならfalse）
	public static bool ClosestPtPointSegment(
		Vector3 p,
		Vector3 a,
		Vector3 b,
		out float t,
		out Vector3 d
		)
	{
		// t is the projection of p onto ab as a fraction of its length. For p (0.5, 1, 0), a (0,
		// 0, 0) and b (2, 0, 0), t = 1 / 4 = 0.25 and d is (0.5, 0, 0).
		Vector3 ab = b - a;
		t = Vector3.Dot(p - a, ab) / Vector3.Dot(ab, ab);

		// Outside the segment the out point is zeroed, but t keeps the raw projection, so callers
		// can still tell which side p fell on.
		if (t < 0.0 || t > 1.0)
		{
			d = Vector3.zero;
			return false;
		}

		d = a + t * ab;

		return true;
	}

	// ２次元BスプラインCurveを求める
	public static Vector2 BSplineCurve(Vector2 on1, Vector2 on2, Vector2 off, float t)
	{
		Vector2 ret = Vector2.zero;
		// Weights on1, off and on2 by (1-t)², 2t(1-t) and t². At t = 0 it returns on1 and at t = 1
		// it returns on2; at 0.5 the weights are 0.25, 0.5 and 0.25, so off pulls the curve
		// without being reached.
		ret.x = Mathf.Pow(1.0f - t, 2) * on1.x + (2 * t) * (1.0f - t) * off.x + Mathf.Pow(t, 2) * on2.x;
		ret.y = Mathf.Pow(1.0f - t, 2) * on1.y + (2 * t) * (1.0f - t) * off.y + Mathf.Pow(t, 2) * on2.y;
		return ret;
	}
	// ３次元BスプラインCurveを求める
	public static Vector3 BSplineCurve(Vector3 on1, Vector3 on2, Vector3 off, float t)
	{
		Vector3 ret = Vector3.zero;
		// Same weights per component as the 2D overload.
		ret.x = Mathf.Pow(1.0f - t, 2) * on1.x + (2 * t) * (1.0f - t) * off.x + Mathf.Pow(t, 2) * on2.x;
		ret.y = Mathf.Pow(1.0f - t, 2) * on1.y + (2 * t) * (1.0f - t) * off.y + Mathf.Pow(t, 2) * on2.y;
		ret.z = Mathf.Pow(1.0f - t, 2) * on1.z + (2 * t) * (1.0f - t) * off.z + Mathf.Pow(t, 2) * on2.z;
		return ret;
	}

	// ３次元Curveを求める(４つ制御点&３次式)
	public static Vector3 PejuCurve(Vector3 on1, Vector3 on2, Vector3 off1, Vector3 off2, float t)
	{
		Vector3 ret = Vector3.zero;
		// Cubic weights (1-t)³, 3(1-t)²t, 3(1-t)t² and t³. The curve starts at on1 and ends at
		// on2, while off1 and off2 shape it near each end.
		ret.x = Mathf.Pow(1.0f - t, 3) * on1.x + 3 * Mathf.Pow((1-t),2) * t * off1.x + 3 * (1-t) * Mathf.Pow(t,2) * off2.x + Mathf.Pow(t, 3) * on2.x;
		ret.y = Mathf.Pow(1.0f - t, 3) * on1.y + 3 * Mathf.Pow((1-t),2) * t * off1.y + 3 * (1-t) * Mathf.Pow(t,2) * off2.y + Mathf.Pow(t, 3) * on2.y;
		ret.z = Mathf.Pow(1.0f - t, 3) * on1.z + 3 * Mathf.Pow((1-t),2) * t * off1.z + 3 * (1-t) * Mathf.Pow(t,2) * off2.z + Mathf.Pow(t, 3) * on2.z;

		return ret;
	}

	// ２次元Curveを求める(４つ制御点&３次式)
	public static Vector2 PejuCurve(Vector2 on1, Vector2 on2, Vector2 off1, Vector2 off2, float t)
	{
		// Computes in a Vector3 whose z stays 0, then returns it through Unity's implicit
		// conversion to Vector2.
		Vector3 ret = Vector3.zero;
		ret.x = Mathf.Pow(1.0f - t, 3) * on1.x + 3 * Mathf.Pow((1-t),2) * t * off1.x + 3 * (1-t) * Mathf.Pow(t,2) * off2.x + Mathf.Pow(t, 3) * on2.x;
		ret.y = Mathf.Pow(1.0f - t, 3) * on1.y + 3 * Mathf.Pow((1-t),2) * t * off1.y + 3 * (1-t) * Mathf.Pow(t,2) * off2.y + Mathf.Pow(t, 3) * on2.y;

		return ret;
	}

	//指定した桁数で切り捨て
	public static float ToRoundDown(float fValue, int iDigits)
	{
		// Truncates toward zero at iDigits decimals. 1.239 with 2 digits scales to 123.9, floors
		// to 123 and gives 1.23; -1.239 takes the Ceil branch and gives -1.23.
		float fCoef = Mathf.Pow(10.0f, (float)iDigits);

		return fValue > 0.0f ?
			Mathf.Floor(fValue * fCoef) / fCoef :
			Mathf.Ceil(fValue * fCoef) / fCoef;
	}

	// 有効桁外は四捨五入する
	public static float Round(float x)
	{
		// Rounds halves toward positive infinity: 2.5 gives 3, but -2.5 gives -2.
		return Mathf.Floor(x + 0.5f);
	}
	public static int RoundInt(float x)
	{
		return (int)Round(x);
	}

	// Unity標準のFindは検索変数にスラッシュが入っていないと見つけてくれないので追加した
	public static GameObject Find(GameObject obj, string name)
	{
		// Depth-first search of obj's descendants, not obj itself. Each child's name is checked
		// before its own children are searched, and the first match in that order is returned, or
		// null if none.
		foreach(Transform trans in obj.transform)
		{
			if(trans.name == name)
			{
				return trans.gameObject;
			}

			if(0 < trans.childCount)
			{
				GameObject g=Find(trans.gameObject, name);
				if(g != null)
				{
					return g;
				}
			}
		}

		return null;
	}

	// objが持つすべてのChildに安全にアクセスし、actionを実行する
	public static void ForEachChildren(GameObject obj, Action<GameObject> action)
	{
		// Pre-order walk that applies action to every descendant at any depth; obj itself is not
		// passed to action.
		foreach(Transform trans in obj.transform)
		{
			action(trans.gameObject);

			if(0 < trans.childCount)
			{
				ForEachChildren(trans.gameObject, action);
			}
		}
	}

	/// <summary>
	/// Indexed by SortType, so the eight entries must stay in Uid..Fav order; SortType.None (8) is
	/// out of range.
	/// </summary>
	private static readonly string[] SortSpriteNames = {
			"mmh_b_sort_nyu",
			"mmh_b_sort_zok",
			"mmh_b_sort_atk",
			"mmh_b_sort_hp",
			"mmh_b_sort_cos",
			"mmh_b_sort_lv",
			"mmh_b_sort_rar",
			"mmh_b_sort_oki",
		};

	public static string GetSortSpriteName(SortType type)
	{
		return SortSpriteNames[(int)type];
	}

	/// <summary>
	/// Same order as SortSpriteNames.
	/// </summary>
	public static readonly string[] SortButtonLabels = {
			StringUtility.SORT_UID,
			StringUtility.SORT_ATTR,
			StringUtility.SORT_ATK,
			StringUtility.SORT_HP,
			StringUtility.SORT_COS,
			StringUtility.SORT_LV,
			StringUtility.SORT_RAR,
			StringUtility.SORT_FAV,
		};

	/// <summary>
	/// Parallel to SortSpriteNames and SortButtonLabels, so one SortType value selects the matching
	/// sprite, label and comparer.
	/// </summary>
	public static IComparer<UnitModel>[] UnitModelSorters = {
			new UidSorter(),
			new AttrSorter(),
			new AtkSorter(),
			new HpSorter(),
			new CosSorter(),
			new LvSorter(),
			new RarSorter(),
			new FavSorter(),
		};

	public enum SortType
	{
		Uid = 0,
		Attr,
		Atk,
		Hp,
		Cos,
		Lv,
		Rar,
		Fav,

		Num,
		/// <summary>
		/// None shares Num's value 8 and has no entry in the three tables above.
		/// </summary>
		None                   = Num,
	}

	public static int GetSubAttrLv(int subAttr)
	{
		// A sub-attribute packs the level in the units digit and the Attr in the tens digit, so 23
		// means Wood at level 3.
		return subAttr % 10;
	}

	public static Attr GetSubAttr(int subAttr)
	{
		return (Attr)((subAttr / 10) % 10);
	}

	public static bool HasSubAttr(int subAttr)
	{
		// Level 0 means no sub-attribute, whatever the tens digit holds.
		return 0 < GetSubAttrLv(subAttr);
	}

	public static string GetSubAttrString(int subAttr)
	{
		if (HasSubAttr(subAttr))
		{
			int attr = (int)GetSubAttr(subAttr);
			int lv = GetSubAttrLv(subAttr);
			// SUB_ATTR_NAMES is read with SUB_ATTR_LV_MAX (4) entries per attribute, so Wood at
			// level 3 reads index 2 * 4 + 3 = 11.
			return StringUtility.SUB_ATTR_NAMES[attr * SUB_ATTR_LV_MAX + lv];
		}
		return StringUtility.SUB_ATTR_NONE;
	}

	/// <summary>
	/// Compares the before (bSubAttr) and after (aSubAttr) values per Attr index and returns the
	/// attribute with the largest positive gain. Ties keep the lower index, and no gain returns
	/// None; aSubAttr must be at least as long as bSubAttr.
	/// </summary>
	public static Attr GetIncreasedSubAttr(int[] bSubAttr, int[] aSubAttr)
	{
		Attr ret = Attr.None;
		int max = 0;
		for(int idx=0; idx < bSubAttr.Length; ++idx)
		{
			int diff = aSubAttr[idx] - bSubAttr[idx];
			if (max < diff)
			{
				max = diff;
				ret = (Attr)idx;
			}
		}
		return ret;
	}

	public static bool HasSubAttrNameChanged(UnitModel prevUnitModel,UnitModel afterUnitModel)
	{
		// A change in either packed value, level or attribute, counts as a change.
		if(prevUnitModel.Sub1AttrValue!= afterUnitModel.Sub1AttrValue) return true;
		if(prevUnitModel.Sub2AttrValue!= afterUnitModel.Sub2AttrValue) return true;

		return false;
	}

	public static string GetUnitLabel(SortType type, UnitModel unitModel)
	{
		// Text shown on a unit cell for the given sort. Lv shows the max label at max level, and
		// Uid shows NEW only for units MenuManager marks as new; Attr, Fav and any other type give
		// an empty string.
		switch (type)
		{
			case SortType.Rar: return StringUtility.RARITY_STAR + unitModel.Rarity;
			case SortType.Lv: return (unitModel.IsMaxLv) ? StringUtility.NUMBER_MAX : unitModel.Lv.ToString();
			case SortType.Hp: return unitModel.Hp.ToString();
			case SortType.Atk: return unitModel.AtkTotal.ToString();
			case SortType.Cos: return unitModel.Cost.ToString();
			case SortType.Uid: if (MenuManager.Instance.NewUnitContains(unitModel.Uid)) return "NEW";
				break;
		}
		return string.Empty;
	}

	public static KeyValuePair<int, int> GetUnitLabelGradient(SortType type)
	{
		switch (type)
		{
			// Same gradient pairs that SetUnitLabel applies: (1, 0) for rarity and (7, 0) for
			// everything else.
			case SortType.Rar: return new KeyValuePair<int, int>(1, 0);
		}
		return new KeyValuePair<int, int>(7, 0);
	}

	public static bool HasUnitLabel(SortType type)
	{
		// Attr and Fav have no text of their own; SetUnitLabel then shows the secondary sort's
		// label instead.
		if (type == SortType.Attr || type == SortType.Fav)
		{
			return false;
		}
		return true;
	}

	public static void SetUnitLabel(tk2dTextMesh unitLabel, SortType type, UnitModel unitModel)
	{
		string msg = string.Empty;
		SortType labelType = type;
		// If the primary sort has no label, MenuManager.SortType2 supplies both text and gradient.
		// If SortType2 is also Attr or Fav, the text comes out empty.
		if (HasUnitLabel(type))
		{
			msg = GetUnitLabel(type, unitModel);
		}
		else
		{
			labelType = MenuManager.Instance.SortType2;
			msg = GetUnitLabel(labelType, unitModel);
		}
		switch (labelType)
		{
			case SortType.Rar:
			{
				unitLabel.textureGradientX = 1;
				unitLabel.textureGradientY = 0;
				break;
			}
			default:
			{
				unitLabel.textureGradientX = 7;
				unitLabel.textureGradientY = 0;
				break;
			}
		}

		// Scale and position are fixed on every call and overwrite any layout already set on the
		// mesh.
		unitLabel.scale = new Vector3(0.85f, 0.85f, 1.0f);
		unitLabel.text = msg;
		Vector3 pos = unitLabel.gameObject.transform.localPosition;
		pos.x = 41.56061f;
		pos.y = -37.45132f;
		unitLabel.gameObject.transform.localPosition = pos;

		// Commit pushes the pending text, scale and gradient changes to the rendered mesh.
		unitLabel.Commit();
	}

	public static bool IsSkillMax(UnitModel unitModel)
	{
		// A missing skill master record returns false. Otherwise the skill counts as maxed once
		// the unit's level reaches the master maxLv.
		SkillMasterModel model = MasterManager.Instance.GetSkill(unitModel.Skill);
		if (model == null)
		{
			return false;
		}
		return model.maxLv <= unitModel.SLv;
	}

	/// <summary>
	/// Object-based caster used by UnitComparer. UnitModelCaster below is the delegate form, used
	/// by UnitModelCastComparer and the builder.
	/// </summary>
	public interface IUnitModelCaster
	{
		UnitModel Cast(object obj);
	}

	public delegate UnitModel UnitModelCaster(object obj);

	/// <summary>
	/// Matches UnitModelCaster. obj must be a GameObject carrying UnitDeckEditItemController,
	/// otherwise ArgumentException is thrown; the model comes from that component.
	/// </summary>
	public static UnitModel UnitDeckEditItemToUnitModel(object obj)
	{
		if (obj == null)
		{
			throw new System.ArgumentException("null error", "obj");
		}
		if (!(obj is GameObject))
		{
			throw new System.ArgumentException("type error", "obj");
		}
		UnitDeckEditItemController unitVc = ((GameObject)obj).GetComponent<UnitDeckEditItemController>();
		if (unitVc == null)
		{
			throw new System.ArgumentException("null error", "x");
		}
		return unitVc.unitModel;
	}

	/// <summary>
	/// Same checks as UnitDeckEditItemToUnitModel, using UnitSellItemController.
	/// </summary>
	public static UnitModel UnitSellItemToUnitModel(object obj)
	{
		if (obj == null)
		{
			throw new System.ArgumentException("null error", "obj");
		}
		if (!(obj is GameObject))
		{
			throw new System.ArgumentException("type error", "obj");
		}
		UnitSellItemController unitVc = ((GameObject)obj).GetComponent<UnitSellItemController>();
		if (unitVc == null)
		{
			throw new System.ArgumentException("null error", "x");
		}
		return unitVc.unitModel;
	}

	/// <summary>
	/// Same checks as UnitDeckEditItemToUnitModel, using CommonUnitCellController.
	/// </summary>
	public static UnitModel CommonUnitCellToUnitModel(object obj)
	{
		if (obj == null)
		{
			throw new System.ArgumentException("null error", "obj");
		}
		if (!(obj is GameObject))
		{
			throw new System.ArgumentException("type error", "obj");
		}
		CommonUnitCellController unitVc = ((GameObject)obj).GetComponent<CommonUnitCellController>();
		if (unitVc == null)
		{
			throw new System.ArgumentException("null error", "x");
		}
		return unitVc.unitModel;
	}

	public static bool IsFiltered(UnitModel model, int filterFlag)
	{
		// Flag 0 lets every unit through. The attribute bits apply only when at least one is set,
		// and the ability bits likewise: within each group the set flags are alternatives, and a
		// unit must pass both groups.
		if (filterFlag == 0)
		{
			return true;
		}
		if ((filterFlag & ((1 << (int)Attr.Num) - 1)) != 0)
		{
			int attr = (int)model.Attr;
			if (attr < (int)Attr.Num && (filterFlag & (0x1 << attr)) == 0)
			{
				return false;
			}
		}
		// For example, flag 34 is Water (2) | Flying (32). A Water unit passes the attribute test,
		// and the mask 34 >> 5 = 1 requires ability index 0, which is Flying (1) minus 1. A Fire
		// unit, or a Water unit without Flying, fails.
		int mask = filterFlag >> (int)Attr.Num;
		if ((mask & ((1 << (int)Ability.Num) - 1)) != 0)
		{
			// When any ability bit is set, a unit with no ability can never match.
			if (model.Ability == Ability.None)
			{
				return false;
			}
			int ability = (int)model.Ability - 1;
			if ((mask & (0x1<<ability)) == 0)
			{
				return false;
			}
		}
		return true;
	}

    /// <summary>
    /// スレート報酬を受け取っているかどうか
    /// </summary>
    /// <param name="model"></param>
    /// <param name="receivedSlates"></param>
    /// <returns></returns>
    public static bool HasSlateBeenReceived(SlateRewardMasterModel model, int[] receivedSlates)
    {
        // A null list means nothing has been received yet.
        if (receivedSlates == null)
        {
            return false;
        }

        foreach (int id in receivedSlates)
        {
            if (model.id == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// スレート報酬を受け取る事が出来るかどうか
    /// </summary>
    /// <param name="model"></param>
    /// <param name="ownedSlate"></param>
    /// <param name="receivedSlates"></param>
    /// <returns></returns>
    public static bool SlateReceivable(SlateRewardMasterModel model, int ownedSlate, int[] receivedSlates)
    {
        // Owning fewer slates than the reward's sCnt rules it out before the received list is
        // checked.
        if (ownedSlate < model.sCnt)
        {
            return false;
        }

        if (HasSlateBeenReceived(model, receivedSlates))
        {
            return false;
        }

        return true;
    }

	public static Type[] ArrayFilter<Type>(Type[] array, Func<Type, bool> filter)
	{
		// Keeps input order; an empty input returns an empty array.
		List<Type> ret = new List<Type>();
		foreach (Type one in array)
		{
			if (filter(one))
			{
				ret.Add(one);
			}
		}
		return ret.ToArray();
	}

	public static int ConditionCount<Type>(System.Collections.IEnumerable collection, Func<Type, bool> condition)
	{
		int ret = 0;
		// foreach casts each element to Type, so a collection holding other types throws
		// InvalidCastException.
		foreach (Type one in collection)
		{
			if (condition(one))
			{
				++ret;
			}
		}
		return ret;
	}

	public static string GetClassSpriteName(int cls)
	{
		// Class 0 shows the class 1 sprite; numbers are zero-padded to two digits.
		if (cls == 0)
		{
			cls = 1;
		}
		return string.Format("mbh_rank{0:D2}", cls);
	}

	/// <summary>
	/// どれだけ経過しているのかを返す
	/// </summary>
	/// <param name="time1"></param>
	/// <param name="time2"></param>
	/// <returns></returns>
	/// hour above, "〜時間前"
	/// minute above, "〜分前"
	public static string GetTimeDiff(DateTime time1, DateTime time2)
	{
		// time1 is expected to be the later time. The tests use TimeSpan components, not totals: 1
		// day 5 hours shows 1 day, 5 hours 40 minutes shows 5 hours, and anything under an hour
		// shows minutes, 0 included.
		TimeSpan ts = time1.Subtract(time2);

        if(0 < ts.Days )
        {
			return string.Format(StringUtility.TIME_BETWEEN_DAY, ts.Days);
        }
		else if ( 0 < ts.Hours )
		{
			return string.Format(StringUtility.TIME_BETWEEN_HOUR, ts.Hours);
		}
		return string.Format(StringUtility.TIME_BETWEEN_MINUTE, ts.Minutes);
	}

	/// <summary>
	/// どれだけ経過しているのかを返す
	/// </summary>
	/// <param name="time1"></param>
	/// <param name="time2"></param>
	/// <returns></returns>
	/// minute above, "〜分前"
	/// second above, "〜秒前"
	public static string GetTimeDiffSec(DateTime time1, DateTime time2)
	{
		TimeSpan ts = time1.Subtract(time2);

		if(0 < ts.Days )
		{
			return string.Format(StringUtility.TIME_BETWEEN_DAY, ts.Days);
		}
		else if ( 0 < ts.Hours )
		{
			return string.Format(StringUtility.TIME_BETWEEN_HOUR, ts.Hours);
		}
		else if ( 0 < ts.Minutes )
		{
			return string.Format(StringUtility.TIME_BETWEEN_MINUTE, ts.Minutes);
		}
		// Seconds are shown plus one, so a 30-second span shows 31 and a span under one second
		// shows 1, never 0.
		return string.Format(StringUtility.TIME_BETWEEN_SECOND, (ts.Seconds + 1));
	}

	public static string GetTimeLeft(DateTime limit)
	{
		DateTime now = WWWManager.Instance.Now;
		// Measures from WWWManager.Instance.Now to limit. A limit already past gives negative
		// components, which fail every test and reach the seconds branch.
		return GetTimeDiffSec(limit, now);
	}

	/// <summary>
	/// 現在の日時から指定した日時を引いて、ラベル文字列を作成する
	/// 10桁目～11桁目：YYの値から2000を引いたもの
	/// 8桁目～9桁目：MMの値
	/// 6桁目～7桁目：DDの値
	/// 4桁目～5桁目：hhの値
	/// 2桁目～3桁目：mmの値
	/// 0桁目～1桁目：ssの値
	/// </summary>
	/// <param name="accessedAt"></param>
	/// <returns></returns>
	public static string GetAccessedAtLabel(long accessedAt)
	{
		// Peels two decimal digits at a time from the right (ss, mm, hh, dd, MM) and adds 2000 to
		// the remainder for the year. Parts out of range make the DateTime constructor throw.
		int ss = (int)(accessedAt % 100);
		accessedAt /= 100;
		int mm = (int)(accessedAt % 100);
		accessedAt /= 100;
		int hh = (int)(accessedAt % 100);
		accessedAt /= 100;
		int dd = (int)(accessedAt % 100);
		accessedAt /= 100;
		int MM = (int)(accessedAt % 100);
		accessedAt /= 100;
		int YY = (int)(2000 + accessedAt);

		DateTime target = new DateTime(YY, MM, dd, hh, mm, ss);
		DateTime now = WWWManager.Instance.Now;

		// Elapsed time from WWWManager's Now back to the access time, with the "ago" text
		// appended.
		return GetTimeDiff(now, target) + StringUtility.TIME_AGO;
	}

	/// <summary>
	/// YYMMDDhhmmssをDateTime型に変換する。
	/// </summary>
	/// <param name="date"></param>
	/// <returns></returns>
	public static DateTime ParseDate(long date)
	{
		// Same digit split as GetAccessedAtLabel; a two-digit year 0 to 99 maps to 2000 to 2099.
		int ss = (int)(date % 100);
		date /= 100;
		int mm = (int)(date % 100);
		date /= 100;
		int hh = (int)(date % 100);
		date /= 100;
		int dd = (int)(date % 100);
		date /= 100;
		int MM = (int)(date % 100);
		date /= 100;
		int YY = (int)(2000 + date);

		return new DateTime(YY, MM, dd, hh, mm, ss);
	}

	public static DateTime ParseDate(string date)
	{
		// long.Parse throws FormatException on non-digit text and OverflowException on too many
		// digits.
		return ParseDate(long.Parse(date));
	}

	public static string ParseDate(DateTime date)
	{
		// Builds the same digit layout in reverse, then appends three millisecond digits after the
		// seconds, so the text is YYMMDDhhmmssfff.
		long longDate = 0;
		longDate = date.Year - 2000;
		longDate *= 100;
		longDate += date.Month;
		longDate *= 100;
		longDate += date.Day;
		longDate *= 100;
		longDate += date.Hour;
		longDate *= 100;
		longDate += date.Minute;
		longDate *= 100;
		longDate += date.Second;
		longDate *= 1000;
		longDate += date.Millisecond;
		
		return longDate.ToString();
	}

	// 規定の曜日かどうか
	public static bool IsTargetWeek(Week _week)
	{
		// 整数型に直す
		int week = (int)_week;

		// 祝日は使わないので除く
		if ((week & (int)Week.R1) > 0)
		{
			// The XOR runs only after the bit is confirmed set, so it acts as a clear.
			week ^= (int)Week.R1;
		}
		if ((week & (int)Week.R2) > 0)
		{
			week ^= (int)Week.R2;
		}
		if ((week & (int)Week.R3) > 0)
		{
			week ^= (int)Week.R3;
		}
		if ((week & (int)Week.R4) > 0)
		{
			week ^= (int)Week.R4;
		}
		if ((week & (int)Week.R5) > 0)
		{
			week ^= (int)Week.R5;
		}
		// 曜日指定がなければ、常に有効と言う
		if (week == (int)Week.All)
		{
			return true;
		}

		// 現時点での曜日を整数型にして、指定した曜日と一致するかを計算する
		DayOfWeek curWeek = WWWManager.Instance.Now.DayOfWeek;

		// DayOfWeek counts from Sunday (0) but Week from Monday (bit 0), so Sunday takes bit 6.
		if ((week & (0x1 << (((int)curWeek + 6) % 7))) > 0)
		{
			// For example, on a Wednesday DayOfWeek is 3 and (3 + 6) % 7 = 2 selects Week.Wed, so
			// a mask of Mon | Wed reaches this line.
			return true;
		}

		return false;
	}

	public static bool IsTargetGuerrilla(Week dwDay)
	{
		// Active when the current time falls inside any of today's windows for the user's group.
		// Each schedule entry is a start hour, and the window lasts the rule's hours: start
		// inclusive, end exclusive. No rule returns false.
		GRuleModel guerrillaRule = GetGRule(dwDay);
		if (guerrillaRule == null)
		{
			return false;
		}

		// 展開時間帯
		int[] schedule = GetGuerrillaSchedules(UserManager.Instance.UserGroup, guerrillaRule);

		// 現在時刻を取得
		DateTime nowTime = WWWManager.Instance.Now;

		// UserGroup must be 0 to 4, or the schedule is null and Length throws. Start hour plus
		// hours must stay below 24, because DateTime rejects hour 24 and above, so a window cannot
		// cross midnight.
		for (int i = 0; i < schedule.Length; i++)
		{
			DateTime begin = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, schedule[i], 0, 0);
			DateTime end = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, schedule[i] + guerrillaRule.hours, 0, 0);
			if (begin <= nowTime && nowTime < end)
			{
				return true;
			}
		}

		return false;
	}

	public static DateTime GetGuerrillaEndTime(Week dwDay)
	{
		// Same window search as IsTargetGuerrilla, but it returns the end of the active window.
		// With no rule or no active window it returns the current WWWManager time.
		GRuleModel guerrillaRule = GetGRule(dwDay);
		if (guerrillaRule == null)
		{
			return WWWManager.Instance.Now;
		}

		// 展開時間帯
		int[] schedule = GetGuerrillaSchedules(UserManager.Instance.UserGroup, guerrillaRule);
		DateTime nowTime = WWWManager.Instance.Now;

		for (int i = 0; i < schedule.Length; i++)
		{
			DateTime begin = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, schedule[i], 0, 0);
			DateTime end = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, schedule[i] + guerrillaRule.hours, 0, 0);
			if (begin <= nowTime && nowTime < end)
			{
				return end;
			}
		}
		return WWWManager.Instance.Now;
	}

	private static GRuleModel GetGRule(Week dwDay)
	{
		// Only the R1 to R5 bits select a rule, checked in that order, so a mask with several R
		// bits uses the lowest. Weekday bits are ignored; no R bit, or a null GRuleModels list,
		// gives null.
		if (UserManager.Instance.GRuleModels == null)
			return null;

		GRuleModel retModel = null;

		if ((dwDay & Week.R1) > 0)
			return GetGRuleModel(Week.R1);

		if ((dwDay & Week.R2) > 0)
			return GetGRuleModel(Week.R2);

		if ((dwDay & Week.R3) > 0)
			return GetGRuleModel(Week.R3);

		if ((dwDay & Week.R4) > 0)
			return GetGRuleModel(Week.R4);

		if ((dwDay & Week.R5) > 0)
			return GetGRuleModel(Week.R5);

		return retModel;
	}

	private static GRuleModel GetGRuleModel(Week dwDay)
	{
		// Returns the first model whose gid equals the single R flag, or null if none matches.
		foreach (GRuleModel model in UserManager.Instance.GRuleModels)
		{
			if (model.gid == dwDay)
				return model;
		}

		return null;
	}

	private static int[] GetGuerrillaSchedules(int uGroup, GRuleModel ruleModel)
	{
		// Maps user group 0 to 4 onto schedules S1 to S5; any other group, or a null rule, gives
		// null.
		if (ruleModel == null) { return null; }
		if (uGroup == 0) { return ruleModel.schedule.S1; }
		if (uGroup == 1) { return ruleModel.schedule.S2; }
		if (uGroup == 2) { return ruleModel.schedule.S3; }
		if (uGroup == 3) { return ruleModel.schedule.S4; }
		if (uGroup == 4) { return ruleModel.schedule.S5; }

		return null;
	}

	/// <summary>
	/// 開始日時（beginAt）～終了日時(endAt)の間に、現在日時（now）があるかを判定
	/// </summary>
	/// <param name="beginAt"></param>
	/// <param name="endAt"></param>
	/// <returns></returns>
	public static bool IsInPeriod(string beginAt, string endAt, DateTime now)
	{
		// 判定に使う現在日時をフォーマットを合わせて用意
		long nowLdate = now.Ticks;

		// 開始日時と現在日時を比較
		if (!string.IsNullOrEmpty(beginAt))
		{
			// An empty beginAt means no lower bound; the start instant itself counts as inside.
			// Both strings are parsed as YYMMDDhhmmss.
			DateTime beginDate = GameUtility.ParseDate(beginAt);
			if (nowLdate < beginDate.Ticks)
			{
				return false;
			}
		}

		// 開始日時と終了日時の間に現在日時があるかを判定
		if (string.IsNullOrEmpty(endAt))
		{
			// An empty endAt means no upper bound.
			return true;
		}

		DateTime endDate = GameUtility.ParseDate(endAt);
		// The end instant itself counts as outside the period.
		return nowLdate < endDate.Ticks;
	}

    public static void CopyToClipBoard(string text)
    {
	}

    /// <summary>
    /// 指定したGameObject配下の全てのGameObject（とその子）のLayerを、
    /// 指定したレイヤーに変更する
    /// プログラム中で指定するレイヤーに変更する時に使用すると良い
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="layerName"></param>
    public static void ChangeLayersRecursively(GameObject obj, string layerName)
	{
		// Passing true includes inactive objects, and the result contains obj itself, so the
		// root's layer changes too.
		var transforms = obj.GetComponentsInChildren<Transform>(true);
		foreach (var transform in transforms)
		{
		    // NameToLayer returns -1 for a name that is not defined.
		    transform.gameObject.layer = LayerMask.NameToLayer(layerName);
		}
	}
    /// <summary>
    /// 指定したGameObject配下の全てのGameObject（とその子）のLayerを、
    /// 指定したレイヤーに変更する
    /// プログラム中で指定するレイヤーに変更する時に使用すると良い
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="layer"></param>
    //メニューにあるLayerを変更するツールで設定したLayerを変更する際は使用しない
    public static void ChangeLayersRecursively(GameObject obj, int layer)
	{
		// Same walk as the string overload, assigning the numeric layer as given.
		var transforms = obj.GetComponentsInChildren<Transform>(true);
		foreach (var transform in transforms)
		{
			transform.gameObject.layer = layer;
		}
	}

    /// <summary>
	/// 不適切なワードかを判定 
    /// </summary>
    /// <returns></returns>
    public static bool IsNgWord(string name)
    {
        // Exact, case-sensitive match of the whole name against each listed word; a name that
        // contains a listed word among other characters returns false.
        foreach (string item in NgWord.NG_WORDS)
        {
            if (name == item)
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// ユーザーIDをエンコード
	/// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
	public static int UserIdEncode(int userId)
	{
		// Reorders the decimal digits of a nine-digit id d8..d0 into d8 d5 d3 d2 d6 d1 d0 d4 d7,
		// so 123456789 becomes 146738952. Any digits above d8 stay in front with it.
		int ret = userId/100000000;
		ret *= 10; ret += userId/100000   %10;
		ret *= 100;ret += userId/100      %100;
		ret *= 10; ret += userId/1000000  %10;
		ret *= 100;ret += userId          %100;
		ret *= 10; ret += userId/10000    %10;
		ret *= 10; ret += userId/10000000 %10;

		return ret;
	}

	/// <summary>
	/// ユーザーIDをデコード
	/// </summary>
	/// <param name="scrabledUserId"></param>
	/// <returns></returns>
	public static int UserIdDecode(int scrabledUserId)
	{
		// Inverse of UserIdEncode: it takes the digits back in the order that rebuilds d8..d0, so
		// 146738952 returns 123456789.
		int ret = scrabledUserId/100000000;
		ret *= 10; ret += scrabledUserId       %10;
		ret *= 10; ret += scrabledUserId/10000 %10;
		ret *= 10; ret += scrabledUserId/10000000 %10;
		ret *= 10; ret += scrabledUserId/10    %10;
		ret *= 100;ret += scrabledUserId/100000%100;
		ret *= 100;ret += scrabledUserId/100   %100;
		
		return ret;
	}

	public static bool IsValidUserIdString(string userIdStr)
	{
		if (string.IsNullOrEmpty(userIdStr))
		{
			return false;
		}

		// Only the length is checked; the text need not be numeric.
		return userIdStr.Length == 9;
	}

	public static bool IsValidMdCodeString(string mdCodeStr)
	{
		if (string.IsNullOrEmpty(mdCodeStr))
		{
			return false;
		}

		// Only the length is checked, as in IsValidUserIdString.
		return mdCodeStr.Length == 10;
	}

	#region *** 引き継ぎ用データ作成 ***
	/// <summary>
	/// 引き継ぎ用JSONデータを作成
	/// </summary>
	/// <returns></returns>
	public static string ExportTransferBackup()
	{
		// Gathers decks, favorites, NEW marks, read mail ids and the extended tutorial flags into
		// one model and serializes it to JSON. Each empty list is replaced by a single 0, so no
		// array is ever empty, and ImportTransferBackup reads that lone 0 as empty.
		TransferBackupModelVer1 model = new TransferBackupModelVer1();

		/* デッキ情報 */
		// パック作成時点でデッキ情報が初期化されていない場合は、0を登録
		model.decks = SaveManager.Instance.LoadDecks();
		if (model.decks.Length == 0)
		{
			model.decks = new int[1];
			model.decks[0] = 0;
		}

		/* お気に入りユニット */
		// パック作成時点でお気に入りリストが初期化されていない場合は、0を登録
		model.favoriteUnits = SaveManager.Instance.LoadFavoriteUnit();
		if (model.favoriteUnits.Length == 0)
		{
			model.favoriteUnits = new int[1];
			model.favoriteUnits[0] = 0;
		}

		/* NEW！マーク */
		// パック作成時点で「NEW!」マーク情報が初期化されていない場合は、0を登録
		model.newUnits = SaveManager.Instance.LoadNewUnit();
		if (model.newUnits.Length == 0)
		{
			model.newUnits = new int[1];
			model.newUnits[0] = 0;
		}

		/* 既読メール */
		// パック作成時点で既読メールリストが初期化されていない場合は、0を登録
		List<int> readMailList = new List<int>();
		// Exports only the mails MenuManager currently holds and marks as read, using their
		// dictionary keys.
		foreach (KeyValuePair<int, MailModel> kvp in MenuManager.Instance.Mails)
		{
			if (kvp.Value.hasRead)
			{
				readMailList.Add(kvp.Key);
			}
		}
		model.readMails = readMailList.ToArray();
		if (model.readMails.Length == 0)
		{
			model.readMails = new int[1];
			model.readMails[0] = 0;
		}

		/* チュートリアル終了フラグ */
		int readFlag = SaveManager.Instance.LoadExtTutorialFlag();
		model.extTutorialFlag = readFlag;

		// Json化
		string jsonData = JSONSerializer.Serialize<TransferBackupModelVer1>(model);
		return jsonData;
	}
	#endregion // 引き継ぎ用データ作成系
	#region *** 引き継ぎ用データセット ***
	/// <summary>
	/// 引き継ぎ用JSONデータをセット
	/// </summary>
	/// <param name="model"></param>
	public static void ImportTransferBackup(MoveDeviceResultModel model)
	{
		// A null result, or an mCv of 0 or less, leaves saved data untouched.
		if (model == null) { return; }

		if (0 < model.mCv)
		{
			TransferBackupModelVer1 backupModel = JSONSerializer.Deserialize<TransferBackupModelVer1>(model.mData);

			// All save data is deleted only after deserialization succeeds, so an unreadable
			// payload leaves existing data as it was. Decks are written back even when they hold
			// only the 0 placeholder.
			if (backupModel != null)
			{
				// 引き継ぎを行う場合は、引き継ぎ前に全てのSAVEデータをクリア
				SaveManager.Instance.DeleteAllData();

				/* デッキ情報 */
				SaveManager.Instance.SaveDecks(backupModel.decks);

				/* お気に入りユニット */
				if (1 < backupModel.favoriteUnits.Length || backupModel.favoriteUnits[0] != 0)
				{
					// Skipped for the lone 0 placeholder written by ExportTransferBackup. These
					// checks read element 0, so each array needs at least one element, which the
					// export guarantees.
					SaveManager.Instance.SaveFavoriteUnit(backupModel.favoriteUnits);
				}

				/* NEW!マーク */
				if (1 < backupModel.newUnits.Length || backupModel.newUnits[0] != 0)
				{
					SaveManager.Instance.SaveNewUnit(backupModel.newUnits);
				}

				/* 既読メール */
				if (1 < backupModel.readMails.Length || backupModel.readMails[0] != 0)
				{
					SaveManager.Instance.SaveReadMail(new List<int>(backupModel.readMails));
				}

				/* チュートリアル終了フラグ */
				SaveManager.Instance.SaveExtTutorialFlag(backupModel.extTutorialFlag);
			}
		}
	}
	#endregion // 引き継ぎ用データセット系
}
