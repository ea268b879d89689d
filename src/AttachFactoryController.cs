/*
 * On Awake, looks up the factory named factoryName and registers this GameObject as its root at
 * index; an unknown name is ignored.
 */
using UnityEngine;

public class AttachFactoryController : MonoBehaviour
{
	public string factoryName = string.Empty;
	public int index;		//root配列ののインデクスです
							//rootNumの分だけ必ず作成してください

	private void Awake()
	{
		AbstractFactory factory = GameUtility.GetFactory( factoryName );
		if( factory != null ) {
			factory.AttachRoot( this.gameObject, this.index );
		}
	}
}
