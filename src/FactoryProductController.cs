/*
 * Base component with a single stack flag, read and written through StackObject; subclasses call
 * Initialize to reset it to false.
 */
using UnityEngine;

public abstract class FactoryProductController : MonoBehaviour
{
	//スタック/アンスタックフラグ
	private bool stackObject = false;

	//-----------------------------------

	/// <summary>
	/// イニシャライズ.
	/// </summary>
	protected void Initialize()
	{
		stackObject = false;
	}

	/// <summary>
	/// スタックフラグ取得
	/// </summary>
	public bool StackObject
	{
		get { return this.stackObject; }
		set { this.stackObject = value; }
	}
}
