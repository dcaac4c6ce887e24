using UnityEngine;
using UnityEngine.SceneManagement;

public class GameoverScene : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// The game over screen returns to the title after 3 seconds.
		StartCoroutine(Game.Delay(3f, 
		() =>{
			SceneManager.LoadScene("TitleScene");
		}));
	}
	
	// Update is called once per frame
	void Update () 
	{
	    
	}
}
