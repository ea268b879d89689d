/*
 * Maps nine arrow objects, laid out row by row, onto a 3x3 grid around an empty centre cell, then
 * shows or hides each arrow from a unit's movement-range table. Awake caches the arrow components,
 * and Setup reads them, so Setup must run after Awake.
 */
using UnityEngine;

public class AttackArrowsController : MonoBehaviour
{
    public GameObject[] attackArrowsObj;
    /// <summary>
    /// Indexed [x, y]. The centre slot [1, 1] is never filled and stays null.
    /// </summary>
    private AttackArrowController[,] attackArrows = new AttackArrowController[3, 3];

    void Awake()
    {
        int ix = 0;
        for (int y = 0; y < 3;y++)
        {
            // ix advances on every cell, the skipped centre included, so attackArrowsObj needs
            // nine entries and entry 4 (the centre) is not read here.
            for (int x = 0; x < 3; ix++, x++)
            {
                if (x == 1 && y == 1)
                {
                    continue;
                }
                attackArrows[x, y] = attackArrowsObj[ix].GetComponent<AttackArrowController>();
            }
        }

    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void Setup(UnitModel model)
    {
        this.gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        int ix = 0;
        for (int y = 0; y < 3; y++)
        {
            for (int x = 0; x < 3; x++)
            {
                var obj = attackArrowsObj[ix];
                var arrow = attackArrows[x, y];
                // MvRge is indexed [y, x], the reverse of attackArrows. For example x=2, y=0 reads
                // MvRge[0, 2] and drives attackArrowsObj[2].
                int range = model.MvRge[y, x];
                // The centre arrow is null, so the centre object is always hidden. A range of zero
                // or less also hides the cell.
                if (arrow != null && range > 0)
                {
                    obj.SetActive(true);
					arrow.Initialize(GameUtility.UnitStand.Player, range);
                }
                else if ( obj != null )
                {
                    obj.SetActive(false);
                }

                ix++;
            }
        }
    }
}
