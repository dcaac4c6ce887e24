// Does Unity's part for this game: the scenes and prefabs that Unity loads from its scene and prefab files, built in code.
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Prefabs are built first, once, as assets kept out of every scene. Scenes are only stored as
    /// builders and run when loaded, and the order of registration gives each scene its build
    /// index, so TitleScene is 0.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterPrefab("Sprite", () => { var g = new GameObject("Sprite"); g.AddComponent<SpriteRenderer>(); return g; });
        Engine.RegisterPrefab("Text", () => { var g = new GameObject("Text"); g.AddComponent<TextMesh>(); g.AddComponent<MeshRenderer>(); return g; });
        Engine.RegisterPrefab("Prefab/Toast", Toast);
        Engine.RegisterPrefab("Prefab/DialogPrefab", DialogPrefab);
        Engine.RegisterScene("TitleScene", Title);
        Engine.RegisterScene("QuizScene", Quiz);
        Engine.RegisterScene("NovelScene", Novel);
        Engine.RegisterScene("ExtraScene", Extra);
        Engine.RegisterScene("MutyaScene", () => { Common("MutyaScene").AddComponent<MutyaScene>(); });
        Engine.RegisterScene("GameoverScene", () =>
        {
            Common("GameoverScene").AddComponent<GameoverScene>();
            Game.NewText(0, 300, 1, "GAME OVER", 64, new Rect(0, 300, 1280, 120));
        });
    }

    /// <summary>
    /// Renames the part's object and hangs it under parent, or at the root when parent is null,
    /// through Transform.parent, which keeps world position and scale; returns the object.
    /// </summary>
    static GameObject Child(Component part, string name, GameObject parent)
    {
        part.name = name;
        part.transform.parent = parent == null ? null : parent.transform;
        return part.gameObject;
    }

    static GameObject Toast()
    {
        var toast = new GameObject("Toast");
        SpriteBase bar = Game.NewSprite(0, 0, "black", 90);
        // Scale and position are set while the bar is still a root object; Child then keeps them
        // in world space.
        bar.transform.localScale = new Vector3(100, 10, 1);
        bar.transform.position = new Vector3(0, 324, -90);
        Child(bar, "black", toast).SetAlpha(0.7f);
        // A single space is blank, so Print lists nothing for this text until the game sets it;
        // the same holds for every text from the Text helper below.
        Child(Game.NewText(40, 16, 91, " ", 32, new Rect(40, 16, 1200, 40), Color.white, Game.TextAlign.Left).transform, "text", toast);
        return toast;
    }

    static GameObject DialogPrefab()
    {
        var root = new GameObject("DialogPrefab");
        Dialog dialog = root.AddComponent<Dialog>();
        dialog.Black = Child(Game.NewButton(0, 0, "black", 0), "Black", root);
        dialog.Black.SetAlpha(0.5f);
        Child(Game.NewSprite(340, 210, "box", 1), "Box", root);
        dialog.MessageSprite = Text(380, 240, 2, 520, root, "Message");
        // The buttons are stored as Button and attached afterwards, since Child returns only the
        // GameObject.
        dialog.YesButton = Game.NewButton(380, 400, "button_small", 2);
        dialog.NoButton = Game.NewButton(740, 400, "button_small", 2);
        Child(dialog.YesButton, "YesButton", root);
        Child(dialog.NoButton, "NoButton", root);
        dialog.YesText = Text(390, 400, 3, 150, root, "YesText");
        dialog.NoText = Text(750, 400, 3, 150, root, "NoText");
        return root;
    }

    /// <summary>
    /// Builds a left-aligned, black, size-24 text in a box that is width wide and 60 high at (x, y)
    /// under parent, and returns its TextMesh.
    /// </summary>
    static TextMesh Text(float x, float y, int priority, float width, GameObject parent, string name)
    {
        GameObject text = Game.NewText(x, y, priority, " ", 24, new Rect(x, y, width, 60), Color.black, Game.TextAlign.Left);
        return Child(text.transform, name, parent).GetComponent<TextMesh>();
    }

    // Every scene: its camera with CameraResolution and KeyInput, the FadeSprite, and an object named after the scene.
    static GameObject Common(string scene)
    {
        var camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0, 0, -1000);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraResolution>();
        camera.AddComponent<KeyInput>();
        SpriteBase fade = Game.NewSprite(0, 0, "black", 200);
        fade.name = "FadeSprite";
        fade.gameObject.SetAlpha(0f);
        // The returned object gets the scene's script; like every object built here,
        // Engine.Register files it under the scene that is active at that moment.
        return new GameObject(scene);
    }

    /// <summary>
    /// Points the first KeyInput among active objects at the starting target. Common must have run
    /// first, or indexing the empty array throws IndexOutOfRangeException. Objects are listed
    /// oldest first, so a KeyInput from an earlier scene that is still loaded would be picked
    /// instead.
    /// </summary>
    static void Keys(GameObject first)
    {
        Object.FindObjectsOfType<KeyInput>()[0].target = first;
        KeyInput.SetAutoOrder();
    }

    static Button NewButton(float x, float y, string image, string name, string label = null)
    {
        Button button = Game.NewButton(x, y, image, 1, label);
        button.name = name;
        return button;
    }

    static void Title()
    {
        TitleScene title = Common("TitleScene").AddComponent<TitleScene>();
        Game.NewText(0, 100, 1, "無茶振りクイズ", 64, new Rect(0, 100, 1280, 100));
        title.button1 = NewButton(490, 300, "button", "button1", "クイズ").gameObject;
        title.button2 = NewButton(490, 420, "button", "button2", "ノベル").gameObject;
        title.button3 = NewButton(490, 540, "button", "button3", "おまけ").gameObject;
        Keys(title.button1);
    }

    static void Quiz()
    {
        GameObject root = Common("QuizScene");
        QuizScene quiz = root.AddComponent<QuizScene>();
        // The clips carry only a name: AudioSource.Play records it in Engine.Sounds, and Print
        // lists it.
        root.AddComponent<AudioSource>();
        quiz.kira = new AudioClip { name = "kira" };
        quiz.tin = new AudioClip { name = "tin" };
        quiz.Trial = Game.NewText(40, 30, 1, "TRIAL", 32, new Rect(40, 30, 300, 40), Color.white, Game.TextAlign.Left);
        quiz.Trial.name = "Trial";
        var body = new GameObject("Body");
        body.transform.position = new Vector3(-580, 190, 0);
        quiz.Body = body.AddComponent<Message>();
        GameObject[] wakus = new GameObject[4], answers = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            string letter = "ABCD".Substring(i, 1);
            // Two columns 600 apart and two rows 110 apart give A at (60, 400), B at (660, 400), C
            // at (60, 510) and D at (660, 510); each letter text sits 30 to the right at priority
            // 2.
            float x = 60 + 600 * (i % 2), y = 400 + 110 * (i / 2);
            wakus[i] = NewButton(x, y, "waku", "Answer" + letter + "Waku").gameObject;
            answers[i] = Game.NewText(x + 30, y, 2, letter, 32, new Rect(x + 30, y, 500, 90), Color.white, Game.TextAlign.Left);
            answers[i].name = "Answer" + letter;
        }
        quiz.AnswerAWaku = wakus[0]; quiz.AnswerBWaku = wakus[1]; quiz.AnswerCWaku = wakus[2]; quiz.AnswerDWaku = wakus[3];
        quiz.AnswerA = answers[0]; quiz.AnswerB = answers[1]; quiz.AnswerC = answers[2]; quiz.AnswerD = answers[3];
        quiz.LifeLine1 = NewButton(880, 20, "lifeline1", "LifeLine1", "50:50").gameObject;
        quiz.LifeLine2 = NewButton(1000, 20, "lifeline2", "LifeLine2", "電話").gameObject;
        quiz.LifeLine3 = NewButton(1120, 20, "lifeline3", "LifeLine3", "観客").gameObject;
        quiz.DropoutButton = NewButton(1080, 140, "button_small", "DropoutButton", "やめる").gameObject;
        quiz.NextButton = NewButton(1080, 630, "button_small", "NextButton", "つぎへ").gameObject;
        // A null parent leaves the sprite at the root, so Child only renames it.
        quiz.Ken1 = Child(Game.NewSprite(40, 610, "ken1", 1), "Ken1", null);
        quiz.Ken2 = Child(Game.NewSprite(260, 610, "ken2", 1), "Ken2", null);
        quiz.Ken3 = Child(Game.NewSprite(480, 610, "ken3", 1), "Ken3", null);
        quiz.Novel = Game.NewSprite(240, 220, "novel", 20).gameObject;
        quiz.Novel.name = "Novel";
        // The text is built before the panel is deactivated, so it starts hidden with the panel;
        // its empty string also keeps Print from listing it.
        Child(Game.NewText(260, 240, 21, "", 32, new Rect(260, 240, 760, 120), Color.white, Game.TextAlign.Left).transform, "Text", quiz.Novel);
        quiz.Novel.SetActive(false);
        Keys(quiz.AnswerAWaku);
    }

    static void Novel()
    {
        Common("NovelScene").AddComponent<NovelScene>();
        Game.NewSprite(40, 500, "textbox", 1);
        var message = new GameObject("Message");
        message.transform.position = new Vector3(-560, -160, 0);
        message.AddComponent<Message>().baseColor = Color.white;
    }

    static void Extra()
    {
        ExtraScene extra = Common("ExtraScene").AddComponent<ExtraScene>();
        // titles and names are matched by index, and the buttons array feeds the fields below in
        // that same order.
        string[] titles = { "シルバー1 雨の日", "シルバー2 朝ごはん", "シルバー3 迷子の犬", "シルバー4 夏祭り", "ゴールド1 流星", "ゴールド2 手紙", "神1 挑戦者", "神2 もう一度" };
        string[] names = { "Sil_1", "Sil_2", "Sil_3", "Sil_4", "Gold_1", "Gold_2", "Kami_1", "Kami_2" };
        var buttons = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            // Two columns of four: i 0 to 3 at x 160, i 4 to 7 at x 700, with rows at y 120, 220,
            // 320 and 420.
            float x = i < 4 ? 160 : 700, y = 120 + 100 * (i % 4);
            GameObject text = Game.NewText(x, y, 1, titles[i], 32, new Rect(x, y, 400, 60), Color.white, Game.TextAlign.Left);
            text.name = names[i];
            // BoxCollider2D.OnAdded sizes the box from whatever Renderer the object has at that
            // moment, so the collider is added only after NewText has built the text.
            text.AddComponent<BoxCollider2D>();
            buttons[i] = text.AddComponent<Button>();
        }
        extra.Sil_1 = buttons[0]; extra.Sil_2 = buttons[1]; extra.Sil_3 = buttons[2]; extra.Sil_4 = buttons[3];
        extra.Gold_1 = buttons[4]; extra.Gold_2 = buttons[5]; extra.Kami_1 = buttons[6]; extra.Kami_2 = buttons[7];
        extra.Modoru = NewButton(1080, 630, "button_small", "Modoru", "もどる");
        Keys(extra.Sil_1.gameObject);
    }
}
