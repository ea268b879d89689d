/*
 * Orders units by SkillReady from highest to lowest, with null entries placed after every non-null
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillReadyComparer : IComparer<UnitController> {
    public int Compare(UnitController obj1, UnitController obj2){
		if ((obj1 == null) && (obj2 == null)){ return 0; }
		if (obj1 == null){ return 1; }
		if (obj2 == null){ return -1; }
		// Comparing obj2 to obj1, rather than the reverse, is what gives the descending order.
		return obj2.SkillReady.CompareTo(obj1.SkillReady);
	}	
}
