/*
 * Request and response payloads for an evolution call; the response pairs the coin amount with an
 * AddUnitModel for the resulting unit.
 */
using UnityEngine;

public class EvolutionRequestParams
{
	public int baseUid;				//進化対象のユニット
	public int[] materialUids;		//素材として消えるユニット達
	public int resultUnitId;		//ユニットマスタれ引くのID、追加のユニットのIDへ
}

public class WWWEvolutionResultModel : WWWModel
{
	public EvolutionResultModel vals;
}

public class EvolutionResultModel
{
	public long coin;	//つかったコイン
	public AddUnitModel unit;
}
