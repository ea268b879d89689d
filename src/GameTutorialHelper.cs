/*
 * Runs the battle tutorial as chains of dialogs, where each dialog's close callback starts the
 * next highlight or explanation, so steps advance only as the player dismisses them. StartCheck
 * reads GamePlayManager's tutorial state and picks a chain, and the public Explain methods are
 * entry points for later battle events. Steps call back into the IGameTutorial bound at Build to
 * pause or resume play, pop units and attach or detach arrows. Some steps write a new tutorial
 * state when their dialog closes.
 */
using UnityEngine;

public class GameTutorialHelper : MonoBehaviour 
{
	private IGameTutorial gameMain;

	void SetUp(IGameTutorial _gameMain)
	{
		this.gameMain = _gameMain;
	}

	/// <summary>
	/// Returns null without adding a component when IsPlayTutorial is false, so each caller must
	/// check the result before calling StartCheck or an Explain method.
	/// </summary>
	public static GameTutorialHelper Build(IGameTutorial _gameMain, GameObject attachObj)
	{
		// チュートリアルを見ていない場合は返さない
		if (!GameManager.Instance.IsPlayTutorial) return null;

		var newObj = attachObj.AddComponent<GameTutorialHelper>();
		newObj.SetUp(_gameMain);
		
		return newObj;
	}


