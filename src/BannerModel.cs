/*
 * Holds one banner's image, link, date range and day, plus the WWW download of its image and a
 * timer.
 */
using UnityEngine;
using System;

public sealed class BannerModel
{
	public string img;
	public string url;
	public int time;
	public string beginAt;
	public string endAt;
	public GameUtility.Week dwDay;

	public WWW www;
	public float timer;

	public DateTime BeginAt
	{
		get
		{
			return GameUtility.ParseDate(this.beginAt);
		}
	}

	public DateTime EndAt
	{
		get
		{
			return GameUtility.ParseDate(this.endAt);
		}
	}

	/// <summary>
	/// Leaves tex untouched when no download exists or the download reported an error.
	/// </summary>
	public void SetTexture(Texture2D tex)
	{
		if (this.www == null) {
			return;
		}

		if (this.www.error != null) {
			return;
		}

		this.www.LoadImageIntoTexture(tex);
	}

	public void Dispose()
	{
		if (this.www != null) {
			this.www.Dispose();
			// Nulling www makes repeated Dispose calls and later SetTexture calls do nothing.
			this.www = null;
		}
	}
}
