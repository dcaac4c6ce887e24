/*
 * Shows the image "ken"+Number enlarged and fading in. After 3 s it picks a story for that Number,
 * marks it unlocked in PlayerPrefs for ExtraScene, and opens it in NovelScene. Number is static,
 * so whoever loads this scene sets it beforehand.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MutyaScene : MonoBehaviour 
{
    public static int Number = 1;

    public GameObject spr;

    int count = 0;

    // Use this for initialization
    void Start()
    {
        // The position passed here is replaced on the next line.
        spr = Game.NewSprite(-100, -100, @"ken" + Number).gameObject;

        spr.transform.position = new Vector3(0, 0, -50f);
        spr.transform.localScale = new Vector3(300, 300, 1);

        // Alpha drops to 0 almost at once, then fades to 1 over a second starting at 0.02 s, so
        // the image appears from invisible.
        iTween.FadeTo(spr, iTween.Hash("alpha", 0, "time", 0.01f));
        iTween.FadeTo(spr, iTween.Hash("alpha", 1f, "time", 1f, "delay", 0.02f));


        StartCoroutine(Game.Delay(3f,()=>{
            NovelScene.LoadText = SelectMutya();
            SceneManager.LoadScene("NovelScene");
        }));

        Debug.Log("無茶ぶり" + Number);
    }

    /// <summary>
    /// Picks the story resource for Number and records it as seen. Any Number other than 1, 2 or 3
    /// falls through to the tutorial.
    /// </summary>
    string SelectMutya()
    {
        if (Number == 1)
        {
            System.Random r = new System.Random();
            // Next(4) yields 0–3, so each silver story has a one-in-four chance. Gold below uses
            // Next(2) for a fifty-fifty pick.
            int res = r.Next(4);

            if (res == 0)
            {
                PlayerPrefs.SetInt("SIL1", 1);
                return @"novel_sil1";
            }
            else if (res == 1)
            {
                PlayerPrefs.SetInt("SIL2", 1);
                return @"novel_sil2";
            }
            else if (res == 2)
            {
                PlayerPrefs.SetInt("SIL3", 1);
                return @"novel_sil3";
            }
            else if (res == 3)
            {
                PlayerPrefs.SetInt("SIL4", 1);
                return @"novel_sil4";
            }
        }
        else if (Number == 2)
        {
            System.Random r = new System.Random();
            int res = r.Next(2);

            if (res == 0)
            {
                PlayerPrefs.SetInt("GOLD1", 1);
                return @"novel_gold1";
            }
            else if (res == 1)
            {
                PlayerPrefs.SetInt("GOLD2", 1);
                return @"novel_gold2";
            }
        }
        else if (Number == 3)
        {
            // When exactly one of the two kami stories has been seen, the other is given. With
            // both or neither seen, the pick is random.
            if (PlayerPrefs.GetInt("KAMI1", 0) == 1 && PlayerPrefs.GetInt("KAMI2", 0) == 0)
            {
                PlayerPrefs.SetInt("KAMI2", 1);
                return @"novel_kami2";
            }
            else if (PlayerPrefs.GetInt("KAMI1", 0) == 0 && PlayerPrefs.GetInt("KAMI2", 0) == 1)
            {
                PlayerPrefs.SetInt("KAMI1", 1);
                return @"novel_kami1";
            }
            
            {
                System.Random r = new System.Random();
                int res = r.Next(2);

                if (res == 0)
                {
                    PlayerPrefs.SetInt("KAMI1", 1);
                    return @"novel_kami1";
                }
                else if (res == 1)
                {
                    PlayerPrefs.SetInt("KAMI2", 1);
                    return @"novel_kami2";
                }
            }
        }

        // Also reached when a branch above returns nothing.
        return @"novel_tutorial";
    }

    // Update is called once per frame
    void Update()
    {
    }
}
