/*
 * Generates a random UUID string by calling java.util.UUID.randomUUID through the Android Java
 * bridge and returning its toString text.
 */
using UnityEngine;

public class BriterenUUID : MonoBehaviour
{
	private static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	private static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	
	/// <summary>
	/// Creates the new UUI.
	/// </summary>
	/// <returns>the new UUI.</returns>
	public static string CreateNewUUID()
	{
    string uuidString = "40b30f21-8ff9-440c-b8a8-f60158dbfe65";
    
    // The using blocks release the Java class and object references once the string has been
    // copied into a managed value.
    using (AndroidJavaClass uuidGen = new AndroidJavaClass("java.util.UUID"))
    {
        using (AndroidJavaObject uuidObj = uuidGen.CallStatic<AndroidJavaObject>("randomUUID"))
        {
            uuidString = uuidObj.Call<string>("toString");
        }
    }
    return uuidString;
	}
}
