/// <summary>
/// Contents header view.
/// コンテンツヘッダーのボタンを受け取るビュー
/// </summary>
public interface IContentsHeaderView
{
	// Change button
	void ChangeMessage();

	// Top button
	void TopMessage();
}
