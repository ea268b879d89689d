/// <summary>
/// リーダースキルのDataクラス
/// </summary>
public class LeaderSkill {
	/// <summary>
	/// リーダースキルのタイプ.
	/// </summary>
	public enum LeaderSkillType{
		Dynamic, //動的
		Static,  //静的
	}

	/// <summary>
	/// リーダースキルのディフェンダ-.
	/// </summary>
	public enum LeaderSkillTarget{
		/// <summary>
		/// All is 0 and each attribute is a separate bit, so targets can be ORed together and All
		/// sets no bit.
		/// </summary>
		All,
		AttrFire=0x01,
		AttrWater=0x02,
		AttrWood=0x04,
		AttrHoly=0x08,
		AttrDark=0x10,
	}
}
