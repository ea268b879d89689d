using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// テキスト入力コンポーネント
/// Prefabにコンポーネントとしてアタッチするか、Textオブジェクトにコンポーネントを追加し
/// inspectorからパラメータを設定する
/// </summary>
public class UITextLabel : UITouchController {
	
	public UnityEngine.Camera viewCamera;

	private BoxCollider labelCollider = null;

	/// <summary>
	/// 編集対象となるラベルオブジェクト
	/// </summary>
	public GameObject labelObject;

	/// <summary>
	/// 編集対象となるラベルコンポーネント
	/// </summary>
	private tk2dTextMesh label;

	/// <summary>
	/// ラベルにマウスがかぶさった時に選択中のTextLabelオブジェクトが格納される
	/// 他のオブジェクトがラベルイベントを受け取るためのアクセサ
	/// <example>
	/// <code>
	/// void OnInput(string inputText){
	/// 	if(UITextLabel.current != null){
	/// 		UITextLabel currentLabel = UITextLabel.current;
	/// 
	/// 		// ラベルオブジェクトを取得
	/// 		if(currentLabel.labelObject != null){
	///				tk2dTextMesh label = currentLabel.labelObject.GetComponentInChildren<tk2dTextMesh>();
	/// 		}
	/// 	}
	/// }
	/// </code>
	/// </example>
	/// </summary>
	static public UITextLabel current;

	/// <summary>
	/// 表示する文字列の取得プロパティ
	/// </summary>
	public string Text {
		get { return mText; }
		// On first use, the tk2dTextMesh and the default text are looked up by Init.
		set {
			if(mDoInit) Init ();
			mText = value;
			if(label != null) {
				// Empty input shows the default text, while mText keeps the empty value.
				if(string.IsNullOrEmpty(value)) value = mDefaultText;
				label.text = selected ? value + caratChar : value;
				label.Commit();
			}
		}
	}

	/// <summary>
	/// 選択状態かどうか
	/// </summary>
	public bool Selected {get {return selected;} set {selected = value;}}

	/// <summary>
	/// iPod, iPad, iPhone のソフトウェアキーボードを呼び出すため、パスワード入力かどうか
	/// </summary>
	private bool isPassword = false;

	/// <summary>
	/// 入力可能な最大文字数
	/// 任意で設定可能
	/// なお、初期状態では最大文字数を超えた場合は入力字を破棄する
	/// </summary>
	public int maxChars = 0;

	private TouchScreenKeyboard mKeyboard;

	private bool selected;
	private string mText = string.Empty;
	private string mDefaultText = string.Empty;

	/// <summary>
	/// ソフトウェアキーボードのキーボード種別
	/// </summary>
	public KeyboardType type = KeyboardType.Default;

	public delegate void OnSubmit (string inputString);

	/// <summary>
	/// エディター入力決定時の通知先
	/// Submitが呼び出されます
	/// </summary>
	public GameObject eventReceiver;

	public OnSubmit onSubmit;

	public System.Action onOpen;

	/// <summary>
	/// 入力決定時の通知ハンドラ
	/// </summary>
	public string functionName = "OnSubmit";

	public delegate char Validator (string currentText, char nextChar);

	public Validator validator;

	public string caratChar = "|";

	private string text;

	/// <summary>
	/// スマートフォンのソフトウェアキーボードで
	/// 設定可能な値
	/// TouchScreenKeyboardのTypeメンバに同じ
	/// </summary>
	public enum KeyboardType {
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}

	/// <summary>
	/// 無効化プロパティ
	/// </summary>
	public bool Disabled {get{return !labelCollider.enabled;} set{labelCollider.enabled = !value;}}

	/// <summary>
	/// 初期化が必要かどうかのフラグ
	/// </summary>
	private bool mDoInit = true;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init(){
		if (mDoInit){
			mDoInit = false;
			
			if (label == null){
				label = GetComponentInChildren<tk2dTextMesh>();
			}

			// Use the object's text as the default value
			if (label != null){
				mDefaultText = label.text;
			}else{
				// With no tk2dTextMesh the component disables itself, and OnSelect then exits
				// early.
				enabled = false;
			}
		}
	}

	void Awake(){
	}
	
	// Use this for initialization
	void Start () {
		labelCollider = GetComponentInChildren<BoxCollider>();
	}
	
