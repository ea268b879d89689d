using UnityEngine;

/// <summary>
/// ユーザ名用ラベル
/// </summary>
public class MenuNameController : MonoBehaviour
{
    public GameObject NameObject;
    private UIShadowTextController nameText;
    
    void Awake(){
        nameText = NameObject.GetComponent<UIShadowTextController>();
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// ユーザ名設定
    /// </summary>
    public void SetUserName(string name = "unknown")
    {
		nameText.Text = name;
    }
}
