/*
 * Wraps a response whose vals carries a DungeonsModel.
 */
using UnityEngine;
using LitJson;

public class WWWDungeonModel : WWWModel
{
	public DungeonsModel vals;
}