	// Update is called once per frame
	void Update () {
		// デフォルトの入力処理
		// タッチ操作不許可な場合は処理を行わない
		if (IsTouchOK() && Input.GetMouseButtonDown(0)){
			Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			// Accepts a tap only if the collider is hit and nothing else lies in front of it. The
			// 0.01 offset keeps the ray from reaching the label's own collider.
			if (labelCollider.Raycast(ray, out hit, 100000000f) && !Physics.Raycast(ray, hit.distance - 0.01f)){
				StartCoroutine(OnSelect(!selected));
			}
		
		}
		if (mKeyboard == null) return;

         string text = mKeyboard.text;

            if (mText != text) {
				// Validate all input
				mText = string.Empty;
				for (int i = 0, imax = text.Length; i < imax; ++i) {
					char c = text[i];
                    if (validator != null) c = validator(mText, c);
					if (c != 0) mText += c;
				}
				// If some characters got filtered, update the text
				if (mText != text) mKeyboard.text = mText;
                UpdateLabel();
            }

        if (mKeyboard.done) {
        	// Submit the input field
        	selected = false;
        	UpdateLabel();
            mKeyboard = null;
            // current is set only during the submit callbacks, so receivers can read this label
            // through UITextLabel.current.
            current = this;
            if (onSubmit != null) onSubmit(mText);
			// With no receiver, the message goes to this object and SendMessage is called by
			// functionName. A missing handler is ignored.
			if (eventReceiver == null) eventReceiver = gameObject;
            eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
			current = null;
			
			// Deselect
			selected = false;
        }
	}
	
    private void UpdateLabel () {

		if (mDoInit) Init ();

		// 最大文字数が指定されている場合は切り取る
	    if (maxChars > 0 && mText.Length > maxChars) {
	    	mText = mText.Substring(0, maxChars);
		}

		if (label != null){
			// ラベルに表示する文言
			string fullText = selected ? mText + Input.compositionString + caratChar : mText;
			
			// ラベル文字更新
            label.text = fullText;
            label.Commit();
        }
    }

	/// <summary>
	/// 選択状態を切り替えたときの処理
	/// 選択状態にした場合は、スマートフォンではソフトウェアキーボードを表示する
	/// それ以外の場合はIMEからの入力を有効にする
	/// </summary>
	/// <param name="isSelected">If set to <c>true</c> is selected.</param>
    IEnumerator OnSelect (bool isSelected) {
        if (mDoInit) Init();
        if (label == null || !enabled) yield break;

        selected = isSelected;
		if (isSelected)
		{
			// Starting from the default text gives an empty input, so the default text is never
			// edited into the value.
			mText = label.text == mDefaultText ? string.Empty : label.text;
			
			
			// For iPhone and Android devices
			// iOS・Androidではソフトウェアキーボードを表示、それ以外はIMEからの入力になる
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				if (isPassword) {
					mKeyboard = TouchScreenKeyboard.Open(mText, TouchScreenKeyboardType.Default, false, false, true);
				} else {
					// This cast relies on KeyboardType listing its members in the same order as
					// TouchScreenKeyboardType.
					mKeyboard = TouchScreenKeyboard.Open(mText, (TouchScreenKeyboardType)((int)type));
				}
			} else {			
				
				// For PC, we must manually POST the events in order to display IME
	            Input.imeCompositionMode = IMECompositionMode.On;
			}
			
			// 画面更新
            if (onOpen != null) onOpen();

            UpdateLabel();
		} else {
			if (mKeyboard != null) {
				mKeyboard.active = false;
			}
			// 入力値がある場合はLabelのTextを更新する
			if (string.IsNullOrEmpty(mText)) {
				// Empty input restores the default text, and mText stays empty.
				label.text = mDefaultText;
			} else {
				label.text = mText;
			}
			label.Commit();
            Input.imeCompositionMode = IMECompositionMode.Off;

		}
		// The one-second wait delays nothing, since the coroutine ends right after it.
		yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// ソフトウェアキーボードを表示状態にする
    /// 「SwitchProfile」ボタンの使用する
    /// </summary>
    public void Open(){
    	StartCoroutine(OnSelect(true));
    }
    
    /// <summary>
    /// ソフトウェアキーボードを非表示状態にする
    /// </summary>
    public void Close(){
    	StartCoroutine(OnSelect(false));
    }
}
