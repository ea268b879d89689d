/*
 * Holds the banner entries of a response in vals.
 */
using UnityEngine;
using LitJson;

public class WWWBannerModel
{
	public BannerModel[] vals;
}
