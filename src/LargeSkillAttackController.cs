/*
 * Carries out a damaging area skill for a caster that fills a 2×2 block of the field. The base
 * class's PlayAction calls the direction handlers chosen by the skill's range bits, and each
 * handler passes cells to PushQueue. PushQueue skips off-field, already-checked, self, dead and
 * non-target cells, and queues the rest by distance in queLayer. AttackAction then drains the
 * layers, starting each non-empty layer 0.2 s after the previous one, and AttackExec turns each
 * entry into timed hits, a knockback attack, or an effect on an empty cell.
 */
using UnityEngine;
using System;
using System.Collections;

public class LargeSkillAttackController : SkillController
{
    /// <summary>
    /// One queued target cell. defender is null for an empty cell, which still gets a hit effect;
    /// index is the unit root's index for the cell, raised by one for a large unit.
    /// </summary>
    struct StDefData {
        public UnitController defender;
        public GameUtility.MoveDir dir;
        public int col;
        public int row;
        public int index;
        public StDefData(UnitController unit, GameUtility.MoveDir dir, int col, int row, int index) {
            this.defender = unit;
            this.dir = dir;
            this.col = col;
            this.row = row;
            this.index = index;
        }
    }
    
    private static string TAG = "LSkillAttackController";
    /// <summary>
    /// Wait before the first layer's hits, in seconds; each further non-empty layer adds 0.2 s.
    /// </summary>
    private float delayTime = 0.3f;
    
    /// <summary>
    /// Left empty so that all timing comes from the coroutines and Invoke calls below.
    /// </summary>
    protected override void Update () {
    
    }
    
    /// <summary>
    /// 再生
    /// </summary>
    /// <param name="m">M.</param>
    public override void Play(SkillHandler m) {
        // base.Play stores the finish callback, makes a fresh checkFlg grid and clears every queue
        // layer; this has to happen before PlayAction fills them.
        base.Play (m);

        this.unit.PlayLargeSkillAnimation(true);

        // Unlike the buff and recovery skills, targets are gathered at once; the delay comes from
        // AttackAction's per-layer start times instead.
        PlayAction ();
    }

    /// <summary>
    /// 検査
    /// </summary>
    protected override void PlayAction() {
        // Fills queLayer through the direction handlers; AttackAction has to come after, as it
        // only reads what has been queued.
        base.PlayAction ();
        AttackAction ();
    }
    
    /// <summary>
    /// キューされた情報を元にダメージを与えていく
    /// </summary>
    private void AttackAction() {
        // lcnt counts non-empty layers, not distance, so gaps in distance add no delay. Example:
        // with layers 1 and 3 filled, layer 1 starts at 0.3 s, layer 3 at 0.5 s, and Finish runs
        // at 2 × 0.2 + 1.0 + 0.3 = 1.7 s. With nothing queued, Finish still runs at 1.3 s.
        int lcnt = 0;
        for (int i = 0; i < this.queLayer.Length; i++) {
            if (this.queLayer [i].Count < 1)
                continue;
            // Every entry in one layer gets the same start time, so all cells at one distance are
            // hit together.
            while (this.queLayer[i].Count > 0) {
                StDefData data = (StDefData)this.queLayer[i].Dequeue();
                StartCoroutine(AttackExec(data.defender, data.dir, data.col, data.row, data.index, delayTime + lcnt * 0.2f));
            }
            lcnt ++;
        }
        Invoke("Finish", lcnt * 0.2f + 1.0f + delayTime);
    }
    
    /// <summary>
    /// ダメージを与え相手の動作を再生
    /// </summary>
    /// <param name="defender">Defender.</param>
    /// <param name="dir">攻撃方向.</param>
    private IEnumerator AttackExec(UnitController defender, GameUtility.MoveDir dir, int col, int row, int index, float delayTime) {
        yield return new WaitForSeconds (delayTime);

        // prm2 picks the damage rule. A value of 1 makes prm1 a percentage of the caster's
        // AtkWithLSkill: prm1 150 with attack 200 gives (int)(1.5 × 200) = 300. Any other value
        // uses prm1 as flat damage. The cast truncates toward zero.
        int dmg = 0;
        switch (this.model.prm2) {
        case 1:
            // 倍率計算
            float x = this.model.prm1 / 100.0f;
            dmg = (int)(x * this.unit.AtkWithLSkill);
            break;
        default:
            dmg = this.model.prm1;
            break;
        }
        
        // atk_cnt
        if (this.model.prm4 < 1) { //レーザー以外(物質は特殊バレット)
            for (int i = 0; i < this.model.prm3; i++) {
                if (defender == null) {
                    StartCoroutine(PlayEffectAfterDelay(col, row, i * 0.2f));
                    continue;
                } else {
                    StartCoroutine(AttackExecAfterDelay(defender, dir, dmg, 1, index, i * 0.2f));
                }
            }
        } else { //レーザー
            // With prm4 of 1 or more, a single knockback attack goes through the unit root
            // instead: Blow when prm4 is 1 and Once for any larger value. prm3 plays no part here.
            if (defender == null) {
                StartCoroutine(PlayEffectAfterDelay(col, row, 0));
            } else {
                this.unitRoot.AttackKnockBackAction(defender.Uid,
                                                    dir,
                                                    this.model.prm4 == 1 ? GameUtility.KnockBackType.Blow : GameUtility.KnockBackType.Once,
                                                    dmg,
                                                    GameUtility.DamageType.Val,
                                                    1,
                                                    0,
                                                    this.unit.Attr,
                                                    this.unit.Sub1Attr,
                                                    this.unit.Sub1AttrLv,
                                                    this.unit.Sub2Attr,
                                                    this.unit.Sub2AttrLv,
                                                    GameUtility.AttackType.Skill,
                                                    false,
                                                    GameManager.Instance.CriticalRate,
                                                    index,
                                                    null);
            }
        }
    }

