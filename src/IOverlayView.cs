/// <summary>
/// Overlay contract: Play receives an Action callback, and Hided takes no arguments.
/// </summary>
public interface IOverlayView {
	void Play(System.Action callback);
	void Hided();
}
