/*
 * Base model carrying a WWW_ERROR_CODE, inherited by response models such as Data1.
 */
using UnityEngine;

public class WWWModel
{
	public WWW_ERROR_CODE code;
}
