/*
 * Applies a buff skill. After a 0.3 s delay, the base class's PlayAction calls the direction
 * handlers chosen by the range bits, and each sends field cells to DoAction, which attaches the
 * skill's buffs straight to the unit on the cell. checkFlg keeps a cell from being handled twice,
 * and checkTable, cleared on each Play, keeps a unit spanning several cells from being buffed more
 * than once. Finish runs one second after the buffs are given.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バフ支援系スキル
/// </summary>
public class LargeSkillBuffController : SkillController
{
    private static string TAG = "LargeSkillBuffController";

    GameUtility.UnitStand[] unitStands;
    
    private Hashtable checkTable = new Hashtable();
    
    private float delayTime = 0.3f;
    
    /// <summary>
    /// 再生
    /// </summary>
    /// <param name="m">M.</param>
    public override void Play(SkillHandler m) {
        // Has to run before the delayed PlayAction, because it resets checkFlg and stores the
        // finish callback.
        base.Play (m);
        
        this.checkTable.Clear();
        
        this.unit.PlayLargeSkillAnimation(true);
        
        Invoke("PlayAction", this.delayTime);
    }
    
    /// <summary>
    /// 検査
    /// </summary>
    protected override void PlayAction() {
        base.PlayAction ();
        
        // All buffs have already been given synchronously by base.PlayAction, so this only delays
        // the finish callback.
        Invoke ("Finish", 1.0f);
    }

    /// <summary>
    /// バフを与える
    /// </summary>
    private void DoAction(int col, int row) {
        // 範囲外は無視するぞよ
        if (col < 0 || row < 0 || col >= GameUtility.FIELD_COL || row >= GameUtility.FIELD_ROW)
            return;
        
        // フィールドに一つしかオブジェは作れぬ
        if (this.checkFlg[col,row])
            return;
        // Marking first means a cell is visited once per Play, even when several handlers reach
        // it.
        this.checkFlg[col,row] = true;
        
        // ユニットが居なくても無視
        GameObject obj = this.unitRoot.GetUnit(col, row);
        if (obj == null)
            return;
        UnitController defender = obj.GetComponent<UnitController> ();
        if (defender.Dead)
            return;
        
        // 相手に既に与えていたら無視
        if (this.checkTable[defender.Uid] != null)
            return;
        // The unit is recorded before the stand check below, so a unit of the wrong stand is
        // marked here yet receives nothing.
        this.checkTable[defender.Uid] = true;
        
        // prm1 is a bit mask over the low 17 bits, and each set bit i attaches the BuffType whose
        // value is 1 << i. Example: prm1 = 5 attaches types 1 and 4. Every buff gets prm3 as its
        // value and prm2 as the third argument.
        for (int i = 0; i < 17; i++) {
            // 付与フラグを取得
            if ((this.model.prm1 & (1<<i)) <= 0)
                continue;
            if(defender.Stand != this.targetStand)
                continue;
            int value = this.model.prm3;
            // For flag 256 (bit 8), prm3 is read as a percentage of the caster's AtkWithLSkill:
            // prm3 20 with attack 500 gives 100. The cast truncates.
            if(1<<i == 256) {
                value = (int)((float)this.unit.AtkWithLSkill * (float)value / 100.0f);
            }
            defender.AttachBuff((BuffType)(1 << i), value, this.model.prm2);
        }
    }
    
    /// <summary>
    /// Acts on the caster's own top-left cell; the caster is not excluded, so it is buffed when its
    /// stand matches targetStand.
    /// </summary>
    protected override void SelfAction(int col, int row) {
        DoAction (col, row);
    }
    
    /// <summary>
    /// The offsets match the attack skill's: the caster fills the 2×2 block from (col, row) to (col
    /// + 1, row + 1).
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
    /// The same two-way expansion as the attack skill, without distance layers: every cell is
    /// buffed at once, in order of distance.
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
    /// Does not call base.AllAction, so isAllAction stays false for this skill.
    /// </summary>
    protected override void AllAction(int col, int row) {
        for (int x = 0; x < GameUtility.FIELD_COL; x++) {
            for (int y = 0; y < GameUtility.FIELD_ROW; y++) {
                DoAction(x, y);
            }
        }
    }
}
