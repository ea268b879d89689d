/*
 * Base class for skills that act on a grid of field cells. Build gives the skill its master model.
 * Start finds the unit root and the owning unit, creates the distance queues and works out which
 * side the skill targets. Play stores the finish callback and resets the per-run cell flags and
 * queues. PlayAction then looks up the caster's cell and calls one overridable handler per set bit
 * of the model's range, mirroring left and right for enemy units; subclasses do their work in
 * those handlers and call Finish to report back.
 */
using UnityEngine;
using System;
using System.Collections;

using SkillKind = Skill.SkillKind;
using SkillType = Skill.SkillType;

/// <summary>
/// スキル制御コントローラー
/// </summary>
public abstract class SkillController : MonoBehaviour
{
    public delegate void SkillHandler();
    protected delegate void SkillActionHandler(int col, int row);

    /// <summary>
    /// スキルマスター
    /// </summary>
    protected SkillMasterModel model;
    
    /// <summary>
    /// スキル所有者
    /// </summary>
    protected UnitController unit;

    /// <summary>
    /// ユニット管理オブジェクト
    /// </summary>
    protected UnitRootController unitRoot;
    
    /// <summary>
    /// 検査中の場所フラグ
    /// </summary>
    protected bool[,] checkFlg;

    /// <summary>
    /// 攻撃対象をキューに一時的に格納
    /// 距離で分けられているので順序は反映される
    /// </summary>
    protected Queue[] queLayer;
    
    /// <summary>
    /// 目標
    /// </summary>
    protected GameUtility.UnitStand targetStand;
    
    /// <summary>
    /// 検査終了のデリゲート
    /// </summary>
    private SkillHandler finished;
    
    /// <summary>
    /// はんいをしでするなら true
    /// </summary>
    protected bool isAllAction;
    
    public SkillType Type {
        get { return this.model.type; }
    }
    
    public SkillKind Kind {
        get { return this.model.kind; }
    }
    
    public int MaxSkillPoint {
        get { return this.model.rqPoint; }
    }
    
    public int Range {
        get { return this.model.rge; }
    }
    
    public string Name {
        get { return this.model.name; }
    }
    
    /// <summary>
    /// 検査の終了
    /// </summary>
    protected void Finish() {
        // The callback is not cleared, so each call to Finish invokes it again until the next Play
        // replaces it.
        if (this.finished != null) {
            this.finished ();
        }
    }
    