	/// <summary>
	/// Does nothing for states with no branch, and runs only one branch per call. In PlayerTurn1 it
	/// picks the first-battle chain when FloorId equals 2000001 and the skill chain otherwise.
	/// </summary>
	public void StartCheck()
	{
		if(GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.PlayerTurn1) {
			// 一番最初のバトル
			if (GamePlayManager.Instance.FloorId == 2000001) {
				DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_1_1,GameUtility.TutorialPosition.GameLower,()=>{
					ExplainPlayerUnit();
				});
			}
			// 2回目のバトル
			else {
				DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_2_1_1,GameUtility.TutorialPosition.GameLower,()=>{
					this.ExplainSkill01();
				});
			}
		}
		else if(GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.EnemyTurn1) {
			// 敵ターン終了直後
			gameMain.PlayOnStop();
			// Play was stopped just above, so the battle waits while this dialog is open, and
			// closing it resumes play.
			DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_2_1,GameUtility.TutorialPosition.GameLower,()=>{
				gameMain.PlayOnPlay();
			});
		}
		else if(GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.Turn2) {
			// 2ターン目の始まり
			gameMain.PlayPopLeaderUnit(GameUtility.UnitStand.Player);
			DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_3_1,GameUtility.TutorialPosition.GameLower,()=>{
				// The state moves to PlayerTurn2 only when the dialog closes, so a StartCheck made
				// while it is open still sees Turn2.
				GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.PlayerTurn2;
			});
		}
		else if(GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.AreaMove1) {
			// 次のエリアへ進む直後
			DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_4_1,GameUtility.TutorialPosition.GameLower,()=>{
				gameMain.AttachDoubleTap();
			});
		}
		else if(GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.AreaBoss1) {
			// ボス戦フォールド開始
			DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_5_1,GameUtility.TutorialPosition.GameLower,()=>{
				GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.Finish1;
			});
		}
		else if(GamePlayManager.Instance.Tutorial == GamePlayManager.TutorialState.AreaBoss2) {
			// 色相環説明
			DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_2_2_1,GameUtility.TutorialPosition.GameLower,()=>{
				// The three dialogs are strictly nested: the attribute explanation opens only
				// after the first dialog closes, and Finish2 is set only after the last one
				// closes.
				DialogManager.Instance.ShowExplainAttrDialog(()=>{
					DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_2_2_2,GameUtility.TutorialPosition.GameLower,()=>{
						GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.Finish2;
					});
				});
			});
		}
	}

	/// <summary>
	/// Starts the first-battle chain that runs through the Hp, enemy, arrow and two move steps.
	/// Each step starts its highlight, and its dialog's close callback stops that highlight before
	/// calling the next step.
	/// </summary>
	void ExplainPlayerUnit()
	{
		// プレイヤーキャラについて説明
		gameMain.PlayPopUnits(GameUtility.UnitStand.Player);
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_1_2,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.StopPopUnits();
			this.ExplainPlayerUnitHp();
		});
	}

	void ExplainPlayerUnitHp()
	{
		// プレイヤーキャラのHPについて説明
		gameMain.AttachPlayerHpArrow();
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_1_3,GameUtility.TutorialPosition.GameLower,()=>{
			// 矢印モデルを一度非表示にする
			gameMain.DetachTutorialArrow();
			this.ExplainEnemyUnit();
		});
	}

	void ExplainEnemyUnit()
	{
		// 敵キャラについて説明
		gameMain.PlayPopUnits(GameUtility.UnitStand.Enemy);
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_1_4,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.StopPopUnits();
			this.ExplainArrowUnit();
		});
	}

	void ExplainArrowUnit()
	{
		// ゲームボタンを説明
		gameMain.PlayPumpArrow();
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_1_5,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.StopPumpArrow();
			this.ExplainMovePlayerUnit01();
		});
	}

	void ExplainMovePlayerUnit01()
	{
		// 矢印表示してボタン押して移動開始
		gameMain.PlayPopUnit(1,3);
		// These move ranges stay shown through the next step and are cleared only by HideMoveRange
		// when that step's dialog closes.
		gameMain.ShowMoveRange(0,2,GameUtility.UnitStand.Player);
		gameMain.ShowMoveRange(1,2,GameUtility.UnitStand.Player);
		gameMain.ShowMoveRange(2,2,GameUtility.UnitStand.Player);
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_1_6_1,GameUtility.TutorialPosition.GameLower,()=>{
			this.ExplainMovePlayerUnit02();
		});
	}

	void ExplainMovePlayerUnit02()
	{
		// 矢印表示してマスタップ説明
		gameMain.AttachFieldArrow(1,2);
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_1_6_2,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.DetachTutorialArrow();
			gameMain.HideMoveRange();
			// Ends the first-battle chain by writing PlayerTurn1 after the arrow and the move
			// ranges are removed.
			GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.PlayerTurn1;
		});
	}

	public void ExplainMoveEnemyUnit()
	{
		// 敵ターン終了直後
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_2_2,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.PlayOnPlay();
		});
	}

	public void ExplainAttackPlayerUnit(UnitController deadUnit)
	{
		// 敵を攻撃して敵が死ぬ
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_3_2,GameUtility.TutorialPosition.GameLower,()=>{
			// The death animation waits until the dialog is closed.
			deadUnit.PlayDead();
		});
	}

	public void ExplainNextArea01()
	{
		// 自動で次のエリアへ移動する
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_3_3,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.PlayOnPlay();
		});
	}

	public void ExplainFreeBattle01()
	{
		// 自由バトル
		GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.EnemyTurn2;
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_1_4_2,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.PlayOnPlay();
		});
	}

	void ExplainSkill01()
	{
		// 矢印を表示してゲームボタンを説明
		gameMain.AttachSkillReadyArrow();
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_2_1_2,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.DetachTutorialArrow();
			gameMain.AttachSkillLeaderArrow();
			// Swaps the skill-ready arrow for the leader-skill arrow and enters SkillReady.
			// ExplainSkillFinish is the separate entry point that resumes play afterwards.
			GamePlayManager.Instance.Tutorial = GamePlayManager.TutorialState.SkillReady;
		});
	}

	public void ExplainSkillFinish()
	{
		// スキル終了後
		DialogManager.Instance.ShowTutorialDialog(StringUtility.TUTORIAL_BATTLE_2_1_4,GameUtility.TutorialPosition.GameLower,()=>{
			gameMain.PlayOnPlay();
		});
	}

}
