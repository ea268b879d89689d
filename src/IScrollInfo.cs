/// <summary>
/// スクロールインフォインターフェース
/// </summary>
public interface IScrollInfo
{
	// 初期化
	void OnInitialize();

	// 出現中
	void OnAppear(bool isScroll);

	// 更新中一度だけ
	void OnUpdate();

	// 消失中
	void OnDisappear();

	// 有効かどうか
	bool IsValid();

	// 終了かどうか
	bool IsEnd();

	// 文字を取得
	string GetMsg();

	// URLを取得
	string GetUrl();
}
