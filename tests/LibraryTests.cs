/*
 * These tests check the game's helper library on top of the engine. They cover Message markup and
 * timing, button and text factories, SpriteBase and GameObject extensions. They also cover
 * coroutine timers, scene changes, interface lookup and Rotate. Each test starts from TitleScene
 * and builds objects through Game. It then reads back positions, colours, texts and the loaded
 * scenes after running the engine for set times.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// Loads TitleScene and adds a Message to a fresh object.
    /// </summary>
    static Message NewMessage()
    {
        World.Load("TitleScene");
        return new GameObject("M").AddComponent<Message>();
    }

    /// <summary>
    /// Finds a glyph through the child object named after its character.
    /// </summary>
    static TextMesh Glyph(Message m, string name) { return m.GetComponentsInChildren<TextMesh>().First(t => t.name == name); }
    /// <summary>
    /// Joins, in child order, the text of the children whose names start with ￣, which carry the
    /// ruby reading.
    /// </summary>
    static string Ruby(Message m) { return string.Concat(m.GetComponentsInChildren<TextMesh>().Where(t => t.name.StartsWith("￣")).Select(t => t.text)); }

    [Fact]
    public void MessageMarkupColoursReadsAndBreaksAndMesReturnsThePlainText()
    {
        Message m = NewMessage();
        m.BreakText = 40;
        // %co1 to %coe colours red, @s becomes a full-width space and %rbs word(reading) %rbe adds
        // ruby. @n breaks the line. Mes returns the text without any markup.
        Assert.Equal("赤白　漢字です", m.Mes("%co1赤%coe白@s%rbs漢字(かんじ)%rbeで@nす"));
        Assert.Equal(Color.red, Glyph(m, "赤").color);
        Assert.Equal(Color.black, Glyph(m, "白").color);
        Engine.Frame();
        Assert.Equal("かんじ", Ruby(m));
        Assert.True(Glyph(m, "す").transform.position.y < Glyph(m, "で").transform.position.y);
        // Braces delimit a reading that itself contains a parenthesis, so {じ)} gives the ruby じ).
        Assert.Equal("字", m.Mes("%rbs字{じ)}%rbe"));
        Engine.Frame();
        Assert.Equal("じ)", Ruby(m));
        m.BreakText = 3;
        m.Mes("あいうえおか");
        Engine.Frame();
        Assert.True(Glyph(m, "お").transform.position.y < Glyph(m, "あ").transform.position.y);
        Assert.Equal("あいうえ漢字", m.Mes("あいう%co1え%rbs漢字(かんじ)%rbe"));
        Engine.Frame();
        // え keeps its %co1 red, and the ruby word 漢字 stays whole on え's line, which has wrapped
        // below あ's.
        Assert.Equal((Color.red, Glyph(m, "え").transform.position.y), (Glyph(m, "え").color, Glyph(m, "字").transform.position.y));
        Assert.True(Glyph(m, "え").transform.position.y < Glyph(m, "あ").transform.position.y);
    }

    [Fact]
    public void MessageWaitsDelayTheFollowingGlyphsSpeedSetsThePaceAndSkipCompletes()
    {
        Message m = NewMessage();
        m.Mes("あい%wt2うえ");
        Engine.Run(0.4f);
        Assert.True(Glyph(m, "い").gameObject.activeSelf);
        // %wt2 holds back what follows: after 0.4 s い shows but う does not yet.
        Assert.False(Glyph(m, "う").gameObject.activeSelf);
        Assert.True(m.Skip());
        Engine.Run(0.04f);
        Assert.True(Glyph(m, "え").gameObject.activeSelf);
        // Skip returns true while it completes unfinished text, and false once everything is
        // already shown.
        Assert.False(m.Skip());
        m.Mes("%sp1かきくけ");
        Engine.Run(0.1f);
        // %sp1 sets a pace fast enough that all four glyphs show within 0.1 s.
        Assert.True(Glyph(m, "け").gameObject.activeSelf);
    }

    [Fact]
    public void NewButtonLabelsItAndNewEmptyButtonClicksInItsArea()
    {
        World.Load("TitleScene");
        Button button = Game.NewButton(100, 100, "button_small", 3, "押す");
        Assert.Equal("押す", button.Text.GetComponent<TextMesh>().text);
        Assert.Equal((Vector2)button.GetComponent<Renderer>().bounds.center, (Vector2)button.Text.GetComponent<Renderer>().bounds.center);
        int clicks = 0;
        Game.NewEmptyButton(100, 400, 200, 50, 4).OnClicked = () => clicks++;
        // The empty button spans x 100 to 300 and y 400 to 450 from the top-left, and screen y
        // counts up from the bottom. So 720 − 440 is row 440: the click at x 290 hits and the one
        // at 310 misses.
        World.Click(new Vector3(290, 720 - 440));
        World.Click(new Vector3(310, 720 - 440));
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void NewTextAlignsLeftCentreAndRightInItsRect()
    {
        World.Load("TitleScene");
        var rect = new Rect(100, 100, 400, 60);
        // Adding 640 turns the world x of the text's left edge into a distance from the screen's
        // left.
        float Left(Game.TextAlign align) { return Game.NewText(100, 100, 1, "ABCD", 32, rect, Color.white, align).GetComponent<Renderer>().bounds.min.x + 640; }
        Assert.Equal(100f, Left(Game.TextAlign.Left), 3);
        // 76.8 is the measured width of ABCD at size 32. Centre leaves (400 − 76.8) / 2 = 161.6 on
        // each side, and Right puts the left edge at 100 + 323.2 = 423.2.
        Assert.Equal(100f + (400 - 76.8f) / 2, Left(Game.TextAlign.Center), 3);
        Assert.Equal(100f + 400 - 76.8f, Left(Game.TextAlign.Right), 3);
    }

    [Fact]
    public void SpriteBaseAnimatesScalesFromTheTopLeftAndMoves()
    {
        World.Load("TitleScene");
        SpriteBase sprite = Game.NewSprite(0, 0, "ken1");
        sprite.SetAnimation(2, new[] { "ken2", "ken3" });
        Engine.Run(0.06f);
        Assert.Equal("ken3", World.Image(sprite.gameObject));
        sprite.Scale(new Vector3(2, 2, 1));
        Bounds b = sprite.GetComponent<Renderer>().bounds;
        // Doubling the scale keeps the top-left corner at the screen corner (−640, 360), while the
        // 200 by 100 size of ken1 becomes 400 by 200.
        Assert.Equal((-640f, 360f, 400f, 200f), (b.min.x, b.max.y, sprite.Width(), sprite.Height()));
        sprite.X = 5;
        sprite.Y = 6;
        Assert.Equal((5f, 6f), (sprite.transform.position.x, sprite.transform.position.y));
    }

    [Fact]
    public void ExtensionsConvertPositionsScaleTextureAndColour()
    {
        World.Load("TitleScene");
        GameObject g = Game.NewSprite(0, 0, "ken1").gameObject;
        Vector3 centre = g.Pos3(100, 50);
        // Pos3 turns a top-left point into the object's world centre. For (100, 50) with a 200 by
        // 100 sprite: x = 100 + 100 − 640 = −440 and y = 360 − (50 + 50) = 260.
        Assert.Equal((-440f, 260f), (centre.x, centre.y));
        Vector2 back = g.Pos2(centre);
        Assert.Equal((100f, 50f), (back.x, back.y));
        Assert.Equal((200f, 100f), (g.Width(), g.Height()));
        g.ScaleTo(new Vector3(50, 50, 1));
        // Scaling to 50 still leaves the top-left corner at (−640, 360).
        Assert.Equal((-640f, 360f), (g.GetComponent<Renderer>().bounds.min.x, g.GetComponent<Renderer>().bounds.max.y));
        g.SetColor(Color.red);
        g.SetAlpha(0.5f);
        Assert.Equal(new Color(1, 0, 0, 0.5f), g.GetComponent<Renderer>().material.color);
        Assert.Equal(0.5f, g.GetAlpha());
        // An object without a renderer reports an alpha of 0.
        Assert.Equal(0f, new GameObject().GetAlpha());
    }

    [Fact]
    public void DelayIntervalAndRepeatRunOnGameTime()
    {
        World.Load("TitleScene");
        int delayed = 0, interval = 0, repeated = 0;
        Game.vc.StartCoroutine(Game.Delay(1f, () => delayed++));
        Game.vc.StartCoroutine(Game.Interval(0.5f, () => interval++));
        Game.vc.StartCoroutine(Game.Repeat(0.5f, 2, () => repeated++));
        // Interval and Repeat run once at once, while Delay waits its full second.
        Assert.Equal((0, 1, 1), (delayed, interval, repeated));
        Engine.Run(0.98f);
        Assert.Equal((0, 2, 2), (delayed, interval, repeated));
        Engine.Run(2f);
        // By 2.98 s, Interval has fired at 0, 0.5, … 2.5, which is six times. Repeat with count 2
        // stops at three calls, and Delay fired once.
        Assert.Equal((1, 6, 3), (delayed, interval, repeated));
    }

    /// <summary>
    /// Names of the loaded scenes, in load order, joined by spaces.
    /// </summary>
    static string Loaded() { return string.Join(" ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)); }

    [Fact]
    public void ChangeSceneFadesAndStacksOrReplacesAndReturnSceneCloses()
    {
        World.Load("TitleScene");
        Game.ChangeScene("ExtraScene");
        Engine.Run(0.5f);
        Assert.Equal(1f, GameObject.Find("FadeSprite").GetAlpha(), 3);
        Engine.Frame();
        // After the 0.5 s fade, FadeSprite is opaque. One frame later, ExtraScene sits on top of
        // TitleScene and Layer is 10.
        Assert.Equal(("TitleScene ExtraScene", 10), (Loaded(), Game.Layer));
        Game.ReturnScene();
        Engine.Run(0.52f);
        // ReturnScene closes ExtraScene and puts Layer back to 0.
        Assert.Equal(("TitleScene", 0), (Loaded(), Game.Layer));
        World.Load("TitleScene");
        Game.Layer = 10;
        Game.ChangeScene("NovelScene", false);
        Engine.Run(0.52f);
        // With false, the change replaces the scenes instead of stacking, and Layer goes back to 0
        // from the 10 set above.
        Assert.Equal(("NovelScene", 0), (Loaded(), Game.Layer));
        Game.AddScene("ExtraScene");
        Engine.Frame();
        Game.AddScene("ExtraScene");
        Engine.Frame();
        // Adding ExtraScene a second time does not load it again.
        Assert.Equal("NovelScene ExtraScene", Loaded());
    }

    [Fact]
    public void FindObjectsOfInterfaceGivesOneComponentAnObject()
    {
        World.Load("TitleScene");
        var g = new GameObject("Listeners");
        Probe first = g.AddComponent<Probe>();
        g.AddComponent<Probe>();
        // Two Probes share one object, but only the first is returned.
        Assert.Equal(new IKeyListener[] { first }, Game.FindObjectsOfInterface<IKeyListener>());
    }

    [Fact]
    public void RotateTurnsSpeedDegreesAFrame()
    {
        World.Load("TitleScene");
        Rotate rotate = new GameObject("R").AddComponent<Rotate>();
        rotate.Speed = 5;
        Engine.Run(0.06f);
        // Speed 5 gives 15 degrees after 0.06 s, that is three frames at 5 degrees each.
        Assert.Equal(15f, rotate.transform.eulerAngles.z);
    }
}
