/// <summary>
/// Wave manager.
/// 敵ウェーブの定義
/// </summary>
public class WaveManager
{
	public class EnemyWaveDate
	{
		/// <summary>
		/// The area's AI, sent by the server as a number (AreaMasterModel.ai). GameAIController.Build
		/// indexes its builders by it, so the order is LEADER, COMBO, NORMAL, EASY, LARGE.
		/// </summary>
		public enum AI_TYPE
		{
			Leader,
			Combo,
			Normal,
			Easy,
			Large,
		}

		public enum AI_LEVEL
		{
		}
	}
}
