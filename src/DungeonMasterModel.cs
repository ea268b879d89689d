using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ダンジョンマスター.
/// </summary>
public class DungeonsModel
{
	public DungeonMasterModel[] t_dungeon; // 特闘用
	public DungeonMasterModel[] n_dungeon; // 平常用
	public DungeonMasterModel[] s_dungeon; // 特別用
	public DungeonMasterModel[] g_dungeon; // ギルド用
}

/// <summary>
/// ダンジョンマスター.
/// </summary>
public class DungeonMasterModel : MasterModel
{
	public int		id;			// ダンジョンid.
	public string	name;		// ダンジョン名.
	public int		nid;		// ダンジョンの連番.
	public int		dAttr;		// ドロップキャラの属性.
	public int		posX;		// マップ表示x座標.
	public int		posY;		// マップ表示y座標.
	public int		sId;		// AssetId.
	public int		turn;		// 行動ポイント.
	public GameUtility.Week	dwDay;		//ダンジョンオープン可能曜日.
	public string	beginAt;	// ダンジョン開始予約日.
	public string	endAt;		// ダンジョン終了予約日.
	public FloorMasterModel[]	floors;		// フロアデータ.

	private Hashtable floorTable;

	// アセットバンドルのダウンロード
	public int AssetBundleCount { get { return this.sId / 1000; } }
	/// <summary>
	/// Low three decimal digits of sId; with AssetBundleCount this splits e.g. sId 3017 into 3 and
	/// 17.
	/// </summary>
	public int ParseSId { get { return this.sId % 1000; } }
	public DateTime BeginAt { get { return GameUtility.ParseDate(this.beginAt); } }
	public DateTime EndAt { get { return GameUtility.ParseDate(this.endAt); } }

	/// <summary>
	/// True when any of the bits 128, 256, 512, 1024 or 2048 of dwDay is set, whatever the low day
	/// bits hold.
	/// </summary>
	public bool Guerrilla
	{
		get
		{
			if (((int)this.dwDay & 128) > 0)
			{ return true; }
			else if (((int)this.dwDay & 256) > 0)
			{ return true; }
			else if (((int)this.dwDay & 512) > 0)
			{ return true; }
			else if (((int)this.dwDay & 1024) > 0)
			{ return true; }
			else if (((int)this.dwDay & 2048) > 0)
			{ return true; }
			else
			{ return false; }
		}
	}


	/// <summary>
	/// Built once on first read from floors and then cached, so floors replaced later are not
	/// picked up; a null floors array throws here.
	/// </summary>
	public Hashtable FloorTable
	{
		get
		{
			if (this.floorTable == null)
			{
				this.floorTable = new Hashtable();
				foreach (FloorMasterModel floorMasterModel in this.floors)
				{
					// Keyed by boxed floor id; a duplicate id keeps the last floor in the array.
					this.floorTable[floorMasterModel.id] = floorMasterModel;
				}
				return this.floorTable;
			}
			else
			{
				return this.floorTable;
			}
		}
	}

	/// <summary>
	/// Returns null when no floor has this id, and the cast passes the null through.
	/// </summary>
	public FloorMasterModel GetFloor(int id)
	{
		return (FloorMasterModel)this.FloorTable[id];
	}
}

/// <summary>
/// フロアの詳細.
/// </summary>
public class FloorMasterModel : MasterModel
{
	public int		id;			// フロアid.
	public string	name;		// フロア名.
	public int		sta;		// 消費スタミナ.
	public int		nFid;		// フロアの連番.
	public int		areaCnt;	// エリア数.
	public AreaMasterModel[]		areas;		// エリアデータ.
	public int						slateMax;	// 石版最大枚数.
	public int						slateCnt;	// 石版ドロップ数.
	public int						slateProb;	// 石版ドロップ確率.
	public int						fItemProb;	// フィールドアイテムドロップ確率.
	public int						fItemFlg;	// フィールドアイテム出現フラグ.
	public int						fItemPos;	// フィールドアイテム出現パターン列挙.
	public FieldItemModel[]			fieldItems;	// フィールドアイテム情報.
	
	/// <summary>
	/// エリアデータの取得.
	/// </summary>
	public AreaMasterModel GetArea(int index)
	{
		// No bounds check; index must lie within areas.
		return this.areas[index];
	}
}

/// <summary>
/// エリアの詳細.
/// </summary>
public class AreaMasterModel
{
	public int		bgm;		// エリア中のbgm.
	public WaveManager.EnemyWaveDate.AI_TYPE	ai;			// エリア戦闘中のモンスター同士のAI傾向.
	public int		turn;		// モンスターAPIで使用する移動先の配列要素数.
	public FieldObjModel		objects;	// エリアのフィールドオブジェクト.
	public EnemyModel[]			units;		// エリア内に存在する敵情報.
}

/// <summary>
/// エネミーの詳細.
/// </summary>
public class EnemyModel
{
	public int id;			// ダンジョンに出現する敵モンスターID.
	public int lv;			// 敵モンスターのレベル.
	public int slv;			// 敵モンスターのスーパー覚醒レベル.

	public int pos;			// エリアと自分の座標から求められる敵の座標.

	public int sub1Attr = 0;// 変身前の属性.
	public int sub2Attr = 0;// 変身後の属性.
	public int award;		// 討伐ボーナス.
	public AwardType aType;	// 討伐ボーナス種別.
	public int num;			// 討伐ボーナスの物の数.
}

/// <summary>
/// フィールドアイテムの詳細.
/// </summary>
public class FieldItemModel
{
	public int	fItemId;	// フィールドアイテムID.
	public int	fItemProb;	// フィールドアイテム出現確率.
}

/// <summary>
/// フィールドオブジェクトの詳細.
/// </summary>
public class FieldObjModel
{
	public GameUtility.FieldObject	objId;		// フィールドオブジェクト種別.
	public int			min;		// 最小出現数.
	public int			max;		// 最大出現数.
	public int			pos;		// エリアの場所列挙.
}
