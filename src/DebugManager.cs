using UnityEngine;
using System;
using System.Security.Cryptography;

public class DebugManager : MonoBehaviour 
{
	private static DebugManager instance = null;

	/// <summary>
	/// 唯一のインスタンスである DebugManager を取得するためのプロパティです。
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static DebugManager Instance
	{
		get
		{
			// もしインスタンスがまだなかったら…
			if ( instance == null )
			{
				// ManagerCollectionという名前のゲームオブジェクトを探す。
				var go = GameObject.Find ( "/ManagerCollection" ) ;
				// When there is no root-level ManagerCollection, the prefab from Resources is
				// instantiated, and an empty object is created if that fails.
				if ( go == null )
				{
					// プロジェクト内にある ManagerCollection プレハブからゲームオブジェクトを作成する。
					var collectionObj = Resources.Load( "ManagerCollection" );
					if ( collectionObj )
					{
						go = UnityEngine.Object.Instantiate(collectionObj) as GameObject;
					}
					// プレハブから生成できなかったら、コードで生成する。
					if ( go == null )
					{
						go = new GameObject( "ManagerCollection" );
					}
				}

				if ( go != null )
				{
					// Shares the same ManagerCollection object as the other managers and attaches
					// one DebugManager to it.
					if(go.GetComponent<DebugManager>() != null) {
						// 既にDebugManagerがアタッチされてたら、それをインスタンスとして使う。
						instance = go.GetComponent<DebugManager>() ;
					} else {
						// DebugManagerが見つからなかったら、DebugManagerクラスを追加して、それをインスタンスとして使う。
						instance = go.AddComponent<DebugManager> () ;
					}
				}
			}
	
			// DebugManager のインスタンスを返します。
			return instance;
		}
	}
	
	/// <summary>
	/// アプリケーション終了時に通知される関数です。
	/// </summary>
	/// <remarks>
	/// このインスタンスは、他のシーンでも利用されるので、
	/// DebugManager.instance を null にする必要があります。
	/// </remarks>
	public void OnApplicationQuit()
	{
		// Clearing the cache means a later access creates or finds the object again.
		instance = null;
	}
}
