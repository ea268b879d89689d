/// <summary>
/// WWWCacheRecord
/// </summary>
public class WWWCacheRecord<T> {
    public object cache;
    public T param;
    public System.DateTime expireAt = new System.DateTime(0);

    /// <summary>
	/// is need update
	/// </summary>
	public bool IsExpired {
		get {
			return expireAt.CompareTo(WWWManager.Instance.Now) < 0;
		}
	}	

    /// <summary>
    /// check am i valid
    /// </summary>
    public bool IsValid(T _param) {
        // A record with no param never matches.
        if(param == null) { return false; }
        if(!param.Equals(_param)) { return false; }
        if(expireAt.CompareTo(WWWManager.Instance.Now) < 0) { return false; }
        return true;
    }

    /// <summary>
    /// set column
    /// </summary>
    public void Set(T _param, object _cache, System.DateTime _expireAt) {
        param = _param;
        cache = _cache;
        expireAt = _expireAt;
    }


    /// <summary>
    /// clear columns
    /// </summary>
    public void Clear() {
        // Clear keeps param, but the reset expiry still makes IsValid fail.
        cache = null;
        expireAt = new System.DateTime(0);
    }
}
