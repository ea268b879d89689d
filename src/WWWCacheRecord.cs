/// <summary>
/// Record of www cache without param.
/// </summary>
public class WWWCacheRecord {
	public object cache;
	/// <summary>
	/// The ticks-0 default makes a new record invalid until Set is called.
	/// </summary>
	public System.DateTime expireAt = new System.DateTime(0);

	/// <summary>
	/// check am i valid
	/// </summary>
	public bool IsValid {
		get {
			// A record is still valid at the exact expiry instant and expires only once Now passes
			// it.
			if(expireAt.CompareTo(WWWManager.Instance.Now) < 0) { return false; }
			return true;
		}
	}
	
	/// <summary>
	/// set column
	/// </summary>
	public void Set(object _cache, System.DateTime _expireAt) {
		cache = _cache;
		expireAt = _expireAt;
	}
	
	
	/// <summary>
	/// clear columns
	/// </summary>
	public void Clear() {
		cache = null;
		expireAt = new System.DateTime(0);
	}
}
