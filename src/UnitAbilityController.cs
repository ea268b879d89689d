/*
 * Shows up to three ability icon slots for a unit, all hidden in Awake and filled by SetAbility
 * from an ability bit set.
 */
using UnityEngine;

public class UnitAbilityController : MonoBehaviour
{
    public GameObject ab1Obj;
    tk2dSprite ab1;
    public GameObject ab2Obj;
    tk2dSprite ab2;
    public GameObject ab3Obj;
    tk2dSprite ab3;

    // Use this for initialization
    void Awake()
    {
        this.ab1Obj.SetActive(false);
        this.ab2Obj.SetActive(false);
        this.ab3Obj.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetAbility(GameUtility.Ability ability)
    {
        if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);

        int activeNum = 0;
        GameObject[] objs = new GameObject[3]{
            this.ab1Obj, this.ab2Obj, this.ab3Obj
        };
        foreach (GameObject o in objs)
        {
            o.SetActive(false);
        }

        // Only bits 0 and 1 are tested; each set bit fills the next free slot, so ability 2 alone
        // puts icon 02 in the first slot.
        for (int i = 0; i < 2; i++)
        {
            int abNum = (1 << i);
            if (((int)ability & abNum) > 0)
            {
                objs[activeNum].SetActive(true);
                tk2dSprite sprite = objs[activeNum].GetComponent<tk2dSprite>();
                // D2 pads the number, so bit 0 gives mmi_nicon01.
                sprite.spriteId = sprite.GetSpriteIdByName(string.Format("mmi_nicon{0:D2}", i + 1));
                activeNum++;
            }
        }
    }
}
