/*
 * Caches one result per request parameter in a dictionary; callers should check CacheValid before
 * GetCache, since GetCache also returns expired entries.
 */
using System.Collections.Generic;
/// <summary>
/// WWWCacheHolder
/// </summary>
public class WWWCacheHolder<T> {
    Dictionary<T, WWWCacheRecord<T>> dict = new Dictionary<T, WWWCacheRecord<T>>();

    /// <summary>
    /// clear record
    /// </summary>
    public void Clear() {
        dict.Clear();
    }

    /// <summary>
    /// キャッシュを取得できるかチェック
    /// </summary>
	public bool CacheValid(T param) {
		if(!dict.ContainsKey(param)) { return false; }
		// Expiry is judged against WWWManager's clock, not the system clock.
		if(dict[param].IsExpired) { return false; }
		return true;
	}

    /// <summary>
    /// get cache
    /// </summary>
    public object GetCache(T param) {
        if(!dict.ContainsKey(param)) { return null; }
        return dict[param].cache;
    }

    /// <summary>
    /// set cache
    /// </summary>
    public void SetCache(T param, object cache, System.DateTime expireAt) {
        WWWCacheRecord<T> record = new WWWCacheRecord<T>();
        record.Set(param, cache, expireAt);
        
        // Overwrites an existing key instead of calling Add, which would throw on a duplicate.
        if(dict.ContainsKey(param)) { dict[param] = record; }
        else { dict.Add(param, record); }
    }
}
