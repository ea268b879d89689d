/*
 * Reflects the saved sound, sound-effect and left-hand settings onto three toggle buttons at
 * start, applies each toggle change to the sound and game singletons as it happens, and writes the
 * buttons' pressed states back through SaveManager only when Save is called.
 */
using UnityEngine;

public class OptionController : MonoBehaviour {

	public GameObject SoundBtnObj;
	private tk2dUIButton soundBtn;
	public GameObject SeBtnObj;
	private tk2dUIButton seBtn;
	public GameObject LeftHandBtnObj;
	private tk2dUIButton leftHandBtn;
	
	// Use this for initialization
	void Start () {
		SaveManager saveManager = SaveManager.Instance;
		
		//サウンド
		if (SoundBtnObj != null) {
			soundBtn = SoundBtnObj.GetComponent<tk2dUIButton>();
			if (saveManager.LoadSound()) {
				soundBtn.On();
			}
			else {
				soundBtn.Off();
			}
		}
		
		//SE
		if (SeBtnObj != null) {
			seBtn = SeBtnObj.GetComponent<tk2dUIButton>();
			if (saveManager.LoadSE()) {
				seBtn.On();
			}
			else {
				seBtn.Off();
			}
		}
		
		//左利き
		if (LeftHandBtnObj != null) {
			leftHandBtn = LeftHandBtnObj.GetComponent<tk2dUIButton>();
			if (saveManager.LoadLeftHand()) {
				leftHandBtn.On();
			}
			else {
				leftHandBtn.Off();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Each handler changes the live setting at once and ignores index; nothing here is persisted
	/// until Save runs.
	/// </summary>
	private void OnSound(int index) {
		SoundManager.Instance.MuteSound(false);
	}
	
	private void OffSound(int index) {
		SoundManager.Instance.MuteSound(true);
	}
	
	private void OnSE(int index) {
		SoundManager.Instance.MuteSE(false);
	}
	
	private void OffSE(int index) {
		SoundManager.Instance.MuteSE(true);
	}
	
	private void OnLeftHand(int index) {
		GameManager.Instance.isLeftHand = true;
	}
	
	private void OffLeftHand(int index) {
		GameManager.Instance.isLeftHand = false;
	}
	
	/// <summary>
	/// Save relies on Start having cached the buttons, so a button whose object was left unassigned
	/// stays null and its setting is skipped; Pressed is stored as the on state.
	/// </summary>
	public void Save() {
		SaveManager saveManager = SaveManager.Instance;
		//サウンド
		if (soundBtn != null) {
			saveManager.SaveSound(soundBtn.Pressed);
		}
		//SE
		if (seBtn != null) {
			saveManager.SaveSE(seBtn.Pressed);
		}
		
		//左利き
		if (leftHandBtn != null) {
			saveManager.SaveLeftHand(leftHandBtn.Pressed);
		}
	}
}
