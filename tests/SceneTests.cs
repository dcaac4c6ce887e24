/*
 * Drives the game's scenes end to end through World and Engine. Each test loads a scene on a reset
 * engine, clicks or answers as a player, and advances frames or simulated seconds with Engine.Run.
 * It then checks scene names, texts, sprites, sounds and the unlocked PlayerPrefs keys. World.Load
 * sets MutyaScene.Number back to 1 and clears NovelScene.LoadText before each scene, and tests
 * change them through its before hook. Two helpers gather the telephone lifeline's pages and the
 * unlocked story keys so they can be compared with expected values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void PlayerStartsOnTheTitleWithItsThreeButtons()
    {
        // This test calls Program.Main directly rather than World.Load, so it resets the engine
        // and silences Debug itself.
        Engine.Reset();
        Debug.Output = TextWriter.Null;
        TextWriter stdout = Console.Out;
        var screen = new StringWriter();
        // Console input is an empty reader and output goes to a StringWriter; the finally block
        // restores the real output even if Main throws.
        Console.SetIn(new StringReader(""));
        Console.SetOut(screen);
        try { Program.Main(new string[0]); }
        finally { Console.SetOut(stdout); }
        // The captured output must begin with the scene listing for TitleScene and must name each
        // of the three labels, each followed by "at".
        Assert.StartsWith("scenes: TitleScene", screen.ToString());
        foreach (string label in new[] { "クイズ", "ノベル", "おまけ" }) Assert.Contains("\"" + label + "\" at", screen.ToString());
    }

    [Fact]
    public void TitleButtonsOpenQuizNovelAndExtras()
    {
        // The title is reloaded on each pass so the scene reached by the previous click does not
        // carry over; button3 leads to ExtraScene and button2 to NovelScene.
        foreach (var (button, scene) in new[] { ("button1", "QuizScene"), ("button3", "ExtraScene"), ("button2", "NovelScene") })
        {
            World.Load("TitleScene");
            World.Click(button);
            Assert.Equal(scene, World.Scene);
        }
    }

    [Fact]
    public void RightAnswerShowsSeikaiPlaysKiraAndNextDrawsTheNextRound()
    {
        World.Load("QuizScene");
        QuizScene quiz = World.Quiz;
        Assert.Equal("TRIAL 1/15", World.Text("Trial"));
        Assert.Equal(1, quiz.CurrentQuiz.Difficulty);
        Assert.Equal(quiz.CurrentQuiz.D, World.Text("AnswerD"));
        // Some question glyphs start hidden, and all of them are active after three simulated
        // seconds.
        TextMesh[] glyphs = quiz.Body.GetComponentsInChildren<TextMesh>();
        Assert.Contains(glyphs, g => !g.gameObject.activeInHierarchy);
        Engine.Run(3);
        Assert.All(glyphs, g => Assert.True(g.gameObject.activeInHierarchy));
        World.Answer(true);
        // This wrong click comes after a right answer and must change nothing: the text stays and
        // "kira" is the only sound recorded.
        World.Answer(false);
        Assert.Equal("正解！", World.Text("Novel/Text"));
        Assert.Equal(new[] { "kira" }, Engine.Sounds);
        Assert.True(quiz.NextButton.activeSelf);
        // Next advances the trial counter and hides the NextButton again.
        World.Click("NextButton");
        Assert.Equal("TRIAL 2/15", World.Text("Trial"));
        Assert.False(quiz.NextButton.activeSelf);
    }

    [Fact]
    public void RoundsDrawTheirDifficultyAndClearingRoundFifteenOpensMutyaSceneWithTicketThree()
    {
        World.Load("QuizScene");
        // Difficulty is 1 up to round 7, 2 for rounds 8 to 12 and 3 for rounds 13 to 15; Round(n)
        // clears round n-1, so each pair checks the round drawn next.
        foreach (var (round, difficulty) in new[] { (7, 1), (8, 2), (12, 2), (13, 3), (15, 3) })
        {
            World.Round(round);
            Assert.Equal("TRIAL " + round + "/15", World.Text("Trial"));
            Assert.Equal(difficulty, World.Quiz.CurrentQuiz.Difficulty);
        }
        // Round(16) clears round 15, which must land on MutyaScene with ticket 3 and log no engine
        // errors.
        World.Round(16);
        Assert.Equal(("MutyaScene", 3), (World.Scene, MutyaScene.Number));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WrongAnswerLocksTheButtonsAndNextEndsTheGame()
    {
        World.Load("QuizScene");
        World.Answer(false);
        Assert.Equal("残念！", World.Text("Novel/Text"));
        Assert.Equal(new[] { "tin" }, Engine.Sounds);
        // Once a wrong answer is given, a right click leaves both the text and the single "tin"
        // sound unchanged.
        World.Answer(true);
        Assert.Equal("残念！", World.Text("Novel/Text"));
        Assert.Single(Engine.Sounds);
        World.Click("NextButton");
        Assert.Equal("GameoverScene", World.Scene);
    }

    [Fact]
    public void FinalAnswerDialogJudgesOnYesAndLeavesTheRoundOpenOnNo()
    {
        World.Load("QuizScene");
        // On round 1 clicking the right frame opens the confirm dialog, which is why World.Answer
        // also clicks Yes.
        World.Click(World.Waku(World.Quiz.CurrentQuiz.AnswerId));
        Assert.Equal("ファイナルアナゴ？", World.Dialog.MessageSprite.text);
        Assert.Equal("ﾝﾝ断るぅ", World.Dialog.NoText.text);
        // No closes the dialog without judging, so Novel stays hidden and the same round can still
        // be answered right.
        World.Click(World.Dialog.NoButton.gameObject);
        Assert.Null(World.Dialog);
        Assert.False(World.Quiz.Novel.activeSelf);
        World.Answer(true);
        Assert.Equal("正解！", World.Text("Novel/Text"));
    }

    [Fact]
    public void FinalAnswerIsAskedFromRoundThirteenAndForDifficultyThree()
    {
        World.Load("QuizScene");
        // With Count 13 and the loaded difficulty the dialog opens, and with Count 2 and
        // difficulty 3 it opens as well.
        World.Quiz.Count = 13;
        World.Click(World.Waku(0));
        Assert.NotNull(World.Dialog);
        // The first dialog is closed with No so the second NotNull can only come from a new
        // dialog.
        World.Click(World.Dialog.NoButton.gameObject);
        (World.Quiz.Count, World.Quiz.CurrentQuiz.Difficulty) = (2, 3);
        World.Click(World.Waku(0));
        Assert.NotNull(World.Dialog);
    }

    [Fact]
    public void FiftyFiftyHidesTwoWrongAnswersOnce()
    {
        World.Load("QuizScene");
        QuizScene quiz = World.Quiz;
        World.Click("LifeLine1");
        Assert.Equal("50:50を使います！", World.Text("Novel/Text"));
        Assert.Equal("lifeline1_used", World.Image(quiz.LifeLine1));
        // After ten seconds exactly two answers are hidden, the right one stays visible and the
        // lock is released; a second click then leaves Novel hidden.
        Engine.Run(10);
        GameObject[] answers = { quiz.AnswerA, quiz.AnswerB, quiz.AnswerC, quiz.AnswerD };
        Assert.Equal(2, answers.Count(a => !a.activeSelf));
        Assert.True(answers[quiz.CurrentQuiz.AnswerId].activeSelf);
        Assert.False(quiz.buttonLock);
        World.Click("LifeLine1");
        Assert.False(quiz.Novel.activeSelf);
    }

    /// <summary>
    /// Clicks LifeLine2, then steps at most 1000 frames while buttonLock holds, recording the Novel
    /// text whenever it differs from the last page. Pages are joined with "[r]\r\n" to match the
    /// story file's layout, and the result is "" if the lock never engages.
    /// </summary>
    static string TelephonePages(QuizScene quiz)
    {
        var pages = new List<string>();
        World.Click("LifeLine2");
        for (int i = 0; i < 1000 && quiz.buttonLock; i++, Engine.Frame())
            if (quiz.Novel.activeSelf && (pages.Count == 0 || pages.Last() != World.Text("Novel/Text"))) pages.Add(World.Text("Novel/Text"));
        return string.Join("[r]\r\n", pages);
    }

    static string[] Teltext(string answer)
    {
        // Splits the file into entries on "@@" and puts the given answer in place of each "***".
        return File.ReadAllText(Path.Combine(Engine.ResourcesDir, "teltext.txt")).Split("@@").Select(e => e.Replace("***", answer)).ToArray();
    }

    [Fact]
    public void TelephoneShowsOneFriendsPagesOnceAndAWrongFriendNamesNoAnswerWhenItIsB()
    {
        World.Load("QuizScene");
        QuizScene quiz = World.Quiz;
        // A leading CRLF and a trailing "[r]\r\n" are added so the pages must match the whole end
        // of one entry. Entries starting "ABCD" or "X" pass, and "ACD" passes only when the answer
        // is not B.
        string said = "\r\n" + TelephonePages(quiz) + "[r]\r\n";
        Assert.Contains(Teltext(quiz.CurrentQuiz.Answer), e => e.EndsWith(said) && (e.StartsWith("ABCD") || e.StartsWith("X") || e.StartsWith("ACD") && quiz.CurrentQuiz.Answer != "B"));
        Assert.Equal("lifeline2_used", World.Image(quiz.LifeLine2));
        Assert.Equal("", TelephonePages(quiz));
        World.Load("QuizScene");
        (World.Quiz.CurrentQuiz.Difficulty, World.Quiz.CurrentQuiz.Answer) = (0, "B");
        said = "\r\n" + TelephonePages(World.Quiz) + "[r]\r\n";
        Assert.Contains(Teltext("B"), e => e.StartsWith("X") && e.EndsWith(said));
    }

    [Fact]
    public void AudienceShowsTheVotesForThreeSecondsOnce()
    {
        World.Load("QuizScene");
        QuizScene quiz = World.Quiz;
        World.Click("LifeLine3");
        Assert.Equal("オーディエンスを使います！", World.Text("Novel/Text"));
        // After 6.1 seconds exactly one vote object exists, named aud_ plus the lower-case answer
        // and a digit from 1 to 3, such as aud_c_2.
        Engine.Run(6.1f);
        GameObject votes = Engine.Objects.Single(g => g.name.StartsWith("aud_"));
        Assert.Matches("^aud_" + quiz.CurrentQuiz.Answer.ToLower() + "_[123]$", votes.name);
        Engine.Run(3);
        // UnityEngine.Object converts to false once destroyed, so this checks that the votes are
        // gone three seconds later.
        Assert.False(votes);
        Engine.Run(1.1f);
        Assert.False(quiz.buttonLock);
        Assert.Equal("lifeline3_used", World.Image(quiz.LifeLine3));
        World.Click("LifeLine3");
        Assert.False(quiz.Novel.activeSelf);
    }

    [Fact]
    public void RoundsEightAndThirteenAwardTheTickets()
    {
        World.Load("QuizScene");
        // Clearing round 7 into round 8 hides Ken1 and shows the silver toast, which is gone after
        // three seconds; round 13 swaps Ken2 for Ken3.
        World.Round(8);
        Assert.False(World.Quiz.Ken1.activeSelf);
        Assert.Equal("シルバー無茶振り券ゲット！", World.Text("Toast/text"));
        Engine.Run(3);
        Assert.Null(GameObject.Find("Toast"));
        World.Round(13);
        Assert.False(World.Quiz.Ken2.activeSelf);
        Assert.True(World.Quiz.Ken3.activeSelf);
        Assert.Equal("ゴールド無茶振り券ゲット！", World.Text("Toast/text"));
    }

    [Fact]
    public void DropoutReturnsToTheTitleBeforeRoundEightAndEarnsTheTicketAfter()
    {
        // Dropping out at Count 7 returns to the title with the default ticket 1; at Count 8 it
        // opens MutyaScene with ticket 1 and at Count 13 with ticket 2. Answering No first must
        // stay in QuizScene.
        foreach (var (count, scene, ticket) in new[] { (7, "TitleScene", 1), (8, "MutyaScene", 1), (13, "MutyaScene", 2) })
        {
            World.Load("QuizScene");
            World.Quiz.Count = count;
            World.Click("DropoutButton");
            Assert.Equal("ドロップアウトしますか？", World.Dialog.MessageSprite.text);
            World.Click(World.Dialog.NoButton.gameObject);
            Assert.Equal("QuizScene", World.Scene);
            World.Click("DropoutButton");
            World.Click(World.Dialog.YesButton.gameObject);
            Assert.Equal(scene, World.Scene);
            Assert.Equal(ticket, MutyaScene.Number);
        }
    }

    static string[] Unlocked()
    {
        // Returns those of the eight story keys whose stored value is 1, in list order; keys never
        // set count as 0.
        return new[] { "SIL1", "SIL2", "SIL3", "SIL4", "GOLD1", "GOLD2", "KAMI1", "KAMI2" }.Where(k => PlayerPrefs.GetInt(k, 0) == 1).ToArray();
    }

    [Fact]
    public void MutyaSceneFadesTheTicketInAndOpensAnUnlockedStory()
    {
        World.Load("MutyaScene");
        GameObject ticket = GameObject.Find("ken1");
        Engine.Frame();
        // The ticket is transparent after the first frame and opaque 1.1 seconds later; after two
        // more seconds NovelScene is active with exactly one SIL key unlocked.
        Assert.Equal(0f, ticket.GetAlpha());
        Engine.Run(1.1f);
        Assert.Equal(1f, ticket.GetAlpha());
        Engine.Run(2f);
        Assert.Equal("NovelScene", World.Scene);
        string key = Assert.Single(Unlocked());
        Assert.StartsWith("SIL", key);
        Engine.Run(2f);
        // The story shows an object named by the key's suffix, so "SIL3" needs an object named
        // "3".
        Assert.NotNull(GameObject.Find(key.Substring(3)));
    }

    [Fact]
    public void MutyaSceneChoosesTheStoryForItsTicket()
    {
        // Ticket 2 unlocks a GOLD key and ticket 3 a KAMI key; when one KAMI key is already set,
        // the other is chosen. Ticket 9 unlocks nothing but still opens NovelScene.
        foreach (var (number, unlocked, expected) in new[] { (2, "", "GOLD"), (3, "", "KAMI"), (3, "KAMI1", "KAMI2"), (3, "KAMI2", "KAMI1"), (9, "", "") })
        {
            World.Load("MutyaScene", () => { MutyaScene.Number = number; if (unlocked != "") PlayerPrefs.SetInt(unlocked, 1); });
            Engine.Run(3.1f);
            // Except drops the key preset by the before hook, so only a newly unlocked key
            // remains.
            string[] added = Unlocked().Except(new[] { unlocked }).ToArray();
            if (expected == "") Assert.Empty(added);
            else Assert.StartsWith(expected, Assert.Single(added));
            Assert.Equal("NovelScene", World.Scene);
        }
    }

    /// <summary>
    /// A click at screen point (10, 10), used to turn novel pages.
    /// </summary>
    static void ClickAnywhere() { World.Click(new Vector3(10, 10)); }

    [Fact]
    public void NovelSceneRevealsPagesShowsImagesAndEndsAtTheTitle()
    {
        World.Load("NovelScene");
        // True when every glyph of the first Message on screen is active.
        Func<bool> shown = () => UnityEngine.Object.FindObjectsOfType<Message>()[0].GetComponentsInChildren<TextMesh>().All(g => g.gameObject.activeInHierarchy);
        Assert.False(shown());
        // One click and one frame reveal the whole first page at once.
        ClickAnywhere();
        Engine.Frame();
        Assert.True(shown());
        Assert.NotNull(GameObject.Find("無"));
        // The second page replaces the "無" object with "chara"; pages 3 and 4 each need three
        // seconds before their click, and the last click returns to the title.
        ClickAnywhere();
        Assert.NotNull(GameObject.Find("chara"));
        Assert.Null(GameObject.Find("無"));
        for (int page = 3; page <= 4; page++) { Engine.Run(3); ClickAnywhere(); }
        Assert.Null(GameObject.Find("chara"));
        Engine.Run(3);
        ClickAnywhere();
        Assert.Equal("TitleScene", World.Scene);
    }

    [Fact]
    public void NovelCommandsShowSpritesAndSkipUnknownOnes()
    {
        // A story with jump, next and Image commands and an unknown [what]. The sprites get Z
        // values of -3, -4 and -5, [what] is skipped so "い" appears, and [End] returns to the
        // title on a click.
        File.WriteAllText(Path.Combine(Engine.ResourcesDir, "test_story.txt"), "あ[jump 0 0 waku 3][next 0 100 box 4][Image 0 0 ken1][what]い[r]\n[End]");
        World.Load("NovelScene", () => NovelScene.LoadText = "test_story");
        Assert.Equal(-3f, GameObject.Find("waku").Z());
        Assert.Equal(-4f, GameObject.Find("box").Z());
        Assert.Equal(-5f, GameObject.Find("ken1").Z());
        Engine.Run(1);
        Assert.NotNull(GameObject.Find("い"));
        ClickAnywhere();
        Assert.Equal("TitleScene", World.Scene);
    }

    [Fact]
    public void ExtrasReplayUnlockedStoriesMaskLockedOnesAndKeepUnlocksInThePreferencesFile()
    {
        // A temporary file backs PlayerPrefs, and the second Load reopens it to show the SIL2
        // unlock is kept; clicking the masked Sil_1 stays in ExtraScene.
        string file = Path.GetTempFileName();
        World.Load("ExtraScene", () => { PlayerPrefs.Open(file); PlayerPrefs.SetInt("SIL2", 1); });
        Assert.Equal("？？？？？？", World.Text("Sil_1"));
        Assert.Equal("シルバー2 朝ごはん", World.Text("Sil_2"));
        World.Click("Sil_1");
        Assert.Equal("ExtraScene", World.Scene);
        World.Click("Sil_2");
        Assert.Equal("NovelScene", World.Scene);
        Engine.Run(2f);
        Assert.NotNull(GameObject.Find("2"));
        World.Load("ExtraScene", () => PlayerPrefs.Open(file));
        Assert.Equal("シルバー2 朝ごはん", World.Text("Sil_2"));
        World.Click("Modoru");
        Assert.Equal("TitleScene", World.Scene);
        File.Delete(file);
    }

    [Fact]
    public void GameoverReturnsToTheTitleAfterThreeSeconds()
    {
        World.Load("GameoverScene");
        // The scene is still GameoverScene at 2.9 seconds and becomes TitleScene at 3.0.
        Engine.Run(2.9f);
        Assert.Equal("GameoverScene", World.Scene);
        Engine.Run(0.1f);
        Assert.Equal("TitleScene", World.Scene);
    }

    [Fact]
    public void DebugModeShowsTheDataRowsInOrder()
    {
        // Setting debug in built, between Load's two frames, makes the rounds draw DebugQuizList
        // rows in order, starting with row 0.
        World.Load("QuizScene", built: () => World.Quiz.debug = true);
        Assert.Same(World.Quiz.DebugQuizList[0], World.Quiz.CurrentQuiz);
        Assert.Equal("日本の首都はどこ？", World.Quiz.CurrentQuiz.Body);
        World.Round(2);
        Assert.Same(World.Quiz.DebugQuizList[1], World.Quiz.CurrentQuiz);
    }
}
