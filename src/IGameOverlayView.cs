/// <summary>
/// Overlay view built from an IGameMain helper, then shown or hidden with handlers.
/// </summary>
public interface IGameOverlayView {
    void Build(IGameMain helper);
    void Show(GameOverlayViewController.OverlayViewHandler callback, bool animated);
    void Hide(GameOverlayViewController.OverlayViewHandler callback);
}
