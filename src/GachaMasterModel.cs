using System;

/// <summary>
/// ガチャマスター.
/// </summary>
[Serializable]
public class WWWGachaModel : WWWModel
{
	public GachasModel vals;
}

/// <summary>
/// ガチャマスター.
/// </summary>
[Serializable]
public class GachasModel
{
	/// <summary>
	/// Normal and special draws share GachaMasterModel fields and differ only by which array they
	/// arrive in.
	/// </summary>
	public NormalGachaMasterModel[] n_gacha;
	public SpecialGachaMasterModel[] s_gacha;
}

/// <summary>
/// ガチャ.
/// </summary>
[Serializable]
public class GachaMasterModel : MasterModel
{
	public int	id;
	public int	cost;
}

/// <summary>
/// ガチャ.
/// </summary>
[Serializable]
public class NormalGachaMasterModel : GachaMasterModel
{
}

/// <summary>
/// ガチャ.
/// </summary>
[Serializable]
public class SpecialGachaMasterModel : GachaMasterModel
{
}
