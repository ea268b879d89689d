/*
 * Heals units in the skill's range. Play clears the per-unit record and schedules PlayAction after
 * 0.3 s. The base class's PlayAction then runs the handlers chosen by the range bits, and each
 * handler passes cells to DoAction, which heals the unit on the cell through RecoveryExec.
 * Finished runs one second later and passes control to the base Finish callback. checkFlg, reset
 * by base.Play, keeps a cell from being handled twice.
 */
using UnityEngine;
using System.Collections;

public class LargeSkillRecoveryController : SkillController
{
    private static string TAG = "LargeSkillRecoveryController";
    
    private float delayTime = 0.3f;
    
    private Hashtable checkTable = new Hashtable();
    
    /// <summary>
    /// 再生
    /// </summary>
    /// <param name="m">M.</param>
    public override void Play(SkillHandler m) {
        base.Play (m);
        
        this.checkTable.Clear();
        
        // Passes false here, where the attack and buff skills pass true.
        this.unit.PlayLargeSkillAnimation(false);
        
        Invoke("PlayAction", delayTime);
    }
    
    /// <summary>
    /// 検査
    /// </summary>
    protected override void PlayAction() {
        base.PlayAction ();
        
        // Healing has already happened synchronously, so this only delays the callback; it goes
        // through Finished, which calls base.Finish.
        Invoke ("Finished", 1.0f);
    }
    
    /// <summary>
    /// 終了
    /// </summary>
    private void Finished() {
        base.Finish ();
    }

    /// <summary>
    /// 回復の実施
    /// </summary>
    /// <param name="defender">回復する側 with スキル提供者</param>
    private void RecoveryExec(UnitController defender) {
        // prm2 picks how prm1 is read: 1 gives MaxHpPercent and any other value gives Val.
        // Example: prm2 1 with prm1 30 calls ReceiveRecovery(30, MaxHpPercent).
        GameUtility.DamageType type = GameUtility.DamageType.Val;
        switch (this.model.prm2) {
        case 1:
            type = GameUtility.DamageType.MaxHpPercent;
            break;
        default:
            type = GameUtility.DamageType.Val;
            break;
        }
        defender.ReceiveRecovery (this.model.prm1, type);
    }
    
    /// <summary>
    /// 回復を与える
    /// </summary>
    /// <param name="col">Col.</param>
    /// <param name="row">Row.</param>
    private void DoAction(int col, int row) {
        // 範囲外は無視するぞよ
        if (col < 0 || row < 0 || col >= GameUtility.FIELD_COL || row >= GameUtility.FIELD_ROW)
            return;
        
        // フィールドに一つしかオブジェは作れぬ
        if (this.checkFlg[col,row])
            return;
        // Marking first means a cell reached by several handlers is handled once per Play.
        this.checkFlg[col,row] = true;
        
        // ユニットが居なくても無視
        GameObject obj = this.unitRoot.GetUnit(col, row);
        if (obj == null)
            return;
        
        UnitController defender = obj.GetComponent<UnitController> ();
        // Dead and non-target units are turned away before they are recorded in checkTable.
        if (defender.Dead || defender.Stand != this.targetStand)
            return;
        
        // 相手に既に与えていたら無視
        // A large unit is healed once, from whichever of its cells the pattern reaches first.
        if (this.checkTable[defender.Uid] != null)
            return;
        this.checkTable[defender.Uid] = true;
        
        RecoveryExec (defender);
    }
    
    /// <summary>
    /// Acts on the caster's own top-left cell; the caster is healed when it belongs to targetStand.
    /// </summary>
    protected override void SelfAction(int col, int row) {
        DoAction (col, row);
    }
    
    /// <summary>
    /// As in the other skills, the offsets treat the caster as the 2×2 block from (col, row) to
    /// (col + 1, row + 1).
    /// </summary>
    protected override void TLAction(int col, int row) {
        DoAction (col - 1, row - 1);
    }
    
    protected override void TAction(int col, int row) {
        DoAction (col - 1, row    );
        DoAction (col - 1, row + 1);
    }
    
    protected override void TRAction(int col, int row) {
        DoAction (col - 1, row + 2);
    }
    
    protected override void LAction(int col, int row) {
        DoAction (col    , row - 1);
        DoAction (col + 1, row - 1);
    }
    
    protected override void RAction(int col, int row) {
        DoAction (col    , row + 2);
        DoAction (col + 1, row + 2);
    }
    
    protected override void LBAction(int col, int row) {
        DoAction (col + 2, row - 1);
    }
    
    protected override void BAction(int col, int row) {
        DoAction (col + 2, row    );
        DoAction (col + 2, row + 1);
    }
    
    protected override void RBAction(int col, int row) {
        DoAction (col + 2, row + 2);
    }
    
    /// <summary>
    /// Steps outward from the block upward and downward one step at a time, healing the two cells
    /// in line with its width on each side, until both sides have left the field.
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
                DoAction(tcol, row    );
                DoAction(tcol, row + 1);
            }
            
            if(bcol > GameUtility.FIELD_COL - 1) {
                bBFlg = true;
            } else {
                DoAction(bcol, row    );
                DoAction(bcol, row + 1);
            }
            
            if (bTFlg && bBFlg)
                break;
        }
    }
    
    /// <summary>
    /// The same stepping sideways: leftward from row − 1 and rightward from row + 2, covering the
    /// block's two cols.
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
                DoAction(col,     lrow);
                DoAction(col + 1, lrow);
            }
            
            if(rrow > GameUtility.FIELD_ROW - 1) {
                bRFlg = true;
            } else {
                DoAction(col,     rrow);
                DoAction(col + 1, rrow);
            }
            
            if (bLFlg && bRFlg)
                break;
        }
    }
    
    /// <summary>
    /// Runs diagonally up-left from the block's top-left corner and down-right from its
    /// bottom-right corner, stopping each side at its first off-field cell.
    /// </summary>
    protected override void CLAction(int col, int row) {
        // 左上
        for (int x = 1; true; x++) {
            int tcol = col - x;
            int trow = row - x;
            if (tcol < 0 || trow < 0)
                break;
            
            DoAction(tcol, trow);
        }
        
        // 右下
        for (int x = 1; true; x++) {
            int bcol = col + 1 + x;
            int brow = row + 1 + x;
            if (bcol >= GameUtility.FIELD_COL || brow >= GameUtility.FIELD_ROW)
                break;
            
            DoAction(bcol, brow);
        }
    }
    
    /// <summary>
    /// Covers the other diagonal: up-right from (col, row + 1) and down-left from (col + 1, row).
    /// </summary>
    protected override void CRAction(int col, int row) {
        // 右上
        for (int x = 1; true; x++) {
            int tcol = col - x;
            int brow = row + 1 + x;
            if (tcol < 0 || brow >= GameUtility.FIELD_ROW)
                break;
            
            DoAction(tcol, brow);
        }
        
        // 左下
        for (int x = 1; true; x++) {
            int trow = row - x;
            int bcol = col + 1 + x;
            if (bcol >= GameUtility.FIELD_COL || trow < 0)
                break;
            
            DoAction(bcol, trow);
        }
    }
    
    /// <summary>
    /// Visits every cell one col at a time; the per-unit record still heals a large unit only once.
    /// </summary>
    protected override void AllAction(int col, int row) {
        for (int x = 0; x < GameUtility.FIELD_COL; x++) {
            for (int y = 0; y < GameUtility.FIELD_ROW; y++) {
                DoAction(x, y);
            }
        }
    }
}
