/*
 * Holds the settings for a clickable sprite: images for its states, a sound, target objects with
 * method names, and callback fields that Dialog and QuizScene fill in to react to clicks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class Button : SpriteBase {
	[HideInInspector]
	public bool Enabled = false;
	public bool Breakable = true;
	public Sprite PressedImage;
	public Sprite NormalImage;
	public AudioSource ButtonSound;
	public GameObject ActionTarget;
	public String ActionMethod;
	/// <summary>
	/// These callbacks are plain delegate fields, so assigning one with = replaces any earlier
	/// handler instead of adding to it.
	/// </summary>
	public System.Action OnPressed;
	public System.Action OnReleased;
	public System.Action OnClicked;
	public GameObject Right;
	public GameObject Left;
	public GameObject Up;
	public GameObject Down;
	public String RightMethod;
	public String LeftMethod;
	public String UpMethod;
	public String DownMethod;
	public GameObject Text;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetPressedImage(string str) {
	}
}