    private IEnumerator AttackExecAfterDelay(UnitController defender, GameUtility.MoveDir dir, int dmg, int atkCnt, int index, float delayTime){
        yield return new WaitForSeconds (delayTime);
        // The damage is worked out once in AttackExec and passed unchanged to every delayed hit.
        defender.ReceiveAttack(dmg, GameUtility.DamageType.Val, atkCnt, 0, this.unit.Attr, this.unit.Sub1Attr, this.unit.Sub1AttrLv, this.unit.Sub2Attr, this.unit.Sub2AttrLv, GameUtility.AttackType.Skill, dir, false, GameManager.Instance.CriticalRate, index);
    }
    
    private IEnumerator PlayEffectAfterDelay(int col, int row, float delayTime) {
        yield return new WaitForSeconds (delayTime);
        // The effect is picked by the caster's attribute and placed at the cell's default field
        // position, at layer1 depth.
        GameObject obj = GameFactory.Instance.CreateSkillAtkEffect (this.unit.Attr);
        Vector2 pos = this.unitRoot.FiledDefaultPos [col, row];
        obj.transform.localPosition = new Vector3 (pos.x, pos.y, UnitController.layer1);
        EffectController effect = obj.GetComponent<EffectController> ();
        effect.Play ();
    }

    /// <summary>
    /// 目標のユニット情報を取得しキューへ追加
    /// </summary>
    /// <param name="col">列</param>
    /// <param name="row">行</param>
    /// <param name="layer">キューへの格納位置</param>
    /// <param name="dir">攻撃方向</param>
    private void PushQueue(int col, int row, int layer, GameUtility.MoveDir dir) {
        // 範囲外は無視するぞよ
        if (col < 0 || row < 0 || col >= GameUtility.FIELD_COL || row >= GameUtility.FIELD_ROW)
            return;

        // フィールドに一つしかオブジェは作れぬ
        if (this.checkFlg[col,row])
            return;
        // The cell is marked before the unit checks below. A cell holding the caster, a dead unit
        // or a non-target unit is therefore claimed and gets neither a hit nor an effect from
        // later handlers.
        this.checkFlg[col,row] = true;
        
        GameObject obj = this.unitRoot.GetUnit(col, row);
        if (obj == null) {
            // Empty cells are still queued, with index 0, so that the effect plays there.
            this.queLayer [layer].Enqueue (new StDefData(null, dir, col, row, 0));
            return;
        }
        
        UnitController defender = obj.GetComponent<UnitController> ();
        if (defender.Uid == this.unit.Uid || defender.Dead || defender.Stand != this.targetStand)
            return;
        
        int index = this.unitRoot.GetUnitIndex(col, row);
        // The raised index is what later reaches ReceiveAttack or AttackKnockBackAction for this
        // defender.
        if (defender.Size == GameUtility.Size.Large)
            index ++;
        
        this.queLayer [layer].Enqueue (new StDefData(defender, dir, col, row, index));
    }
    
    /// <summary>
    /// The offsets treat the caster as the 2×2 block from (col, row) to (col + 1, row + 1), with
    /// col growing downward and row growing rightward; this is the cell touching its top-left
    /// corner. All the adjacent handlers use layer 1.
    /// </summary>
    protected override void TLAction(int col, int row) {
        PushQueue(col - 1, row - 1, 1, GameUtility.MoveDir.TL);
    }
    
    protected override void TAction(int col, int row) {
        PushQueue(col - 1, row    , 1, GameUtility.MoveDir.T);
        PushQueue(col - 1, row + 1, 1, GameUtility.MoveDir.T);
    }
    
    protected override void TRAction(int col, int row) {
        PushQueue(col - 1, row + 2, 1, GameUtility.MoveDir.TR);
    }
    
    /// <summary>
    /// The two cells beside the block's left edge, one per col it covers.
    /// </summary>
    protected override void LAction(int col, int row) {
        PushQueue(col    , row - 1, 1, GameUtility.MoveDir.L);
        PushQueue(col + 1, row - 1, 1, GameUtility.MoveDir.L);
    }
    
    protected override void RAction(int col, int row) {
        PushQueue(col    , row + 2, 1, GameUtility.MoveDir.R);
        PushQueue(col + 1, row + 2, 1, GameUtility.MoveDir.R);
    }
    