    /// <summary>
    /// 値とかの準備
    /// </summary>
    protected virtual void Start() {
        // UnitRoot 取得
        if (this.unitRoot == null) {
            // Walks up from this object through its parents to the first one that carries a
            // UnitRootController; if none does, unitRoot stays null.
            Transform p = this.transform;
            while (p != null && p.GetComponent<UnitRootController> () == null) {
                p = p.parent;
            }
            if (p != null && p.GetComponent<UnitRootController>() != null) {
                this.unitRoot = p.GetComponent<UnitRootController> ();
            }
        }
        
        // The owning unit has to be on the same GameObject, since Play and PlayAction read it.
        this.unit = this.gameObject.GetComponent<UnitController> ();
        
        // キューをつくるんだよ
        int len = Mathf.Max (GameUtility.FIELD_COL, GameUtility.FIELD_ROW);
        // Sized by the longer field side, so each distance a handler can reach has its own queue.
        this.queLayer = new Queue[len];
        for (int i = 0; i < len; i++) {
            this.queLayer[i] = new Queue ();
        }
        
        // 目標設定
        bool[] attackMap = new bool[] {
            false,
            true,
            true,
            false
        };
        
        // SKind indexes the map, so it has to be 0 to 3. Kinds 1 and 2 give true, which targets
        // Player for a player unit; the flip below makes them target Enemy for an enemy unit, so
        // they always hit the caster's own side. Kinds 0 and 3 target the opposite side: a player
        // kind-0 skill targets Enemy.
        bool atkFlg = attackMap[(int)this.unit.SKind];
        
        // 反転させるためのやつ
        atkFlg = this.unit.Stand == GameUtility.UnitStand.Player ? atkFlg : !atkFlg;
        
        this.targetStand = atkFlg ? GameUtility.UnitStand.Player : GameUtility.UnitStand.Enemy;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected virtual void Update () {
    
    }
    
    /// <summary>
    /// ためし！
    /// </summary>
    /// <param name="model">スキルマスター</param>
    public void Build(SkillMasterModel model) {
        // Has to come before Play and before the properties are read, because all of them use
        // model.
        this.model = model;
    }
    
    /// <summary>
    /// 再生
    /// </summary>
    /// <param name="m">終了後に送るデリゲート</param>
    public virtual void Play(SkillHandler m) {
        this.finished = m;
        // Cleared on every run, so only an AllAction that calls its base sets it for this run.
        this.isAllAction = false;
        
        // フィールド分の配列を作る
        this.checkFlg = new bool[GameUtility.FIELD_COL, GameUtility.FIELD_ROW];
        
        // 検査前にキューをクリアしておく
        foreach (Queue que in this.queLayer) {
            // queLayer is created in Start, so Play must not run before Start.
            que.Clear();
        }

        if (this.unit.Stand == GameUtility.UnitStand.Player) {
            // Records the skill type as used on the model of the caster's side.
            GamePlayManager.Instance.Player.SetUsedSkill(this.Type);
        } else {
            GamePlayManager.Instance.Enemy.SetUsedSkill(this.Type);
        }
    }
    
    /// <summary>
    /// スキルの再生を行う
    /// </summary>
    protected virtual void PlayAction() {
        // The caster's cell, passed unchanged to every handler.
        GameUtility.Number2 num = this.unitRoot.GetIndexFromUid (this.unit.Uid);
        
        // デリゲートのインスタンスを作っておく(横に長いので短くするため)
        SkillActionHandler[] actions = new SkillActionHandler[] {
            new SkillActionHandler(SelfAction),
            this.unit.Stand == GameUtility.UnitStand.Player ? new SkillActionHandler(TLAction) : new SkillActionHandler(TRAction),
            new SkillActionHandler(TAction),
            this.unit.Stand == GameUtility.UnitStand.Player ? new SkillActionHandler(TRAction) : new SkillActionHandler(TLAction),
            this.unit.Stand == GameUtility.UnitStand.Player ? new SkillActionHandler(LAction) : new SkillActionHandler(RAction),
            this.unit.Stand == GameUtility.UnitStand.Player ? new SkillActionHandler(RAction) : new SkillActionHandler(LAction),
            this.unit.Stand == GameUtility.UnitStand.Player ? new SkillActionHandler(LBAction) : new SkillActionHandler(RBAction),
            new SkillActionHandler(BAction),
            this.unit.Stand == GameUtility.UnitStand.Player ? new SkillActionHandler(RBAction) : new SkillActionHandler(LBAction),
            new SkillActionHandler(VAction),
            new SkillActionHandler(HAction),
            this.unit.Stand == GameUtility.UnitStand.Player ? new SkillActionHandler(CLAction) : new SkillActionHandler(CRAction),
            this.unit.Stand == GameUtility.UnitStand.Player ? new SkillActionHandler(CRAction) : new SkillActionHandler(CLAction),
            new SkillActionHandler(AllAction)
        };
        
        // The array position is the range bit: bit 0 is self, then the eight neighbours, vertical,
        // horizontal, the two diagonals, and bit 13 for the whole field. For enemy units left and
        // right are swapped, so one range value faces the other way. Example: Range 6 (bits 1 and
        // 2) runs TLAction and TAction for a player, and TRAction and TAction for an enemy.
        int length = actions.Length;
        for (int i = 0; i < length; i++) {
            // 該当ビットに存在するデリゲートを呼び出し
            if ((this.Range & (1 << i)) > 0) {
                actions[i] (num.col, num.row);
            }
        }
    }

    /// <summary>
    /// 自分
    /// </summary>
    protected virtual void SelfAction(int col, int row) {
    
    }
    
    /// <summary>
    /// 左上
    /// </summary>
    protected virtual void TLAction(int col, int row) {
    
    }

    /// <summary>
    /// 上
    /// </summary>
    protected virtual void TAction(int col, int row) {
    
    }

    /// <summary>
    /// 右上
    /// </summary>
    protected virtual void TRAction(int col, int row) {
    
    }

    /// <summary>
    /// 左
    /// </summary>
    protected virtual void LAction(int col, int row) {
    
    }

    /// <summary>
    /// 右
    /// </summary>
    protected virtual void RAction(int col, int row) {
    
    }

    /// <summary>
    /// 左下
    /// </summary>
    protected virtual void LBAction(int col, int row) {
    
    }

    /// <summary>
    /// 下
    /// </summary>
    protected virtual void BAction(int col, int row) {
    
    }

    /// <summary>
    /// 右下
    /// </summary>
    protected virtual void RBAction(int col, int row) {
    
    }

    /// <summary>
    /// 縦全て
    /// </summary>
    protected virtual void VAction(int col, int row) {
    
    }

    /// <summary>
    /// 横全て
    /// </summary>
    protected virtual void HAction(int col, int row) {
    
    }

    /// <summary>
    /// 対角線
    /// 左↑から右↓
    /// </summary>
    protected virtual void CLAction(int col, int row) {
    
    }
    
    /// <summary>
    /// 対角線
    /// 右↑から左↓
    /// </summary>
    protected virtual void CRAction(int col, int row) {

    }

    /// <summary>
    /// 全体
    /// </summary>
    protected virtual void AllAction(int col, int row) {
        // Overrides that do not call this base leave isAllAction false for the run.
        this.isAllAction = true;
    }

}
