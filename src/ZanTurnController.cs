/*
 * Shows the remaining turn count in a tk2d text mesh, hides itself in battle or when there is no
 * turn limit, and pulses the text toward red on the last two turns.
 */
using UnityEngine;

public class ZanTurnController : MonoBehaviour {
    private tk2dTextMesh textMesh;
    
    private int zanTurn;
    public int ZanTurn {
        set {
            // Skips the text rebuild when the polled value has not changed.
            if(zanTurn == value) return;
            zanTurn = value;
        
            textMesh.text = string.Format(StringUtility.GAME_ZANTURN, zanTurn);
            textMesh.Commit();
        }
    }
    
    private void Awake() {
        textMesh = gameObject.GetComponent<tk2dTextMesh>();
    }
    
    // Use this for initialization
    void Start () {
        if(GamePlayManager.Instance.IsBattle || !GamePlayManager.Instance.HasLimitTurn) {
            gameObject.SetActive(false);
        }
    }
    
    // Update is called once per frame
    void Update () {
        ZanTurn = GamePlayManager.Instance.ZanTurn;

        // Green and blue follow sin(πft) while red stays 1, so the text swings between white and
        // red; f = 3 gives one pulse every 2/3 s here, and f = 6 one every 1/3 s below.
        if(zanTurn == 2) {
            float f = 3f;
			float wave = Mathf.Sin((Mathf.PI*f)*Time.time);
			textMesh.color = new Color(1f,wave,wave,1f);
			textMesh.Commit();
        }

        if(zanTurn == 1) {
            float f = 6f;
			float wave = Mathf.Sin((Mathf.PI*f)*Time.time);
			textMesh.color = new Color(1f,wave,wave,1f);
			textMesh.Commit();
        }
    }
}
