using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Text label which allows to specify input text via on-screen keyboard.
/// </summary>
public class UITextLabel : UITouchController{
	
	public Camera viewCamera;          // Used to determine mouse clicks

	private BoxCollider	labelCollider	= null;		// Collider attached to the label
	public GameObject	labelObject		= null;
	private tk2dTextMesh label				= null;

	[NonSerialized] private bool isPassword			= false;	// True if the input should be hidden
	public int maxChars	= 0;			// Maximum number of characters

	/// <summary>
	/// Keyboard type used for input on mobiles.
	/// </summary>

	public enum	KeyboardType{
		Default = TouchScreenKeyboardType.Default,
		ASCIICapable = TouchScreenKeyboardType.ASCIICapable,
		NumbersAndPunctuation = TouchScreenKeyboardType.NumbersAndPunctuation,
		URL = TouchScreenKeyboardType.URL,
		NumberPad = TouchScreenKeyboardType.NumberPad,
		PhonePad = TouchScreenKeyboardType.PhonePad,
		NamePhonePad = TouchScreenKeyboardType.NamePhonePad,
		EmailAddress = TouchScreenKeyboardType.EmailAddress
	}
	
	/// <summary>
	/// Validation function can be used to validate or replace input characters.
	/// </summary>
	
	public delegate char	Validator(string currentText, char nextChar);
	
	[NonSerialized] private TouchScreenKeyboard	mKeyboard;					// Mobile keyboard
	public KeyboardType		type		= KeyboardType.Default;		// Mobile keyboard type
	public Validator		validator;												// Input validation function
	
	public GameObject		eventReceiver;								// Object that will receive OnSubmit events
	private string			text;											// Input text, updated after the change event finishes
	
	static private int	selectedID		= 0;						// Unique text input ID (based off of input's ID)
	
	public delegate void OnSubmit(string inputString);
	public OnSubmit onSubmit;
	public Action onOpen;
	public string functionName	= "OnSubmit";								// Function to call on the event receiver
	
	/// <summary>
	/// Used to prevent the label from updating.
	/// </summary>
	[NonSerialized] private string		mText			= string.Empty;
	
	[NonSerialized] private string		mDefaultText	= string.Empty;
	
	/// <summary>
	/// Getter/setter functions for label text used by this input.
	/// </summary>
	
	public string		Text{
		get{
			return mText;
		}
		set{
			// Init runs lazily so that setting Text before Start still finds the label and its
			// default text.
			if (mDoInit)	Init();
			
			mText = value;
			
			if (label != null)
			{
				// mText keeps the empty value, but the label shows the default text in its place.
				if (String.IsNullOrEmpty(value))
					value = mDefaultText;
				
				label.text		= (Selected)	? value + caratChar : value;
				label.Commit();
			}
		}
	}
	public string		caratChar		= "|";					// Character used for input position
	
	// True if the label is currently selected (has the input focus)
	public bool			Selected{
		get{
			// Only one label can hold focus at a time, because the focused instance's ID is stored
			// in a static field; zero means none is focused.
			return selectedID == GetInstanceID();
		}
		set{
			if (value)
				selectedID	= GetInstanceID();
			else
				selectedID	= 0;
		}
	}
	
	public bool			Disabled{
		get{
			return !labelCollider.enabled;
		}
		set{
			labelCollider.enabled	= !value;
		}
	}
	
	[NonSerialized] private bool		mDoInit			= true;							  // Label should be initialized
	
	private void	Init()
	{
		if (mDoInit)
		{
			mDoInit	= false;
			
			if (label == null) label = GetComponentInChildren<tk2dTextMesh>();
			
			if (label != null)
				mDefaultText = label.text;
			else
				enabled = false;
		}
	}
	
	void	Awake()
	{}
	
	void	Start()
	{ 
		labelCollider	= gameObject.GetComponentInChildren<BoxCollider>();
	}
	
