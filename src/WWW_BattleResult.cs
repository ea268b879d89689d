using UnityEngine;

public sealed class WWWBattleResultModel : WWWModel
{
	public BattleResultModel vals;
}

/// <summary>
/// upBP holds four values: buff value, count, first time (0) or current (-1), and next chapter (-1
/// if none).
/// </summary>
public sealed class BattleResultModel
{
	public long bGid;
	public int bonusFlg;	//0:ボーナスなし	1:ボーナスあり
	public int upPoint; //貢物獲得ポイント
	public int upBPoint;	//竜神ポイント
	public int upClv;	//挑戦ポイント増減
	public int[] upBP;	//ボーナスバフ獲得　[バフ値,回数,if:初回(0) else:現状値(-1), nextstep(-1):なし else:次の外道攻防chapter ]
	public int point;	//貢物ポイント
	public int avblBPoint;	//使用可能竜神ポイント
	public int rgeBPoint;	//総獲得竜神ポイント
	public int bClass; //新しいクラス
}
