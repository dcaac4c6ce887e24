/*
 * These tests check the game's input handling in TitleScene: mouse clicks on stacked buttons,
 * keyboard and stick moves between buttons, and submit handlers. They also cover camera
 * letterboxing, touch flicks and scrolling, and automatic neighbour linking. Each test drives
 * input through World, Input and Engine frames. It then checks the buttons' callbacks, the key
 * target or the loaded scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InputTests
{
    /// <summary>
    /// Puts a button_small at (40, 600) with the given priority. It records its release and click
    /// calls tagged with that priority, so two buttons stacked on one spot can be told apart in the
    /// shared list.
    /// </summary>
    static Button Stacked(float priority, List<string> calls)
    {
        Button button = Game.NewButton(40, 600, "button_small", priority);
        button.OnClicked = () => calls.Add("click " + priority);
        button.OnReleased = () => calls.Add("release " + priority);
        return button;
    }

    [Fact]
    public void MouseClicksTheFrontButtonAndGoesOnUntilABreakableOne()
    {
        World.Load("TitleScene");
        var calls = new List<string>();
        Stacked(5, calls);
        Button front = Stacked(6, calls);
        World.Click(front.gameObject);
        // Only the front button, priority 6, handles the click, and its release is reported before
        // its click.
        Assert.Equal(new[] { "release 6", "click 6" }, calls);
        calls.Clear();
        front.Breakable = false;
        World.Click(front.gameObject);
        // With Breakable off, the click goes on to the button below, so both report, front first.
        Assert.Equal(new[] { "release 6", "click 6", "release 5", "click 5" }, calls);
        calls.Clear();
        Vector3 at = World.Pixel(front.gameObject);
        World.Click(at, at + new Vector3(30, 0));
        // When the press ends 30 pixels to the side, both buttons still release but neither
        // clicks.
        Assert.Equal(new[] { "release 6", "release 5" }, calls);
    }

    [Fact]
    public void KeysMoveTheTargetDownAndSubmitOpensTheStory()
    {
        World.Load("TitleScene");
        World.Key(KeyCode.DownArrow);
        // Down from the starting target button1 moves it to button2, and Up brings it back.
        Assert.Equal("button2", World.Keys.target.name);
        World.Key(KeyCode.UpArrow);
        Assert.Equal("button1", World.Keys.target.name);
        World.Key(KeyCode.DownArrow);
        // JoystickButton1 acts as submit: pressed on button2, it opens NovelScene.
        World.Key(KeyCode.JoystickButton1);
        Assert.Equal("NovelScene", World.Scene);
    }

    [Fact]
    public void HeldStickMovesOnceUntilNeutralAndHeldSubmitActivatesOnce()
    {
        World.Load("TitleScene");
        // Each tuple gives an axis, the value held on it, the start target and the expected one.
        // Left and Right of the start are both set to the expected button, so either horizontal
        // direction lands there.
        foreach (var (axis, value, from, to) in new[] { ("Vertical", -1f, "button1", "button2"), ("Vertical", 1f, "button3", "button2"), ("Horizontal", 1f, "button1", "button3"), ("Horizontal", -1f, "button1", "button3") })
        {
            GameObject start = GameObject.Find(from), other = GameObject.Find(to);
            start.GetComponent<Button>().Right = start.GetComponent<Button>().Left = other;
            World.Keys.target = start;
            Input.SetAxis(axis, value);
            Engine.Run(0.1f);
            // Though the axis stays held through a 0.1 s run, the target moves a single step.
            // Setting it back to 0 for one frame readies the next case.
            Assert.Equal(to, World.Keys.target.name);
            Input.SetAxis(axis, 0);
            Engine.Frame();
        }
        int clicks = 0;
        World.Keys.target.GetComponent<Button>().OnClicked = () => clicks++;
        Input.SetAxis("Submit", 1);
        Engine.Run(0.1f);
        Input.SetAxis("Submit", 0);
        Engine.Frame();
        Input.SetAxis("Submit", 1);
        Engine.Frame();
        // Submit held for 0.1 s clicks once. Released for a frame and pressed again, it clicks a
        // second time, so the count is two.
        Assert.Equal(2, clicks);
    }

    [Fact]
    public void SubmitRunsEveryHandlerAndANeighbourThatIsNoButtonGetsItsMethod()
    {
        World.Load("TitleScene");
        Probe probe = new GameObject("Probe").AddComponent<Probe>();
        Button button = World.Keys.target.GetComponent<Button>();
        var calls = new List<string>();
        button.OnClicked = () => calls.Add("clicked");
        button.OnPressed = () => calls.Add("pressed");
        button.OnReleased = () => calls.Add("released");
        button.ActionTarget = probe.gameObject;
        button.ActionMethod = "Ping";
        World.Key(KeyCode.JoystickButton1);
        // Submit runs the three handlers in this order: clicked, pressed, released.
        Assert.Equal(new[] { "clicked", "pressed", "released" }, calls);
        button.Right = probe.gameObject;
        button.RightMethod = "Ping";
        World.Key(KeyCode.RightArrow);
        button.UpMethod = "Ping";
        World.Key(KeyCode.UpArrow);
        Assert.Equal(2, probe.Pings);
        // Two pings and an unchanged target show that Right and Up called the method on the probe
        // rather than moving the target there. No error may be logged along the way.
        Assert.Equal("button1", World.Keys.target.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CameraLetterboxesAndPillarboxesAndClicksMapThroughIt()
    {
        World.Load("TitleScene");
        Screen.SetResolution(1280, 1024, false);
        Engine.Frame();
        // At 1280x1024, a 16:9 view needs 720 rows, and 720 / 1024 = 0.703125 of the height. The
        // rest, (1 − 0.703125) / 2 = 0.1484375, goes above and below.
        Assert.Equal(new Rect(0f, 0.1484375f, 1f, 0.703125f), Camera.main.rect);
        Screen.SetResolution(2560, 1080, false);
        Engine.Frame();
        // At 2560x1080, a 16:9 view needs 1920 columns, and 1920 / 2560 = 0.75. The rest is split
        // as 0.125 on each side.
        Assert.Equal(new Rect(0.125f, 0f, 0.75f, 1f), Camera.main.rect);
        // Through that rect, screen (1280, 390) maps to the camera's x and 100 world units below
        // its centre. The calculation is (1280 − 320) / 1920 × 1280 − 640 = 0 and 390 / 1080 × 720
        // − 360 = −100.
        World.Click(new Vector3(1280, 390));
        Assert.Equal("NovelScene", World.Scene);
    }

    /// <summary>
    /// Builds a touch at a screen point in the given phase; its deltaPosition is always (1, 2).
    /// </summary>
    static Touch At(float x, float y, TouchPhase phase) { return new Touch { position = new Vector2(x, y), deltaPosition = new Vector2(1, 2), phase = phase }; }

    [Fact]
    public void FlickOverThirtyFivePixelsReachesOnFlickAndListenersOncePerTouch()
    {
        World.Load("TitleScene");
        Probe probe = new GameObject("Probe").AddComponent<Probe>();
        var flicks = new List<KeyInput.Direction>();
        var scrolls = new List<Vector2>();
        World.Keys.OnFlick = (dir, fingers) => flicks.Add(dir);
        World.Keys.OnScroll = (position, delta) => scrolls.Add(delta);
        // Each gesture starts at (100, 100) and moves 60 pixels up, right, down or left. It then
        // moves 100 pixels further right and lifts, so a flick must be reported once per touch
        // even as the finger keeps moving.
        foreach (var (x, y) in new[] { (100f, 160f), (160f, 100f), (100f, 40f), (40f, 100f) })
        {
            Input.SetTouches(At(100, 100, TouchPhase.Began));
            Engine.Frame();
            Input.SetTouches(At(x, y, TouchPhase.Moved));
            Engine.Frame();
            Input.SetTouches(At(x + 100, y, TouchPhase.Moved));
            Engine.Frame();
            Input.SetTouches();
            Engine.Frame();
        }
        var expected = new[] { KeyInput.Direction.Up, KeyInput.Direction.Right, KeyInput.Direction.Down, KeyInput.Direction.Left };
        Assert.Equal(expected, flicks);
        // The probe is an IKeyListener in the scene, and it gets the same flicks in the same order
        // as the OnFlick callback.
        Assert.Equal(expected, probe.Flicks);
        Assert.Equal(12, scrolls.Count);
        Input.SetAxis("Mouse ScrollWheel", 0.5f);
        Engine.Frame();
        // A wheel value of 0.5 gives a scroll delta of (0, 50).
        Assert.Equal(new Vector2(0, 50), scrolls.Last());
    }

    [Fact]
    public void SetAutoOrderLinksTheNearestButtonOnEachSide()
    {
        World.Load("TitleScene");
        Button a = Game.NewButton(0, 0, "button_small"), right = Game.NewButton(300, 0, "button_small");
        Button below = Game.NewButton(0, 200, "button_small"), diagonal = Game.NewButton(200, 150, "button_small");
        KeyInput.SetAutoOrder(new[] { a, right, below, diagonal });
        // a links right to right and down to below, and below links up back to a. diagonal is not
        // chosen as a's Down under the default arguments.
        Assert.Equal((right.gameObject, below.gameObject, a.gameObject), (a.Right, a.Down, below.Up));
        // button1 belongs to the scene and is not in the list, so it gets no Left link.
        Assert.Null(GameObject.Find("button1").GetComponent<Button>().Left);
        KeyInput.SetAutoOrder(new[] { a, right, below, diagonal }, 0f, 1f);
        // With 0 and 1 as the extra arguments, diagonal (200 across, 150 down) wins over below
        // (200 straight down) as a's Down.
        Assert.Equal(diagonal.gameObject, a.Down);
    }
}
