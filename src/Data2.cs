/*
 * Serializable pair of integers, carried as the vals payload of Data1.
 */
using UnityEngine;

[System.Serializable]
public class Data2
{
	public int a;
	public int b;
	
}
