/*
 * Scrolling notice entry with an optional link; HasUrl is false for both a null and an empty url.
 */
using System;

public class ScrollInfoModel
{
	public string beginAt;
	public string endAt;

	public string msg;
	public string url;

	public bool HasUrl
	{
		get { return !String.IsNullOrEmpty( url ); }
	}
}