	/// <summary>
	/// Mobile devices require additional updates to the Update() function.
	/// </summary>
	
	void	Update(){
		if (IsTouchOK() && TouchUtility.HasTouchStarted())
		{
			Ray ray = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
			
			RaycastHit hit;
			
			// The label is selected only if no other collider lies in front of it along the ray;
			// the 0.01 margin keeps the label's own hit from counting.
			if(labelCollider.Raycast(ray, out hit, 100000000.0f))
			{
				if (!Physics.Raycast(ray, hit.distance - 0.01f))
					StartCoroutine(OnSelect(!Selected));
			}
		}
		
		if (mKeyboard == null)	return;
		
		string	newText	= mKeyboard.text;
		if (mText != newText)
		{
			mText		= string.Empty;
			
			// Rebuilds the text one character at a time through the validator, which sees the text
			// accepted so far. A returned zero drops the character.
			for (int i = 0; i < newText.Length; i++)
			{
				char	c	= newText[i];
				
				if (validator != null)	c	= validator(mText, c);
				
				if (c != 0)	mText += c;
			}
			
			// Writes the filtered text back so the keyboard shows what was kept.
			if (mText != newText)	mKeyboard.text	= mText;
			
			UpdateLabel();
		}
		
		// When the keyboard closes, focus is dropped first, so UpdateLabel shows no caret. Then
		// onSubmit runs, then the SendMessage, both with the final text.
		if (mKeyboard.done){
			Selected	= false;
			UpdateLabel();
			mKeyboard			= null;
			
			if (onSubmit != null) onSubmit(mText);
			
			if (eventReceiver == null) eventReceiver = gameObject;
			
			eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Update the text label with the input field's current value.
	/// </summary>
	
	private void	UpdateLabel()
	{
		if (mDoInit)	Init();
		
		if (maxChars > 0)
		{
			// Characters past maxChars are cut off; zero or less means no limit.
			if (mText.Length > maxChars)	mText = mText.Substring(0, maxChars);
		}
		
		if (label != null)
		{
			// Display the text
			string	text	= (Selected)	? mText + Input.compositionString + caratChar : mText;
		
			label.text		= text;
			label.Commit();
		}
	}
	
	/// <summary>
	/// If you set 'isSelected' to false externally, make sure to deactivate the mobile keyboard first.
	/// </summary>

	private IEnumerator	OnSelect(bool isSelected){
		if (mDoInit)	Init();
		
		if (label != null && enabled)
		{
			if (isSelected)
			{
				// If the label is showing its placeholder, editing starts empty instead of from
				// the placeholder text.
				mText = (label.text == mDefaultText) ? string.Empty : label.text;
				
				// The on-screen keyboard opens only on iPhone and Android; other platforms take
				// typed input through the IME instead.
				if(	Application.platform == RuntimePlatform.IPhonePlayer ||
					Application.platform == RuntimePlatform.Android )
				{
					if (isPassword) 
						mKeyboard = TouchScreenKeyboard.Open(mText, TouchScreenKeyboardType.Default, false, false, true);
					else
						mKeyboard = TouchScreenKeyboard.Open(mText, (TouchScreenKeyboardType)type);
				}
				else
					Input.imeCompositionMode	= IMECompositionMode.On;

				Selected = true;

				if (onOpen != null) 
				{
					onOpen();
				}			

				UpdateLabel();
			}
			else
			{
				if (mKeyboard != null)	mKeyboard.active = false;
				
				if (String.IsNullOrEmpty(mText))
					label.text	= mDefaultText;
				else
					label.text	= mText;
			
				label.Commit();
				
				Selected	= false;
				
				Input.imeCompositionMode	= IMECompositionMode.Off;
			}
		}
		
		yield return 0;
	}
	
	public void Open()  { StartCoroutine(OnSelect(true));  }

	public void Close() { StartCoroutine(OnSelect(false)); }
}
