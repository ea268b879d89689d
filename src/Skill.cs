/// <summary>
/// スキルのデータクラス
/// </summary>
public class Skill {
	public enum SkillType{
		Chain, //チェインコンボスキル
		Soon,  //即効性スキル
		/// <summary>
		/// Num is the count of real types and is meant for sizing or loops, not as a skill type.
		/// </summary>
		Num,	//最大数
	}

	public enum SkillKind{
		Atk,     //攻撃(atk)
		Recovery,//回復(hp)
		BuffUp,  //バフ(up)
		BuffDown,//デバフ(down)
		//(def)は無し
	}
}
