/*
 * Deals a skill's damage to cells around the caster in timed waves. The direction overrides turn a
 * target pattern into PushQueue calls, which filter each cell and queue a StDefData on
 * queLayer[layer]; the layer is the cell's distance in steps. AttackAction drains the queues and
 * starts one delayed AttackExec coroutine per entry. AttackExec works out the damage and then
 * either plays an effect on an empty cell or hits the unit directly or with knockback.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillAttackController : SkillController
{
    private float delayTime = 0.3f;

    /// <summary>
    /// One pending hit: the target unit (null for an empty cell), the direction it is hit from, its
    /// cell, and the index passed on to the attack calls.
    /// </summary>
    private struct StDefData
    {
        public UnitController defender;
        public GameUtility.MoveDir dir;
        public int col;
        public int row;
        public int index;

        public StDefData(UnitController unit, GameUtility.MoveDir dir, int col, int row, int index)
        {
            this.defender = unit;
            this.dir = dir;
            this.col = col;
            this.row = row;
            this.index = index;
        }
    }

    private static string TAG = "SkillAttackController";

    public override void Play(SkillController.SkillHandler m)
    {
        base.Play(m);

        unit.PlaySkillAnimation(true);

        PlayAction();
    }

    protected override void PlayAction()
    {
        base.PlayAction();

        AttackAction();
    }

    private void AttackAction()
    {
        int interval = 0;
        for (int j = 0; j < queLayer.Length; ++j)
        {
            // Empty layers are skipped without raising interval, so the waves stay 0.2 seconds
            // apart with no gaps. For example, with only layers 1 and 3 filled, layer 1 hits at
            // 0.3 s, layer 3 at 0.5 s, and Finish runs at 2×0.2+1.0+0.3 = 1.7 s.
            if (queLayer[j].Count < 1) continue;

            while (queLayer[j].Count > 0)
            {
                var data = (StDefData)queLayer[j].Dequeue();

                // The delay is worked out before interval changes, so all entries of one layer
                // start together.
                StartCoroutine(AttackExec(data, delayTime + ((float)interval * 0.2f)));
            }
             
            ++interval;
        }

        Invoke("Finish", (float)interval * 0.2f + 1.0f + delayTime);
    }

   private System.Collections.IEnumerator AttackExec(StDefData defData, float delayTime)
   {
        yield return new WaitForSeconds(delayTime);
            
        int dmg = 0;
        var damageType = model.prm2;
        // If prm2 is 1, prm1 is a percentage of AtkWithLSkill (prm1 150 with attack 200 gives
        // 300). Any other prm2 uses prm1 as flat damage.
        switch (damageType)
        {
            case 1:
                var rate = (float)model.prm1 / 100.0f;
                dmg = (int)((float)unit.AtkWithLSkill * rate);
                break;
            default:
                dmg = model.prm1;
                break;
        }
        // 攻撃者のエンチャントを武器アイテムに適用
        
        if (unit.GetAttackData(ref dmg)) {
            // This runs when GetAttackData, which takes dmg by reference, returns true. That call
            // comes before the empty-cell check, so entries for empty cells reach it too.
            unit.DecCountFieldItem();
        }

        // An empty cell only gets a skill effect in the caster's attribute, placed at that cell's
        // default field position, and no damage is dealt.
        if (defData.defender == null)
        {
            var obj = GameFactory.Instance.CreateSkillAtkEffect(unit.Attr);
            var pos = unitRoot.FiledDefaultPos[defData.col, defData.row];
            obj.transform.localPosition = new Vector3(pos.x, pos.y, UnitController.layer1);
            var effect = obj.GetComponent<EffectController>();
            effect.Play();

            yield break;
        }

        // prm3 chooses the hit: 0 attacks directly, 1 knocks back with Blow, and any other value
        // knocks back with Once.
        if (model.prm3 == 0)
        {
            defData.defender.ReceiveAttack(dmg, GameUtility.DamageType.Val, 1, 0, unit.Attr, unit.Sub1Attr, unit.Sub1AttrLv, unit.Sub2Attr, unit.Sub2AttrLv, GameUtility.AttackType.Skill, defData.dir, false, GameManager.Instance.CriticalRate, defData.index);
        }else
        {
            unitRoot.AttackKnockBackAction(defData.defender.Uid, defData.dir, (model.prm3 == 1) ? GameUtility.KnockBackType.Blow : GameUtility.KnockBackType.Once, dmg, GameUtility.DamageType.Val, 1, 0, unit.Attr, unit.Sub1Attr, unit.Sub1AttrLv, unit.Sub2Attr, unit.Sub2AttrLv, GameUtility.AttackType.Skill, false, GameManager.Instance.CriticalRate, defData.index, null);
        }

    }

	private void PushQueue(int col, int row, int layer, GameUtility.MoveDir dir)
	{
		// Off-field cells are ignored, and checkFlg queues each cell at most once. The flag is set
		// before the unit checks, so the cell of a dead or non-target unit is marked as well.
		if(col < 0 || row < 0 || col >= GameUtility.FIELD_COL || row >= GameUtility.FIELD_ROW)	return;
		if (checkFlg[col, row])	return;

		checkFlg[col, row] = true;

		GameObject obj = unitRoot.GetUnit(col, row);
		if(obj == null)
		{
			// Empty cells are still queued, with a null defender, so that AttackExec can play an
			// effect there.
			queLayer[layer].Enqueue(new StDefData(null, dir, col, row, 0));
			return;
		}
		
		UnitController defender = obj.GetComponent<UnitController>();
		if(defender.Dead || defender.Stand != targetStand) return;
		
		int index = unitRoot.GetUnitIndex(col, row);
		// Large units get the next index up, which reaches the attack calls as defData.index.
		if(defender.Size == GameUtility.Size.Large)	++index;
		
		queLayer[layer].Enqueue(new StDefData(defender, dir, col, row, index));
	}


	/// <summary>
	/// Each single-step override queues one neighbouring cell on layer 1. Changing col moves toward
	/// the top or bottom, and changing row moves left or right.
	/// </summary>
	protected override void TLAction(int col, int row)
	{
		PushQueue(col-1, row-1, 1, GameUtility.MoveDir.TL);
	}

	protected override void TAction(int col, int row)
	{
		PushQueue(col-1, row, 1, GameUtility.MoveDir.T);
	}

	protected override void TRAction(int col, int row)
	{
		PushQueue(col-1, row+1, 1, GameUtility.MoveDir.TR);
	}

	protected override void LAction(int col, int row)
	{
		PushQueue(col, row-1, 1, GameUtility.MoveDir.L);
	}

	protected override void RAction(int col, int row)
	{
		PushQueue(col, row+1, 1, GameUtility.MoveDir.R);
	}

	protected override void LBAction(int col, int row)
	{
		PushQueue(col+1, row-1, 1, GameUtility.MoveDir.BL);
	}

	protected override void BAction(int col, int row)
	{
		PushQueue(col+1, row, 1, GameUtility.MoveDir.B);
	}

	protected override void RBAction(int col, int row)
	{
		PushQueue(col+1, row+1, 1, GameUtility.MoveDir.BR);
	}





	/// <summary>
	/// Walks outward along the caster's column in both directions, queuing the cells at distance c
	/// on layer c. It stops once both sides have left the field.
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
				PushQueue(lcol, row, Mathf.Abs(c), GameUtility.MoveDir.T);
			}
			
			if(rcol > GameUtility.FIELD_COL-1) r = true;
			else
			{
				PushQueue(rcol, row, Mathf.Abs(c), GameUtility.MoveDir.B);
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
				PushQueue(col, lr, Mathf.Abs(c), GameUtility.MoveDir.L);
			}
			
			if(rr > GameUtility.FIELD_ROW-1) r = true;
			else
			{
				PushQueue(col, rr, Mathf.Abs(c), GameUtility.MoveDir.R);
			}
			
			if(l && r)	break;
			++c;
		}
	}

	/// <summary>
	/// Queues the diagonal through the caster, first up-left and then down-right, each cell on the
	/// layer of its step count. Each half stops at the first edge it meets.
	/// </summary>
	protected override void CLAction(int col, int row)
	{
		int c = 1;
		while(true)
		{
			int	lc = col-c, lr = row-c;

			if(lc < 0 || lr < 0)	break;

			PushQueue(lc, lr, c, GameUtility.MoveDir.TL);
			++c;
		}
		
		c = 1;
		while(true)
		{
			int rc = col+c, rr = row+c;
			
			if(rc >= GameUtility.FIELD_COL || rr >= GameUtility.FIELD_ROW)	break;
			
			PushQueue(rc, rr, c, GameUtility.MoveDir.BR);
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
			
			PushQueue(lc, rr, c, GameUtility.MoveDir.TR);
			++c;
		}
		
		c = 1;
		while(true)
		{
			int rc = col+c, lr = row-c;
			
			if(rc >= GameUtility.FIELD_COL || lr < 0)	break;
			
			PushQueue(rc, lr, c, GameUtility.MoveDir.BL);
			++c;
		}
	}

	/// <summary>
	/// The layer is the smaller of the column and row distances. For example, a cell 2 columns and
	/// 3 rows away goes on layer 2. Every cell sharing the caster's row or column goes on layer 0
	/// and is hit in the first wave.
	/// </summary>
	protected override void AllAction(int col, int row)
	{
		base.AllAction(col, row);

		for(int i = 0; i < GameUtility.FIELD_COL; ++i)
		{
			for(int j = 0; j < GameUtility.FIELD_ROW; ++j)
			{
				int	c = Mathf.Abs(col - i);
				int	r = Mathf.Abs(row - j);
				
				PushQueue(i, j, Mathf.Min(c, r), GameUtility.MoveDir.None);
			}
		}
	}
}
