/*
 * Title screen that loads the quiz, novel or extra scene when the matching button is clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class TitleScene : MonoBehaviour
{
    public GameObject button1;
    public GameObject button2;
    public GameObject button3;

    // Use this for initialization
    void Start()
    {
        // Assigning OnClicked replaces any handler already set; KeyInput calls it on Submit and on
        // a mouse click.
        button1.GetComponent<Button>().OnClicked = () =>
        {
            SceneManager.LoadScene("QuizScene");
        };
        button2.GetComponent<Button>().OnClicked = () =>
        {
            SceneManager.LoadScene("NovelScene");
        };
        button3.GetComponent<Button>().OnClicked = () =>
        {
            SceneManager.LoadScene("ExtraScene");
        };
    }

    // Update is called once per frame
    void Update()
    {

    }

}
