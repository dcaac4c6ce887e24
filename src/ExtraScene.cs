/*
 * Builds the extra menu. Each of the eight story buttons opens its novel in NovelScene only once
 * its PlayerPrefs key, which MutyaScene sets, is non-zero. Locked buttons show placeholder text,
 * and the back button returns to the title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExtraScene : MonoBehaviour 
{
	public Button Sil_1;
	public Button Sil_2;
	public Button Sil_3;
	public Button Sil_4;
    public Button Gold_1;
    public Button Gold_2;
    public Button Kami_1;
    public Button Kami_2;

	public Button Modoru;

	// Use this for initialization
	void Start () 
	{
        // The three arrays are matched by index: button, novel resource name and unlock key.
        Button[] btns = new Button[]{ Sil_1, Sil_2, Sil_3, Sil_4, Gold_1, Gold_2, Kami_1, Kami_2 };
        string[] texts = new string[]{ "novel_sil1", "novel_sil2", "novel_sil3", "novel_sil4", "novel_gold1", "novel_gold2", "novel_kami1", "novel_kami2" };
        string[] SAVE = new string[]{ "SIL1", "SIL2", "SIL3", "SIL4", "GOLD1", "GOLD2", "KAMI1", "KAMI2" };

        for(int i=0; i<btns.Length; ++i)
        {
            // This copy gives each click handler its own index instead of the shared loop
            // variable.
            int j = i;
            btns[i].OnClicked = () => {
                // A key that was never saved reads as 0, so a locked entry ignores clicks.
                if(PlayerPrefs.GetInt(SAVE[j],0) == 0)
                    return;

                NovelScene.LoadText = texts[j];
                SceneManager.LoadScene("NovelScene");
            };

            if( PlayerPrefs.GetInt(SAVE[j],0) == 0 )
                btns[i].GetComponent<TextMesh>().text = "？？？？？？";
        }

		Modoru.OnClicked = () => {
			SceneManager.LoadScene("TitleScene");
		};
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
