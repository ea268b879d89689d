/// <summary>
/// Dictionaryに入れられるフィールドの値で
/// クラスにシリアライズ化メソッドを作るのは
/// 可能なのでこのようなケースの時Interfaseを継承して
/// 対応できるようにする
/// </summary>
public interface IJSONFieldValue {
	/// <summary>
	/// This returns the JSON text for the value when it is stored as a dictionary field.
	/// </summary>
	string Serialize();
}
