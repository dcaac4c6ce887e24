/*
 * Builds a yes/no prompt from a prefab at runtime. NewDialog instantiates the prefab, writes the
 * message and button labels, and sets each button's click to run OnYes or OnNo and then destroy
 * the dialog. Callers assign OnYes and OnNo after NewDialog returns; this works because the click
 * handlers read those fields only when a button is clicked.
 */
using UnityEngine;
using System;

public class Dialog : SpriteBase
{
	public GameObject Black;
	public TextMesh MessageSprite;
	public Button YesButton;
	public Button NoButton;
	public TextMesh YesText;
	public TextMesh NoText;

	private string message { get; set; }
	private SpriteBase bg;
	private Sprite toast;

	private string yesTextureOn;
	private string yesTextureOff;
	private string noTextureOn;
	private string noTextureOff;

	public System.Action OnYes;
	public System.Action OnNo;

	public static Dialog NewDialog(string message, string yesText = "はい", string noText = "いいえ") {
		var res = Resources.Load("Prefab/DialogPrefab");
		Debug.Log ("Dailog" + res);
		GameObject dialog = (GameObject)Instantiate(res, new Vector3(0, 0, -100), Quaternion.identity);

		var dia = dialog.GetComponent<Dialog>();
		dia.InitalPos = new Vector2 (0, 0);

		// メッセージのセット
		dia.MessageSprite.text = message;
		dia.MessageSprite.GetComponent<Renderer> ().sortingLayerName = "UI";
		dia.message = message;
		dia.YesButton.OnClicked = delegate
		{
			// The null check lets a dialog with no callback still close on click.
			if(dia.OnYes != null) dia.OnYes();
			dia.Remove();
		};
		dia.NoButton.OnClicked = delegate
		{
			if(dia.OnNo != null) dia.OnNo();
			dia.Remove();
		};
		var box = dia.transform.FindChild ("Box").gameObject;
		dia.YesText.text = yesText;
		dia.NoText.text = noText;
		return dia;
	}

	void Remove() {
		// Destroys the whole dialog object, buttons and texts included.
		Destroy(this.gameObject);
	}

	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
