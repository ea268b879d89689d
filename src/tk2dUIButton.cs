/*
 * Turns a sprite into a clickable button. Each frame Update checks the lock conditions, raycasts a
 * left click against this object's collider, and starts a press coroutine when nothing else lies
 * in front of it. Depending on Type, that coroutine swaps sprite ids, plays sounds and sends
 * onMessage, offMessage or pressedMessage to targetObject. For a plain button it starts a scale
 * pulse that sends messageName at its peak. Static flags shared by every instance make all other
 * buttons ignore clicks while one is held down or animating.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[AddComponentMenu( "2D Toolkit/GUI/tk2dUIButton" )]
public class tk2dUIButton : UITouchController {

	/// <summary>
	/// none is a momentary button. switching toggles Pressed and sends onMessage or offMessage.
	/// pressOnly sends onMessage on the first press, then pressedMessage on each later press, with
	/// Pressed staying true.
	/// </summary>
	public enum SwitchType
	{
		none,
		switching,
		pressOnly,
	}

	/// <summary>
	/// Passed as the argument of every SendMessage call, so one receiver can tell buttons apart.
	/// </summary>
	public int Index = 0;

	public Camera viewCamera;

	public string buttonEnableSprite = string.Empty;

	public string buttonDisableSprite = string.Empty;

	public string buttonPressedSprite = string.Empty;

	/// <summary>
	/// Resolved from the names above by UpdateSpriteIds. -1 means the name was empty, and the code
	/// then leaves the current sprite alone.
	/// </summary>
	private int buttonEnableSpriteId = -1;

	private int buttonPressedSpriteId = -1;

	private int buttonDisableSpriteId = -1;

	public string messageName = string.Empty;

	public string onMessage = string.Empty;

	public string offMessage = string.Empty;

	public string pressedMessage = string.Empty;

	public GameObject[] attachDisableObjects;

	public GameObject[] attachSelectObjects;

	public bool playSelectAnimation = true;

	public SwitchType Type = SwitchType.none;

	public bool Pressed = false;
		
	/// <summary>
	/// Optional filter called with the screen mouse position before the raycast; returning false
	/// drops the click.
	/// </summary>
	public Func<Vector2, bool> IsEnableSelect = null;

	private bool disable = false;

	public bool Disable
	{
		get { return disable; }

		set
		{
			disable = value;

			if( sprite == null )
				return;
			// Disabled and enabled colors are applied only when buttonDisableColor is set, and the
			// whole setter does nothing visible without a sprite.
			if( value )
			{
				if( buttonDisableSpriteId != -1 )
					sprite.spriteId = buttonDisableSpriteId;
				if( buttonDisableColor )
				{
					SetDisableColor( gameObject, true );
					if (attachDisableObjects != null )
					{
						foreach( GameObject obj in attachDisableObjects )
						{	
							SetDisableColor( obj, true );
						}
					}
				}
			}
			else
			{
				// Switch types restore the sprite that matches Pressed, but only when a pressed
				// sprite id was resolved.
				if( Type == SwitchType.none )
				{		
					if( buttonEnableSpriteId != -1 )
						sprite.spriteId = buttonEnableSpriteId;
				}
				else
				{
					if((buttonPressedSpriteId != -1))
						sprite.spriteId = Pressed? buttonPressedSpriteId : buttonEnableSpriteId;
				}
				if( buttonDisableColor )
				{
					SetDisableColor( gameObject, false );
					if( attachDisableObjects != null )
					{
						foreach( GameObject obj in attachDisableObjects )
						{
							SetDisableColor( obj, false );
						}
					}
				}
			}
		}
	}

	public bool buttonDisableColor = false;

	public AudioClip buttonPressedSound;

	public AudioClip buttonOnSound;

	public AudioClip buttonOffSound;

	private static string TAG = "tk2dUIButton";

	/// <summary>
	/// Shared by all buttons and held for the whole press coroutine, so a second button cannot
	/// start a press until it ends.
	/// </summary>
	private static bool staticButtonDown = false;
	
	private static readonly Color disableColor = new Color( 0.6f, 0.6f, 0.6f, 1 );

	public GameObject targetObject = null;

	/// <summary>
	/// Full pulse length in seconds; the grow half and the shrink half each last 0.1 s.
	/// </summary>
	private float selectAnimationTime = 0.2f;

	private bool isSelectAnimation = false;

	private float selectAnimationTimer = 0.0f;

	/// <summary>
	/// false during the grow half of the pulse, true during the shrink half.
	/// </summary>
	private bool selectAnimCounter = false;

	/// <summary>
	/// Local scales captured when the pulse starts: index 0 is this object, index i is
	/// attachSelectObjects[i-1]. SetScale multiplies these stored values, so repeated pulses do not
	/// compound.
	/// </summary>
	private List<Vector3> scales = new List<Vector3>();
	
	tk2dBaseSprite sprite = null;

	/// <summary>
	/// Shared by all buttons; it blocks other pulses and makes isLocking true on every instance.
	/// </summary>
	private static bool isStaticSelecting = false;

	private bool isSelecting = false;

	/// <summary>
	/// Set by CallMessage for pressedWaitTime seconds to keep this button locked.
	/// </summary>
	private bool isCallMessage = false;

	/// <summary>
	/// Recolors obj and all its children. Text meshes are committed after the color change.
	/// </summary>
	private void SetDisableColor( GameObject obj, bool on )
	{
		if( obj == null )
			return;
		tk2dTextMesh[] texts = obj.GetComponentsInChildren<tk2dTextMesh>();
		foreach( tk2dTextMesh text in texts )
		{
			if( on )
			{
				text.color = disableColor;
			}
			else
			{
				text.color = new Color( 1, 1, 1, 1 );
			}
			text.Commit();
		}
		tk2dBaseSprite[] sprites = obj.GetComponentsInChildren<tk2dBaseSprite>();
		foreach( tk2dBaseSprite sprite in sprites )
		{
			if( on )
			{
				sprite.color = disableColor;
			}
			else
			{
				sprite.color = new Color( 1, 1, 1, 1 );
			}
		}
	}

	/// <summary>
	/// On and Off set switch state from code without sounds or messages. They do nothing for
	/// SwitchType.none or when the state already matches.
	/// </summary>
	public void On()
	{
		if( Type != SwitchType.none )
		{
			if( Pressed == false )
			{
				if( buttonPressedSpriteId != -1 )
					sprite.spriteId = buttonPressedSpriteId;
				Pressed = true;
			}
		}
	}

	public void Off()
	{
		if( Type != SwitchType.none )
		{
			if( Pressed == true )
			{
				if( buttonEnableSpriteId != -1 )
				    sprite.spriteId = buttonEnableSpriteId;
				Pressed = false;
			}
		}
	}

	void OnEnable()
	{
		// Dialog buttons get their collider here, on every enable; other buttons get it once in
		// Start.
		if( IsDialog )
		{
			if ( collider == null )
			{
				BoxCollider collider = gameObject.AddComponent<BoxCollider>();
				Vector3 scale = collider.extents;
				// Keeps the x and y of the auto-sized box and gives it a half-depth of 0.2 along
				// z.
				scale.z = 0.2f;
				collider.extents = scale;
			}
		}
	}

	/// <summary>
	/// Deactivating the GameObject stops its coroutines before their final flag reset. Clearing
	/// here, and ending any pulse, keeps the shared flags from blocking every other button.
	/// </summary>
	void OnDisable()
	{
		if( isSelecting )
			SelectFinish();

		if( buttonDown )
		{
			buttonDown = false;
			staticButtonDown = false;
		}
	}

	void Awake()
	{
		sprite = GetComponent<tk2dBaseSprite>();
		if (sprite)
        {
			UpdateSpriteIds();
		}
	}

	// Use this for initialization
	void Start () 
	{	
		// Camera search order: the nearest ancestor with a camera, then tk2dCamera, then
		// tk2dCustomCamera, then Camera.main.
		if( viewCamera == null )
		{
			Transform parent = transform;
			for( ; parent && parent.camera == null ; parent = parent.parent );
			if( parent && parent.camera != null )
				viewCamera = parent.camera;
			if( viewCamera == null && tk2dCamera.inst )
				viewCamera = tk2dCamera.inst.mainCamera;
			if( viewCamera == null && tk2dCustomCamera.inst )
				viewCamera = tk2dCustomCamera.inst.mainCamera;
			if( viewCamera == null )
				viewCamera = Camera.main;
		}

		if ( IsDialog == false && collider == null )
		{
		    BoxCollider collider = gameObject.AddComponent<BoxCollider>();
			Vector3 scale = collider.extents;
			scale.z = 0.2f;
			collider.extents = scale;
		}

		// Reapplies the serialized disable value through the property so the sprite and colors
		// match it.
		Disable = disable;
	}

	/// <summary>
	/// Needs a sprite (Awake checks this) and must be called again whenever a sprite name changes.
	/// </summary>
	public void UpdateSpriteIds()
	{
		buttonEnableSpriteId = buttonEnableSprite.Length > 0? sprite.GetSpriteIdByName(buttonEnableSprite):-1;
		buttonPressedSpriteId = buttonPressedSprite.Length > 0? sprite.GetSpriteIdByName(buttonPressedSprite):-1;
		buttonDisableSpriteId = buttonDisableSprite.Length > 0? sprite.GetSpriteIdByName(buttonDisableSprite):-1;
	}
	
	IEnumerator coHandleButtonPress()
	{
		// Ignores the press if this button or any other is already down.
		if( buttonDown || staticButtonDown )
			yield break;
		
		buttonDown = true;
		staticButtonDown = true;

		if( Type == SwitchType.none )
		{
			PlaySound( buttonPressedSound );

			if( buttonPressedSpriteId != -1 )
				sprite.spriteId = buttonPressedSpriteId;

			// messageName is not sent here; StartSelectAnimation sends it either at once or at the
			// peak of the pulse.
			if( targetObject && messageName.Length > 0 )
			{
				StartSelectAnimation();

				if (typeSe == TypeSE.Auto)
				{
					PlayTypeSE(TypeSE.Ok);
				}
				else
				{
					PlayTypeSE();
				}
			}

			if( gameObject.activeSelf )
				yield return StartCoroutine( LocalWaitForSeconds(pressedWaitTime ) );

			// Waits out the press delay, then polls in 0.1 s steps while the left mouse button
			// stays held.
			while(Input.GetMouseButton(0))
			{
				if (this.gameObject.activeSelf)
				{
					yield return StartCoroutine(LocalWaitForSeconds(0.1f));
				}
			}

			// Picks the sprite from disable as it is now, since disable may have changed during
			// the wait.
			if( buttonEnableSpriteId != -1 && disable == false )
				sprite.spriteId = buttonEnableSpriteId;
			if( buttonDisableSpriteId != -1 && disable == true )
				sprite.spriteId = buttonDisableSpriteId;
		}
		else
		{
			if( Pressed == true )	// Off
			{
				if( Type == SwitchType.switching )
				{
					PlaySound( buttonOffSound );
					
					if( buttonEnableSpriteId != -1 )
						sprite.spriteId = buttonEnableSpriteId;

					if( targetObject && offMessage.Length > 0 )
					{
						targetObject.SendMessage( offMessage, Index );

						if (typeSe == TypeSE.Auto)
						{
							PlayTypeSE(TypeSE.Cancel);
						}
						else if (typeSe == TypeSE.Cancel)
						{
							PlayTypeSE();
						}
					}

					Pressed = false;

					if( gameObject.activeSelf )
						yield return StartCoroutine( LocalWaitForSeconds(pressedWaitTime ) );

					while(Input.GetMouseButton(0))
					{
						if (this.gameObject.activeSelf)
						{
							yield return StartCoroutine(LocalWaitForSeconds(0.1f));
						}
				    }
				}

				if( Type == SwitchType.pressOnly )
				{
					if( targetObject && pressedMessage.Length > 0 )
					{
						targetObject.SendMessage( pressedMessage, Index );

						if (typeSe == TypeSE.Auto)
						{
							PlayTypeSE(TypeSE.Cancel);
						}
						else if (typeSe == TypeSE.Ok)
						{
							PlayTypeSE();
						}
					}

					if( gameObject.activeSelf )
						yield return StartCoroutine( LocalWaitForSeconds(pressedWaitTime ) );

					while(Input.GetMouseButton(0))
					{
						if (this.gameObject.activeSelf)
						{
							yield return StartCoroutine(LocalWaitForSeconds(0.1f));
						}
				    }
				}
			}
			else					// On
			{
				PlaySound( buttonOnSound );
				
				if( buttonPressedSpriteId != -1 )
					sprite.spriteId = buttonPressedSpriteId;

				if( targetObject && onMessage.Length > 0 )
				{
					targetObject.SendMessage( onMessage, Index );

					if (typeSe == TypeSE.Auto)
					{
						PlayTypeSE(TypeSE.Ok);
					}
					else if (typeSe == TypeSE.Ok)
					{
						PlayTypeSE();
					}
				}
				
				Pressed = true;

				if( gameObject.activeSelf )
					yield return StartCoroutine( LocalWaitForSeconds(pressedWaitTime ) );

				while(Input.GetMouseButton(0))
				{
					if (this.gameObject.activeSelf)
					{
						yield return StartCoroutine(LocalWaitForSeconds(0.1f));
					}
			    }
			}
		}

		buttonDown = false;
		staticButtonDown = false;
	}

	private void StartSelectAnimation()
	{
		// When playSelectAnimation is off, the message goes out at once. When on, a click that
		// arrives while any pulse runs is dropped without a message.
		lock (this)
		{
			if (!playSelectAnimation)
			{
				targetObject.SendMessage(messageName, Index);
				return;
			}
	
			if (isSelectAnimation || isStaticSelecting)
				return;
	
			scales.Clear();
			scales.Add(gameObject.transform.localScale);
			foreach (GameObject obj in attachSelectObjects)
			{
				scales.Add(obj.transform.localScale);
			}
	
			selectAnimationTimer = 0;
			selectAnimCounter = false;
			isSelectAnimation = true;
			isStaticSelecting = true;
			isSelecting = true;
		}
	}

	public bool isLocking
	{
		get
		{
			// True if any of these fails: the base touch check, no button down, not disabled, not
			// locked, no pulse running, and no CallMessage lock.
			return !(
				IsTouchOK() &&
				staticButtonDown == false &&
				disable == false &&
				isLock == false &&
				isStaticSelecting == false &&
				isCallMessage == false
				);
		}
	}	


	void Update () 
	{
		SelectAnimation();

		if( isLocking == false )
		{
			if (Input.GetMouseButtonDown(0))
			{
				// The object's layer bit must be in the camera mask; for example, layer 5 needs
				// bit 32.
				if( ((1<<gameObject.layer) & viewCamera.cullingMask ) == 0 )
					return;
				if ((IsEnableSelect != null) && !IsEnableSelect(Input.mousePosition))
					return;

				Ray ray = viewCamera.ScreenPointToRay( Input.mousePosition );
				RaycastHit hitInfo;
				// Hits only this collider. Physics.Raycast then checks for any collider up to 0.01
				// short of that hit, and the click counts only if nothing is nearer.
				if( collider.Raycast( ray, out hitInfo, 100000000 ) )
				{
					if( Physics.Raycast( ray, hitInfo.distance-0.01f ) == false )
					{
						StartCoroutine( coHandleButtonPress() );
					}
				}
			}
		}
	}

	void SelectAnimation()
	{
		if (isSelectAnimation == false)
			return;

		selectAnimationTimer += Time.deltaTime;
		
		// Each half lasts 0.1 s. PI*90*x/180 equals PI/2*x, so t rises as a sine and falls as a
		// cosine. Example: timer 0.05 gives sin(PI/4) ≈ 0.707 and a scale of about 1.07.
		float time = selectAnimationTime * 0.5f;
		if (selectAnimationTimer < time)
		{
			float t = selectAnimCounter? Mathf.Cos(Mathf.PI * 90 * selectAnimationTimer / time / 180):Mathf.Sin(Mathf.PI * 90 * selectAnimationTimer / time / 180);
			float scale = Mathf.Lerp(1.0f, 1.1f, t);
			SetScale(scale);
		}
		else if (selectAnimCounter == true)
		{
			SelectFinish();
		}
		else
		{
			// At the end of the grow half, the message is sent and the timer restarts for the
			// shrink half.
			targetObject.SendMessage(messageName, Index);
			
			selectAnimationTimer = 0;
			selectAnimCounter = true;
		}
	}
	
	/// <summary>
	/// Restores the stored scales exactly and clears the shared flags, letting other buttons
	/// respond again.
	/// </summary>
	void SelectFinish()
	{
		SetScale(1);
		
		selectAnimationTimer = 0;
		selectAnimCounter = false;
		isSelectAnimation = false;
		isStaticSelecting = false;
		isSelecting = false;
	}

	private void SetScale(float scale)
	{
		int index = 0;
		foreach (Vector3 v in scales)
		{
			if (index == 0)
				gameObject.transform.localScale = v * scale;
			else
				attachSelectObjects[index - 1].transform.localScale = v * scale;
			
			index++;
		}
	}

	#region メッセージ呼び出し用

	private void LockCallMessage()
	{
		isCallMessage = true;
		// Invoke finds UnLockCallMessage by name, so renaming that method breaks the unlock.
		Invoke("UnLockCallMessage", pressedWaitTime);
	}
	
	private void UnLockCallMessage()
	{
		isCallMessage = false;
	}

	#endregion
	
	#region メッセージ送信

	/// <summary>
	/// Sends messageName from code, under the same locks as a click but without sound or pulse,
	/// then locks this button for pressedWaitTime.
	/// </summary>
	public void CallMessage()
	{
		if (isLocking)
			return;
		
		if (targetObject == null || string.IsNullOrEmpty(messageName) == true)
			return;
		
		targetObject.SendMessage(messageName, Index);
		
		LockCallMessage();
	}
	
	#endregion
}
