/*
 * Heals living units of the target stand within a skill's pattern. Play clears the per-cast Uid
 * table, starts the skill animation, shows the caster's HP, and runs PlayAction after delayTime.
 * One second after PlayAction, Finished hides the HP display and calls Finish. Every direction
 * override, SelfAction included, funnels into RecoveryAction, which filters the cell and heals
 * through RecoveryExec.
 */
using System.Collections;
using UnityEngine;

public class SkillRecoveryController : SkillController	{
    private float delayTime = 0.3f;
    private Hashtable checkTable = new Hashtable();
    
    private static string TAG = "SkillRecoveryController";

    public override void Play(SkillController.SkillHandler m)
    {
        base.Play(m);
        checkTable.Clear();
        
        unit.PlaySkillAnimation(false);
        unit.ShowHp();
        Invoke("PlayAction", delayTime);
    }

    protected override void PlayAction()
    {
        base.PlayAction();

        Invoke("Finished", 1.0f);
    }

    private void Finished()
    {
        unit.HideHp();
        Finish();
    }

    private void RecoveryExec(UnitController defender)
	{
		GameUtility.DamageType	damageType = GameUtility.DamageType.Val;
		var type = model.prm2;
		// If prm2 is 1, prm1 is healed as a MaxHpPercent amount; any other value heals prm1 as a
		// flat amount.
		switch(type)
		{
		case 1:
			damageType = GameUtility.DamageType.MaxHpPercent;
			break;
		default:
			damageType = GameUtility.DamageType.Val;
			break;
		}

        defender.ReceiveRecovery(model.prm1, damageType);
	}

	private void RecoveryAction(int col, int row)
	{
		if(col < 0 || row < 0 || col >= GameUtility.FIELD_COL || row >= GameUtility.FIELD_ROW)	return;
		// checkFlg limits each cell to one visit per cast. It is set before the occupancy and
		// stand checks, so a skipped cell stays marked.
		if (checkFlg[col, row])	return;
		
		checkFlg[col, row] = true;
		
		GameObject obj = unitRoot.GetUnit(col, row);
		if(obj == null)	return;
		
        UnitController defender = obj.GetComponent<UnitController>();
        if (defender.Dead || defender.Stand != targetStand) return;
		// Keyed by Uid, so a unit covering several cells is healed once, from any of them.
		if (checkTable.ContainsKey(defender.Uid)) return;
		checkTable[defender.Uid] = true;

		RecoveryExec(defender);
	}


	/// <summary>
	/// SelfAction targets the caster's own cell, so the caster is healed when it is alive and of
	/// the target stand.
	/// </summary>
	protected override void SelfAction(int col, int row)
	{
		RecoveryAction(col, row);
	}

	protected override void TLAction(int col, int row)
	{
		RecoveryAction(col-1, row-1);
	}
	
	protected override void TAction(int col, int row)
	{
		RecoveryAction(col-1, row);
	}
	
	protected override void TRAction(int col, int row)
	{
		RecoveryAction(col-1, row+1);
	}
	
	protected override void LAction(int col, int row)
	{
		RecoveryAction(col, row-1);
	}
	
	protected override void RAction(int col, int row)
	{
		RecoveryAction(col, row+1);
	}
	
	protected override void LBAction(int col, int row)
	{
		RecoveryAction(col+1, row-1);
	}
	
	protected override void BAction(int col, int row)
	{
		RecoveryAction(col+1, row);
	}
	
	protected override void RBAction(int col, int row)
	{
		RecoveryAction(col+1, row+1);
	}

	/// <summary>
	/// Walks up and down the caster's column, one cell each way per step, until both directions
	/// have passed the field edge.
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
				RecoveryAction(lcol, row);
			}
			
			if(rcol > GameUtility.FIELD_COL-1) r = true;
			else
			{
				RecoveryAction(rcol, row);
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
				RecoveryAction(col, lr);
			}
			
			if(rr > GameUtility.FIELD_ROW-1) r = true;
			else
			{
				RecoveryAction(col, rr);
			}
			
			if(l && r)	break;
			++c;
		}
	}
	
	/// <summary>
	/// Each diagonal half stops at the first cell where either coordinate leaves the field, so the
	/// two halves can differ in length.
	/// </summary>
	protected override void CLAction(int col, int row)
	{
		int c = 1;
		while(true)
		{
			int	lc = col-c, lr = row-c;
			
			if(lc < 0 || lr < 0)	break;
			
			RecoveryAction(lc, lr);
			++c;
		}
		
		c = 1;
		while(true)
		{
			int rc = col+c, rr = row+c;
			
			if(rc >= GameUtility.FIELD_COL || rr >= GameUtility.FIELD_ROW)	break;
			
			RecoveryAction(rc, rr);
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
			
			RecoveryAction(lc, rr);
			++c;
		}
		
		c = 1;
		while(true)
		{
			int rc = col+c, lr = row-c;
			
			if(rc >= GameUtility.FIELD_COL || lr < 0)	break;
			
			RecoveryAction(rc, lr);
			++c;
		}
		
	}
	
	/// <summary>
	/// Covers the whole field, leaving RecoveryAction's checks to decide which units are healed.
	/// </summary>
	protected override void AllAction(int col, int row)
	{
        for (int i = 0; i < GameUtility.FIELD_COL; ++i)
        {
            for (int j = 0; j < GameUtility.FIELD_ROW; ++j)
            {
				RecoveryAction(i, j);
            }
        }
    }
}
