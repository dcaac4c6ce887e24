/*
 * Letterboxes or pillarboxes the camera so the picture keeps a 1280:720 aspect ratio on any
 * screen. The size is checked every frame, but the rect is recomputed only when the screen size
 * changes. Outside the editor, the main camera's rect is widened to the whole screen just before
 * culling, so the bars outside the viewport are cleared to black.
 */
using UnityEngine;

public class CameraResolution : MonoBehaviour 
{
    // 保存した解像度
    private int ScreenSizeX;
    private int ScreenSizeY;

    // カメラの再構築
    void RescaleCamera() 
	{
        // The cached size starts at 0×0, so the first call always computes a rect.
        if( Screen.width == ScreenSizeX && Screen.height == ScreenSizeY)  return;
        // 求めるアスペクト比
        float targetAspect = 1280.0f/720.0f; 
        // いま表示されている画面のアスペクト比
        float windowAspect = (float)Screen.width / (float)Screen.height; 
        // 求めるアスペクト比と画面比の差
        float scaleHeight = windowAspect / targetAspect;
        // カメラに追加したコンポーネントの取得
        Camera camera = GetComponent<Camera>();
        // 求める縦より長い場合
        if (scaleHeight < 1.0f) {
            // The window is taller than 16:9, so the viewport keeps full width, shrinks in height
            // and is centred vertically. For 1280×1024, scaleHeight is 1.25/1.778 ≈ 0.703 and y ≈
            // 0.148.
            Rect rect      = camera.rect;
            rect.width     = 1.0f;
            rect.height    = scaleHeight;
            rect.x         = 0;
            rect.y         = (1.0f - scaleHeight) / 2.0f;
            camera.rect    = rect;
        } 
        // 求める横より長い場合
        else {
            // The window is wider than 16:9, so the viewport keeps full height. For 2560×1080,
            // scaleHeight ≈ 1.333, which gives width 0.75 and x 0.125.
            float scalewidth = 1.0f / scaleHeight;
            Rect rect    = camera.rect;
            rect.width   = scalewidth;
            rect.height  = 1.0f;
            rect.x       = (1.0f - scalewidth) / 2.0f;
            rect.y       = 0;
            camera.rect  = rect;
        }
		ScreenSizeX = Screen.width;
		ScreenSizeY = Screen.height;
    }

    void OnPreCull()
    {
        if (Application.isEditor) return;

        // The rect is saved and restored, so the black clear covers the whole screen while
        // rendering still uses the boxed viewport.
        Rect wp = Camera.main.rect;
        Rect np = new Rect(0, 0, 1, 1);
        Camera.main.rect = np;

        GL.Clear(true, true, Color.black); // 範囲外を黒で塗り潰す
        Camera.main.rect = wp;
    }

    // Use this for initialization
    void Start() 
	{
        RescaleCamera();
	}
	
	// Update is called once per frame
	void Update() 
	{
        RescaleCamera();
	}
}
