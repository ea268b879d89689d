/*
 * Runs the background for a unit-get cut-in. SetUp picks normal or rare textures, which are
 * applied on the next Update. SetDefault and SetGacha move the two anchor objects, and OnEffect
 * lazily creates and replays one effect under effectRoot.
 */
using UnityEngine;

public class UnitGetCutinBackgroundController : MonoBehaviour
{
    public GameObject effectPfb;
    private EffectController effect;

    public GameObject effectRoot;
    public GameObject[] bgObjs;
    public GameObject place1Obj;
    public GameObject place2Obj;

    public GameObject normalSpriteCollection;
    public GameObject rareSpriteCollection;

    private bool isStarting;

    private bool isRare;
    private bool init;

    private void OnDisable()
    {
        // Stops the effect when this object is hidden; the effect object itself is kept for the
        // next OnEffect.
        if(effect!=null)
        effect.Stop();
    }

    private void Awake()
    {
    }

    private void Start()
    {
    }

    /// <summary>
    /// Only records the choice. The textures change on the following Update, so the collections are
    /// read in that frame.
    /// </summary>
    public void SetUp(bool _rare)
    {
        isRare = _rare;
        init = true;
    }

    private void SetBgTexture(bool isRare)
    {
        tk2dSpriteCollectionData collection = null;
        string format = string.Empty;
        if (isRare)
        {
            collection = rareSpriteCollection.GetComponent<tk2dSpriteCollectionData>();
            format = "stbg_r{0:D2}";
        }
        else
        {
            collection = normalSpriteCollection.GetComponent<tk2dSpriteCollectionData>();
            format = "stbg{0:D2}";
        }
        
        // bgObjs may hold at most nine entries, one per element here. The first two both use 1.
        // For a rare background, index 2 gives "stbg_r02".
        int[] idNums = new int[]{1, 1, 2, 3, 4, 5, 6, 7, 8};
        int i = 0;
        foreach(var obj in bgObjs){
            tk2dSprite tks = obj.GetComponent<tk2dSprite>();
            tks.SetSprite(collection, string.Format(format, idNums[i]));
            i++;
        }
    }

    private void Update()
    {
        if (init)
        {
            SetBgTexture(isRare);
            init = false;
        }
    }

    public void SetDefault()
    {
        // In both layouts place1 sits 224 units above place2: 224 - 0 here, and 179 - (-45) in
        // SetGacha.
        place1Obj.transform.localPosition = new Vector3(0, 224, 0);
        place2Obj.transform.localPosition = new Vector3(0, 0, 0);
    }

    public void SetGacha()
    {
        place1Obj.transform.localPosition = new Vector3(0, 179, 0);
        place2Obj.transform.localPosition = new Vector3(0, -45, 0);
    }

    public void OnEffect()
    {
        if (effect == null)
        {
            // The effect is created on the first call only and then reused. It is moved onto
            // effectRoot's layer so the camera that renders the root also renders it.
            GameObject obj = GameObject.Instantiate(effectPfb) as GameObject;
            obj.transform.parent = effectRoot.transform;
            obj.transform.localPosition = Vector3.zero;
            GameUtility.ChangeLayersRecursively(obj, effectRoot.layer);
            
            effect = obj.GetComponent<EffectController>();
        }
        
        effect.Play();
    }
}
