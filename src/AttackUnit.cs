/*
 * Pairs an attacking unit with the direction of its attack.
 */
using UnityEngine;

public struct AttackUnit {
	public UnitController attacker;
	public GameUtility.MoveDir dir;
	
	public AttackUnit(UnitController unit, GameUtility.MoveDir dir){
		this.attacker = unit;
		this.dir = dir;
	}
}
