/*
 * Base component for factories that keep root GameObjects, filled by index through AttachRoot;
 * Dispose does nothing here and subclasses override it.
 */
using UnityEngine;

public abstract class AbstractFactory : MonoBehaviour
{
	//----------------------- 変数 --------------------------

	// ルート追加用..
	protected GameObject[] root;

	// ルート数.
	public int rootNum = 1;

	//==============================================
	// Public Method
	//==============================================
	/// <summary>
	/// ルートの追加.
	/// </summary>
	public void AttachRoot( GameObject root, int index )
	{
		// The array is created once at rootNum length, so rootNum must be set before the first
		// call and index must stay below it.
		if( this.root == null ) {
			this.root = new GameObject[rootNum];
		}
		this.root[index] = root;
	}

	/// <summary>
	/// 終了時.
	/// </summary>
	public virtual void Dispose()
	{

	}
}
