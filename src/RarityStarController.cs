/*
 * Shows the first rarity stars and hides the rest. For example, rarity 3 with five stars shows
 * entries 0 to 2.
 */
using UnityEngine;

public class RarityStarController : MonoBehaviour
{

    public GameObject[] starSprites;

    public void SetRarity(int rarity)
    {
        int count = 0;
        foreach(GameObject star in starSprites)
        {
            if(star != null)
            {
                star.SetActive(count < rarity);
            }
            count++;
        }
    }
}
