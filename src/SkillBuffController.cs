/*
 * Attaches the buffs selected in model.prm1 to living units of the target stand within a skill's
 * pattern. Play clears the per-cast unit table, starts the skill animation, and calls PlayAction
 * after delayTime; PlayAction then schedules Finish one second later. Every direction override
 * funnels into DoAction, which applies buffs immediately instead of queuing them.
 */
using System.Collections;
using UnityEngine;

public class SkillBuffController : SkillController	{
    private float delayTime = 0.3f;

    private GameUtility.UnitStand[] unitStands;
    private Hashtable checkTable = new Hashtable();
    
    
    private static string TAG = "SkillBuffController";

    public override void Play(SkillController.SkillHandler m)
    {
        base.Play(m);

        checkTable.Clear();
        
        unit.PlaySkillAnimation(true);
        Invoke("PlayAction", delayTime);
    }

    protected override void PlayAction()
    {
        base.PlayAction();

        Invoke("Finish", 1.0f);
    }

    private void DoAction(int col, int row)
	{
        if (col < 0 || row < 0 || col >= GameUtility.FIELD_COL || row >= GameUtility.FIELD_ROW) return;
        if (checkFlg[col, row]) return;

        checkFlg[col, row] = true;

        GameObject obj = unitRoot.GetUnit(col, row);
        if (obj == null) return;

        UnitController defender = obj.GetComponent<UnitController>();
        if (defender.Dead) return;

        // checkTable is keyed by Uid, so a unit covering several cells is handled once. The Uid is
        // recorded before the stand check, so a unit of the other stand is also marked and skipped
        // from then on.
        if (checkTable.ContainsKey(defender.Uid)) return;

        checkTable[defender.Uid] = true;
        
        // Bit i of prm1, for i below BuffType.NUM, selects buff (BuffType)(1 << i). For example,
        // prm1 = 5 sets bits 0 and 2, so two buffs are attached, each given prm3 and prm2.
        for (int i = 0; i < (int)BuffType.NUM; ++i)
        {
            if ((model.prm1 & (1 << i)) > 0)
			{
				if(defender.Stand != targetStand)	continue;

				int	prm3 = model.prm3;
				// For STOCK_ATTACK, prm3 is a percentage of the caster's AtkWithLSkill: 50 with
				// attack 300 gives 150.
				if((1 << i) == (int)BuffType.STOCK_ATTACK)	prm3 = (int)((float)unit.AtkWithLSkill * (float)prm3 / 100.0f);

                defender.AttachBuff((BuffType)(1 << i), prm3, model.prm2);
            }
        }
	}


	protected override void SelfAction(int col, int row)
	{
		DoAction(col, row);
	}

	protected override void TLAction(int col, int row)
	{
		DoAction(col-1, row-1);
	}
	
	protected override void TAction(int col, int row)
	{
		DoAction(col-1, row);
	}
	
	protected override void TRAction(int col, int row)
	{
		DoAction(col-1, row+1);
	}
	
	protected override void LAction(int col, int row)
	{
		DoAction(col, row-1);
	}
	
	protected override void RAction(int col, int row)
	{
		DoAction(col, row+1);
	}
	
	protected override void LBAction(int col, int row)
	{
		DoAction(col+1, row-1);
	}
	
	protected override void BAction(int col, int row)
	{
		DoAction(col+1, row);
	}
	
	protected override void RBAction(int col, int row)
	{
		DoAction(col+1, row+1);
	}

	/// <summary>
	/// Walks both ways along the caster's column until both ends pass the field edge. DoAction
	/// drops cells that are off the field or already checked.
	/// </summary>
	protected override void VAction(int col, int row)
	{
		bool	l = false;
		bool	r = false;
		
		int	c = 1;
		while(true)
		{
			int lcol = col-c, rcol = col+c;
			
			if(lcol < 0) l = true;
			else
			{
				DoAction(lcol, row);
			}
			
			if(rcol > GameUtility.FIELD_COL-1) r = true;
			else
			{
				DoAction(rcol, row);
			}
			
			if(l && r)	break;
			++c;
		}
	}
	
	protected override void HAction(int col, int row)
	{
		bool	l = false;
		bool	r = false;
		
		int	c = 1;
		while(true)
		{
			int	lr = row-c, rr = row+c;
			
			if(lr < 0) l = true;
			else
			{
				DoAction(col, lr);
			}
			
			if(rr > GameUtility.FIELD_ROW-1) r = true;
			else
			{
				DoAction(col, rr);
			}
			
			if(l && r)	break;
			++c;
		}
	}
	
	protected override void CLAction(int col, int row)
	{
		int c = 1;
		while(true)
		{
			int	lc = col-c, lr = row-c;
			
			if(lc < 0 || lr < 0)	break;
			
			DoAction(lc, lr);
			++c;
		}
		
		c = 1;
		while(true)
		{
			int rc = col+c, rr = row+c;
			
			if(rc >= GameUtility.FIELD_COL || rr >= GameUtility.FIELD_ROW)	break;
			
			DoAction(rc, rr);
			++c;
		}
	}
	
	protected override void CRAction(int col, int row)
	{
		int c = 1;
		while(true)
		{
			int	lc = col-c, rr = row+c;
			
			if(lc < 0 || rr >= GameUtility.FIELD_ROW)	break;
			
			DoAction(lc, rr);
			++c;
		}
		
		c = 1;
		while(true)
		{
			int rc = col+c, lr = row-c;
			
			if(rc >= GameUtility.FIELD_COL || lr < 0)	break;
			
			DoAction(rc, lr);
			++c;
		}
		
	}
	
    /// <summary>
    /// Visits every cell; checkFlg and checkTable keep each unit to one application.
    /// </summary>
    protected override void AllAction(int col, int row)
	{
        for (int i = 0; i < GameUtility.FIELD_COL; ++i)
        {
            for (int j = 0; j < GameUtility.FIELD_ROW; ++j)
            {
				DoAction(i, j);
            }
        }
    }
}
