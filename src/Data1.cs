/*
 * Serializable response pairing WWWModel's inherited code with a Data2 payload.
 */
using UnityEngine;

[System.Serializable]
public class Data1:WWWModel 
{
	public Data2 vals;
	
}