    protected override void LBAction(int col, int row) {
        PushQueue(col + 2, row - 1, 1, GameUtility.MoveDir.BL);
    }
    
    protected override void BAction(int col, int row) {
        PushQueue(col + 2, row    , 1, GameUtility.MoveDir.B);
        PushQueue(col + 2, row + 1, 1, GameUtility.MoveDir.B);
    }
    
    protected override void RBAction(int col, int row) {
        PushQueue(col + 2, row + 2, 1, GameUtility.MoveDir.BR);
    }
    
    /// <summary>
    /// Walks away from the block upward and downward at once, pushing the two cells in line with
    /// its width (row and row + 1) at each step. x doubles as the layer, so cells at equal distance
    /// above and below are hit together. Each side stops once it is off the field, and the loop
    /// ends when both are.
    /// </summary>
    protected override void VAction(int col, int row) {
        bool bTFlg = false;
        bool bBFlg = false;
        for (int x = 1; true; x++) {
            int tcol = col - x;
            int bcol = col + 1 + x;
            
            if (tcol < 0) {
                bTFlg = true;
            } else {
                PushQueue(tcol, row    , Mathf.Abs(x), GameUtility.MoveDir.T);
                PushQueue(tcol, row + 1, Mathf.Abs(x), GameUtility.MoveDir.T);
            }
            
            if(bcol > GameUtility.FIELD_COL - 1) {
                bBFlg = true;
            } else {
                PushQueue(bcol, row    , Mathf.Abs(x), GameUtility.MoveDir.B);
                PushQueue(bcol, row + 1, Mathf.Abs(x), GameUtility.MoveDir.B);
            }
            
            if (bTFlg && bBFlg)
                break;
        }
    }
    
    /// <summary>
    /// The same expansion sideways: leftward from row − 1 and rightward from row + 2, covering the
    /// block's two cols, with y as the layer.
    /// </summary>
    protected override void HAction(int col, int row) {
        bool bLFlg = false;
        bool bRFlg = false;
        for (int y = 1; true; y++) {
            int lrow = row - y;
            int rrow = row + 1 + y;
            
            if (lrow < 0) {
                bLFlg = true;
            } else {
                PushQueue(col,     lrow, Mathf.Abs(y), GameUtility.MoveDir.L);
                PushQueue(col + 1, lrow, Mathf.Abs(y), GameUtility.MoveDir.L);
            }
            
            if(rrow > GameUtility.FIELD_ROW - 1) {
                bRFlg = true;
            } else {
                PushQueue(col,     rrow, Mathf.Abs(y), GameUtility.MoveDir.R);
                PushQueue(col + 1, rrow, Mathf.Abs(y), GameUtility.MoveDir.R);
            }
            
            if (bLFlg && bRFlg)
                break;
        }
    }
    
    /// <summary>
    /// Runs diagonally up-left from the block's top-left corner and down-right from its
    /// bottom-right corner, one cell per step with x as the layer. Each side stops at its first
    /// off-field cell.
    /// </summary>
    protected override void CLAction(int col, int row) {
        // 左上
        for (int x = 1; true; x++) {
            int tcol = col - x;
            int trow = row - x;
            if (tcol < 0 || trow < 0)
                break;
            
            PushQueue(tcol, trow, x, GameUtility.MoveDir.TL);
        }
        
        // 右下
        for (int x = 1; true; x++) {
            int bcol = col + 1 + x;
            int brow = row + 1 + x;
            if (bcol >= GameUtility.FIELD_COL || brow >= GameUtility.FIELD_ROW)
                break;
            
            PushQueue(bcol, brow, x, GameUtility.MoveDir.BR);
        }
    }
    
    /// <summary>
    /// Like CLAction on the other diagonal: up-right from (col, row + 1) and down-left from (col +
    /// 1, row).
    /// </summary>
    protected override void CRAction(int col, int row) {
        // 右上
        for (int x = 1; true; x++) {
            int tcol = col - x;
            int brow = row + 1 + x;
            if (tcol < 0 || brow >= GameUtility.FIELD_ROW)
                break;
            
            PushQueue(tcol, brow, x, GameUtility.MoveDir.TR);
        }
        
        // 左下
        for (int x = 1; true; x++) {
            int trow = row - x;
            int bcol = col + 1 + x;
            if (bcol >= GameUtility.FIELD_COL || trow < 0)
                break;
            
            PushQueue(bcol, trow, x, GameUtility.MoveDir.BL);
        }
    }
    
    /// <summary>
    /// Every field cell goes into layer 1 with no direction, so all are hit at the same time. Cells
    /// already claimed by handlers on lower range bits keep their earlier layer, because PushQueue
    /// skips them.
    /// </summary>
    protected override void AllAction(int col, int row) {
        base.AllAction (col, row);
        for (int x = 0; x < GameUtility.FIELD_COL; x++) {
            for (int y = 0; y < GameUtility.FIELD_ROW; y++) {
                PushQueue(x, y, 1, GameUtility.MoveDir.None);
            }
        }
    }
}
