/*
 * Static helpers used across scenes. They cover coroutine timers that the caller must start, and
 * factories that build sprites, buttons and text from the "Sprite" and "Text" prefabs in
 * Resources. They also handle faded scene changes and extension methods for positioning and
 * tinting objects. Positions are given in a 1280×720 space with the origin at the top left and y
 * pointing down, and are converted to world units where one unit is one pixel and the origin is
 * the screen centre. New objects take their sorting order from the shared Layer, which each
 * additive scene raises by 10. ShowToast, ChangeScene and ReturnScene run their coroutines on vc,
 * so vc must be set first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public sealed class Game : MonoBehaviour {

    static Queue<string> sceneHistory = new Queue<string>();
    static Queue<string> toastQueue = new Queue<string>();

    /// <summary>
    /// Sorting order given to new sprites and text. It is 0 in a single scene and is raised by 10
    /// for each additive scene, so that scene's objects draw above the earlier ones.
    /// </summary>
    public static int Layer = 0;

    /// <summary>
    /// Host that ShowToast, ChangeScene and ReturnScene use to start their coroutines.
    /// </summary>
    public static MonoBehaviour vc;


	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

    /// <summary>
    /// Runs the action once after the given number of seconds. The caller must pass the result to
    /// StartCoroutine.
    /// </summary>
    public static IEnumerator Delay(float wait, System.Action action)
    {
        yield return new WaitForSeconds(wait);
        action();
    }

    /// <summary>
    /// Runs the action at once and then every wait seconds, until the coroutine is stopped.
    /// </summary>
    public static IEnumerator Interval(float wait, System.Action action)
    {
        action();
        while(true){
            yield return new WaitForSeconds(wait);
            action();
        }
    }

    /// <summary>
    /// Runs the action time+1 times. Repeat(0.5f, 3, a) calls a at 0, 0.5, 1.0 and 1.5 seconds.
    /// </summary>
    public static IEnumerator Repeat(float interval, int time, System.Action action)
    {
        action();
        for(int i=0; i<time; ++i){
            yield return new WaitForSeconds(interval);
            action();
        }
    }

    public static void TakeScreenshot()
    {
    }

    /// <summary>
    /// Creates a sprite whose top-left corner sits at (x, y) in screen pixels, or whose centre does
    /// when centerPos is true. A larger priority gives a more negative z. The returned SpriteBase
    /// remembers the requested position.
    /// </summary>
    public static SpriteBase NewSprite(float x, float y, string image, float priority = 0f, bool centerPos = false)
    {
        var prefab = Resources.Load("Sprite");
        var spriteObject = Instantiate(prefab, new Vector3(0f, 0f), Quaternion.identity) as GameObject;

        Texture2D texture = Resources.Load<Texture2D>(image);
        // When no texture is found, a 1×1 transparent texture stands in, so an object is still
        // created; NewEmptyButton relies on this.
        if (texture == null)
        {
            texture = new Texture2D(1, 1);
            texture.SetPixel(0, 0, Color.clear);
            texture.Apply();
        }

        // At 100 pixels per unit and a scale of 100, a texture of w×h pixels spans w×h world
        // units.
        Sprite sp = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.Tight);
        spriteObject.GetComponent<SpriteRenderer>().sprite = sp;
        spriteObject.GetComponent<SpriteRenderer>().sortingOrder = Layer;
        spriteObject.transform.localScale = new Vector3(100, 100, 1);
        // The top-left coordinate is moved to the centre. For a 100×50 texture at (0, 0), the
        // position is (-590, 335). Integer division drops half a pixel on odd sizes.
        spriteObject.transform.position = centerPos ? new Vector3(x, y, -priority) : new Vector3(x - 640 + texture.width / 2, -y + 360 - texture.height / 2, -priority);
        spriteObject.name = image;

        SpriteBase sprb = spriteObject.AddComponent<SpriteBase>();
        sprb.InitalPos = new Vector2(x, y);

        Debug.Log("Sprite" + image + "(" + x + "," + y + ")" + spriteObject.Width() + "x" + spriteObject.Height());

        return sprb;
    }

    public static Button NewButton(float x, float y, string image, float priority = 0f, string text = null)
    {
        // Builds the button on top of a sprite and adds a BoxCollider2D for clicks. Normal and
        // pressed images are the same sprite.
        var sprite = NewSprite(x, y, image, priority);
        GameObject go = sprite.gameObject;
        Destroy(go.GetComponent<Sprite>());

        Button b = go.AddComponent<Button>();
        b.InitalPos = new Vector2(x, y);
        b.PressedImage = go.GetComponent<SpriteRenderer>().sprite;
        b.NormalImage = go.GetComponent<SpriteRenderer>().sprite;
        b.gameObject.AddComponent<BoxCollider2D>();
        go.name = image;

        if (text != null)
        {
            Bounds bounds = go.GetComponent<Renderer>().bounds;
            // The label is one step higher in priority than the button and is centred in the
            // button's rendered size. Because it is parented to the button, it moves with it.
            GameObject sprt = NewText(x, y, (int)priority + 1, text, 32, new Rect(x, y, bounds.size.x, bounds.size.y));
            sprt.transform.parent = b.transform;
            b.Text = sprt;
        }

        return b;
    }

    public static Button NewEmptyButton(float x, float y, float w, float h, float priority = 0f)
    {
        // An invisible click area w×h pixels wide, with its top-left corner at (x, y). It is built
        // from the 1×1 transparent fallback sprite.
        Button btn = NewButton(x, y, null, priority);

        // NewSprite centred the 1-pixel sprite at (x, y), so it is shifted by half the size. For
        // w=200 and h=100 at (0, 0), the centre moves from (-640, 360) to (-540, 310).
        btn.gameObject.transform.Translate(w / 2, -h / 2, 0);
        btn.transform.localScale = new Vector3(w * 100, h * 100, 1);
        // With the scale at w*100 by h*100, the bounds measure w×h. That size is copied to the
        // collider before the scale goes back to 1, so the collider keeps the full area.
        btn.GetComponent<BoxCollider2D>().size = btn.gameObject.GetComponent<Renderer>().bounds.size;
        btn.transform.localScale = new Vector3(1, 1, 1);

        btn.name = "Button" + priority;

        return btn;
    }

    public enum TextAlign
    {
        Center = 0,
        Left = 1,
        Right = 2,
    }
    public static GameObject NewText(float x, float y, int priority, string str, int fontsize, Rect inRect, Color color = new Color(), TextAlign align = TextAlign.Center)
    {
        str = str.Replace("@n", "\n");
        // The default argument is all-zero Color, which is replaced by opaque white.
        if (color == new Color()) color = new Color(1f, 1f, 1f, 1f);

        var prefab = Resources.Load("Text");
        var textObject = Instantiate(prefab, new Vector3(0f, 0f), Quaternion.identity) as GameObject;


        //GameObjectとTextMeshにそれぞれ渡して
        TextMesh com = textObject.GetComponent<TextMesh>();
        com.text = str;
        com.anchor = TextAnchor.UpperLeft;
        com.color = color;
        com.fontSize = 64;
        // The mesh renders at font size 64 and is scaled down by characterSize. A fontsize of 32
        // gives 32 × 0.01 × 0.25 × 0.75 = 0.06.
        com.characterSize = fontsize * 0.01f * 0.25f * 0.75f;

        com.GetComponent<Renderer>().sortingOrder = Layer;

        // The shadow is a black copy parented to the text, offset slightly right and down and
        // pushed 1 back in z.
        TextMesh shadow = Instantiate<TextMesh>(com);
        shadow.transform.parent = com.transform;
        shadow.color = new Color(0f, 0f, 0f, 1f);
        shadow.transform.Translate(0.01f, -0.01f, 1f);

        // The bounds are measured before the 100× scale below, so they are multiplied by 100 to
        // get pixels.
        Vector3 textsize = com.GetComponent<Renderer>().bounds.size;

        // With an upper-left anchor, the position is the text's top-left corner. For Center, a
        // 200-pixel box and 120-pixel text give a 40-pixel indent.
        if(align == TextAlign.Left)
            textObject.transform.position = new Vector3(x - 640, -y + 360 - (inRect.height - textsize.y * 100) / 2, -priority);
        else if (align == TextAlign.Center)
            textObject.transform.position = new Vector3(x - 640 + (inRect.width - textsize.x * 100) / 2, -y + 360 - (inRect.height - textsize.y * 100) / 2, -priority);
        else if(align == TextAlign.Right)
            textObject.transform.position = new Vector3(x - 640 + (inRect.width - textsize.x * 100), -y + 360 - (inRect.height - textsize.y * 100) / 2, -priority);
        

        textObject.transform.localScale = new Vector3(100f, 100f, 1f);
        textObject.AddComponent<SpriteBase>();
        textObject.GetComponent<SpriteBase>().InitalPos = new Vector2(x, y);

        return textObject;
	}

    public static void NewDialog()
    {
    }

    /// <summary>
    /// Shows a message toast that survives scene loads. It waits 2.3 s, slides to y=72 over 0.3 s,
    /// and is destroyed 2.6 s after creation. The prefab must have children named "black" and
    /// "text".
    /// </summary>
    public static void ShowToast(string str)
    {
        var prefab = Resources.Load("Prefab/Toast");
        GameObject toast = Instantiate(prefab) as GameObject;

        toast.transform.position = new Vector3(0, 0);
        toast.name = "Toast";

        Transform t = toast.transform.FindChild("black");
        t.gameObject.GetComponent<Renderer>().sortingLayerName = "UI";

        t = toast.transform.FindChild("text");
        t.gameObject.GetComponent<Renderer>().sortingLayerName = "UI";
        t.gameObject.GetComponent<TextMesh>().text = str;

        GameObject.DontDestroyOnLoad(toast);

        // The timing is built from nested Delay calls: 0.3 s, then 2 s, then the 0.3 s slide
        // before Destroy.
        vc.StartCoroutine(Game.Delay(0.3f, () => {
            vc.StartCoroutine(Game.Delay(2f, () => {
                iTween.MoveTo(toast, new Vector3(0, 72, 0), 0.3f);
                vc.StartCoroutine(Game.Delay(0.3f, () => {
                    Destroy(toast);
                }));
            }));
        }));
    }

    /// <summary>
    /// Makes one sprite per resource name, using the same pivot and pixels-per-unit as NewSprite,
    /// for use as animation frames.
    /// </summary>
    public static Sprite[] NewFrameAnimation(string[] anim)
    {
        Sprite[] image = new Sprite[anim.Length];

        for (int i = 0; i < anim.Length; ++i)
        {
            Texture2D texture = Resources.Load<Texture2D>(anim[i]);
            Sprite sp = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.Tight);

            image[i] = sp;
        }

        return image;
    }

    /// <summary>
    /// Fades "FadeSprite" to opaque over 0.5 s and back over the next 0.5 s. The scene load happens
    /// at the 0.5 s mark, while the screen is covered.
    /// </summary>
    public static void ChangeScene(string name, bool isAdditive = true)
    {
        sceneHistory.Enqueue(name);

        GameObject fade = GameObject.Find("FadeSprite");
        iTween.FadeTo(fade, iTween.Hash("alpha", 1f, "time", 0.5f));
        iTween.FadeTo(fade, iTween.Hash("alpha", 0f, "delay", 0.5f, "time", 0.5f));

        vc.StartCoroutine(Game.Delay(0.5f, () => {

	    if(isAdditive){
	        GameObject old_sprite = GameObject.Find(SceneManager.GetActiveScene().name);
        	Scene om = old_sprite.GetComponent<Scene>();
        	// The additive scene's objects get a sorting order 10 above the scene beneath.
        	Layer += 10;

        	SceneManager.LoadScene(name, LoadSceneMode.Additive);
	    }else{
		// A single load replaces every scene, so the layer count starts over.
		Layer = 0;
		SceneManager.LoadScene(name, LoadSceneMode.Single);
	    }
         }));

    }

    /// <summary>
    /// Reverses an additive ChangeScene with the same fade. After 0.5 s, if more than one scene is
    /// loaded, it lowers Layer by 10 and unloads the active scene.
    /// </summary>
    public static void ReturnScene(string name = null)
    {
        GameObject fade = GameObject.Find("FadeSprite");
        iTween.FadeTo(fade, iTween.Hash("alpha", 1f, "time", 0.5f));
        iTween.FadeTo(fade, iTween.Hash("alpha", 0f, "delay", 0.5f, "time", 0.5f));

        vc.StartCoroutine(Game.Delay(0.5f, () => {
            if (SceneManager.sceneCount > 1)
            {
                Layer -= 10;

                SceneManager.UnloadScene(SceneManager.GetActiveScene().buildIndex);
                GameObject sprite = GameObject.Find(SceneManager.GetActiveScene().name);
                Scene m = sprite.GetComponent<Scene>();
            }
        }));
    }

    /// <summary>
    /// Any loaded copy of the named scene is unloaded first, so the additive load leaves one
    /// instance.
    /// </summary>
    public static void AddScene(string name)
    {
        for (int i = 0; i < SceneManager.sceneCount; ++i)
        {
            Scene s = SceneManager.GetSceneAt(i);
            if (s.name == name)
            {
                SceneManager.UnloadScene(s.buildIndex);
            }
        }

        SceneManager.LoadScene(name, LoadSceneMode.Additive);
    }

    public static void Vibrate()
    {
    }

    // シーン上のインターフェースを取得する
    // 引数に渡した型のインターフェースを持ったコンポーネントを取得。
    public static T[] FindObjectsOfInterface<T>()
    {
        // 結果を格納しておくリスト
        System.Collections.ArrayList results = new System.Collections.ArrayList();

        // シーン上のGameObject全てを取得。
        Object[] objects = Object.FindObjectsOfType(typeof(GameObject));

        // Walks every GameObject found by FindObjectsOfType, which by default returns only active
        // objects.
        foreach (GameObject n in objects)
        {
            // GameObjectに紐づいているコンポーネント全てを取得
            MonoBehaviour[] coms = n.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour com in coms)
            {
                // 引数に渡した型の場合
                if (com is T)
                {
                    // 型を確かめてリストにAdd
                    results.Add(com);
                    // Only the first matching component on each GameObject is collected, so an
                    // object with several matches adds a single entry.
                    break;
                }
            }
        }

        // 結果をT[]型で返す
        return (T[])results.ToArray(typeof(T));
    }
}

/// <summary>
/// Converts between the top-left pixel space and world positions, and reads or changes an object's
/// size, sprite and colour. Every size used here is the renderer's world bounds, so it includes
/// scale.
/// </summary>
public static class GameExtention
{
    /// <summary>
    /// Converts a top-left pixel coordinate into the world centre this object needs, keeping its z.
    /// A 100×50 object at (0, 0) gives (-590, 335).
    /// </summary>
    public static Vector3 Pos3(this GameObject arg, float x, float y)
    {
        Vector3 size = arg.GetComponent<Renderer>().bounds.size;
        Vector3 n = new Vector3(x, y, arg.transform.position.z);
        n.x -= 640 - size.x / 2;
        n.y = -n.y;
        n.y += 360 - size.y / 2;
        return n;
    }

    /// <summary>
    /// The inverse of Pos3: (-590, 335) for a 100×50 object returns (0, 0).
    /// </summary>
    public static Vector2 Pos2(this GameObject arg, Vector3 pos)
    {
        Vector3 size = arg.GetComponent<Renderer>().bounds.size;
        Vector2 n = new Vector2(pos.x, pos.y);
        n.x += 640 - size.x / 2;
        n.y -= 360 - size.y / 2;
        n.y = -n.y;
        return n;
    }

    public static float Width(this GameObject arg)
    {
        Vector3 size = arg.GetComponent<Renderer>().bounds.size;
        return size.x;
    }

    public static float Height(this GameObject arg)
    {
        Vector3 size = arg.GetComponent<Renderer>().bounds.size;
        return size.y;
    }

    public static float X(this GameObject arg)
    {
        return arg.transform.position.x;
    }
    public static float Y(this GameObject arg)
    {
        return arg.transform.position.y;
    }
    public static float Z(this GameObject arg)
    {
        return arg.transform.position.z;
    }

    /// <summary>
    /// Rescales the object and shifts it by half the size change, right and down, so its top-left
    /// corner stays put. Widening from 100 to 200 moves it +50 in x.
    /// </summary>
    public static void ScaleTo(this GameObject arg, Vector3 scale)
    {
        if (arg.GetComponent<Renderer>() != null)
        {
            float beforeW = arg.Width();
            float beforeH = arg.Height();
            arg.transform.localScale = scale;
            float afterW = arg.Width();
            float afterH = arg.Height();
            arg.transform.Translate(new Vector3((afterW - beforeW) / 2, -(afterH - beforeH) / 2));
        }
    }

    /// <summary>
    /// Replaces the sprite with one built like NewSprite's, centre pivot and 100 pixels per unit.
    /// </summary>
    public static void SetTexture(this GameObject arg, string tex)
    {
        Texture2D texture = Resources.Load<Texture2D>(tex);
        Sprite sp = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.Tight);

        arg.GetComponent<SpriteRenderer>().sprite = sp;
    }

    public static void SetTexture(this SpriteBase arg, string tex)
    {
        Texture2D texture = Resources.Load<Texture2D>(tex);
        Sprite sp = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.Tight);

        arg.gameObject.GetComponent<SpriteRenderer>().sprite = sp;
    }

    public static void SetColor(this GameObject arg, Color color)
    {
        if (arg.GetComponent<Renderer>() != null)
            arg.GetComponent<Renderer>().material.color = color;
    }

    /// <summary>
    /// Keeps the current RGB and changes only alpha. Reading Renderer.material gives the object its
    /// own material instance.
    /// </summary>
    public static void SetAlpha(this GameObject arg, float alpha)
    {
        if (arg.GetComponent<Renderer>() != null)
        {
            Color col = arg.GetComponent<Renderer>().material.color;
            col.a = alpha;
            arg.GetComponent<Renderer>().material.color = col;
        }
    }

    /// <summary>
    /// An object without a renderer reports alpha 0.
    /// </summary>
    public static float GetAlpha(this GameObject arg)
    {
        if (arg.GetComponent<Renderer>() != null)
            return arg.GetComponent<Renderer>().material.color.a;
        else
            return 0f;
    }
}
