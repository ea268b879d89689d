/*
 * Base for components that find the GameMainController on themselves or on the nearest ancestor
 * and expose it through GameMain. The search runs in both Awake and Start, and is skipped once a
 * controller has been found.
 */
using UnityEngine;

public abstract class GameMainSubController : MonoBehaviour {

	protected IGameMain gameMain;
	public IGameMain GameMain
	{
		get {
			return this.gameMain;
		}
	}

	public Vector2[,] FiledDefaultPos
	{
		get {
			return gameMain.FieldDefaultPos;
		}
	}

	protected virtual void Awake () {
		this.SetGameMain ();
	}
	
	protected virtual void Start () {
		this.SetGameMain ();
	}
	
	private void SetGameMain()
	{
		if (this.gameMain == null) {
			Transform t = this.transform;
			while (t && t.GetComponent<GameMainController>() == null) {
				t = t.parent;
			}
			if (t && t.GetComponent<GameMainController>() != null) {
				this.gameMain = t.GetComponent<GameMainController>();
			}
		}
	}
}
