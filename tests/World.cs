/*
 * Provides the test harness: Load resets the engine and the static game state and runs an optional
 * before hook. It then registers and loads the scene, steps one frame, runs an optional built hook
 * and steps another. Accessors search the live objects on every call, so they always reflect the
 * current scene. A click turns an object's bounds centre into a screen pixel through the main
 * camera, then sends a press and a release with frames between. Test parallelism is turned off
 * because all tests share this global state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene of the Player's on a reset engine and drives it as a player would.
static class World
{
    /// <summary>
    /// before runs after the resets but before the scene loads, so it can change Number or LoadText
    /// or open a PlayerPrefs file; built runs once the first frame has created the scene objects.
    /// </summary>
    public static void Load(string scene, Action before = null, Action built = null)
    {
        Engine.Reset();
        Debug.Output = TextWriter.Null;
        Game.Layer = 0;
        NovelScene.LoadText = null;
        MutyaScene.Number = 1;
        if (before != null) before();
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Engine.Frame();
        if (built != null) built();
        Engine.Frame();
    }

    public static string Scene { get { return SceneManager.GetActiveScene().name; } }
    /// <summary>
    /// Quiz and Keys index [0] and throw when absent, while Dialog returns null when no dialog
    /// exists.
    /// </summary>
    public static QuizScene Quiz { get { return UnityEngine.Object.FindObjectsOfType<QuizScene>()[0]; } }
    public static Dialog Dialog { get { return UnityEngine.Object.FindObjectsOfType<Dialog>().FirstOrDefault(); } }
    public static KeyInput Keys { get { return UnityEngine.Object.FindObjectsOfType<KeyInput>()[0]; } }
    public static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
    public static string Image(GameObject g) { return g.GetComponent<SpriteRenderer>().sprite.name; }

    /// <summary>
    /// Needs a Renderer on the object; the centre of its bounds is projected to screen coordinates
    /// by Camera.main.
    /// </summary>
    public static Vector3 Pixel(GameObject g) { return Camera.main.WorldToScreenPoint(g.GetComponent<Renderer>().bounds.center); }
    public static void Click(string name) { Click(GameObject.Find(name)); }
    public static void Click(GameObject g) { Click(Pixel(g)); }
    public static void Click(Vector3 at) { Click(at, at); }
    /// <summary>
    /// One frame passes after the press and two after the release before control returns to the
    /// test.
    /// </summary>
    public static void Click(Vector3 down, Vector3 up)
    {
        Input.MouseButton(true, down);
        Engine.Frame();
        Input.MouseButton(false, up);
        Engine.Frame();
        Engine.Frame();
    }
    public static void Key(KeyCode key) { Input.PressKey(key); Engine.Frame(); Engine.Frame(); }

    public static GameObject Waku(int id) { return new[] { Quiz.AnswerAWaku, Quiz.AnswerBWaku, Quiz.AnswerCWaku, Quiz.AnswerDWaku }[id]; }
    // Clicks the right or a wrong answer and says yes to a final-answer dialog.
    public static void Answer(bool right)
    {
        int id = Quiz.CurrentQuiz.AnswerId;
        // A wrong answer is the next id modulo 4, so answer 3 clicks frame 0.
        Click(Waku(right ? id : (id + 1) % 4));
        if (Dialog) Click(Dialog.YesButton.gameObject);
    }
    // Plays round n next: answers the current round right as round n-1 and clicks Next.
    public static void Round(int n)
    {
        // Round(8) sets Count to 7 before answering.
        Quiz.Count = n - 1;
        Answer(true);
        Click("NextButton");
    }
}

// A script that records what KeyInput sends it.
class Probe : MonoBehaviour, IKeyListener
{
    /// <summary>
    /// Ping increments Pings; OnFlick records each direction and ignores the finger count; the
    /// other key callbacks do nothing.
    /// </summary>
    public int Pings;
    public List<KeyInput.Direction> Flicks = new List<KeyInput.Direction>();
    void Ping() { Pings++; }
    public void OnArrowKey(KeyInput.Direction dir) { }
    public void OnCenterKey() { }
    public void OnCancelKey() { }
    public void OnFlick(KeyInput.Direction dir, int fingers) { Flicks.Add(dir); }
}
