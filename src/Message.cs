/*
 * Shows a message one glyph at a time, with inline commands and ruby readings above words. Mes
 * clears the previous message, breaks the text into lines, runs the percent commands through
 * Script, and creates one text object per glyph, recording for each the frame at which it appears.
 * FixedUpdate then lays the glyphs out from this object's position every physics step, shows those
 * whose frame has passed, and places the reading glyphs above their words. Skip moves the frame
 * counter to the end so the whole message shows at once. Script and Mes share the colour, wait,
 * speed and ruby state.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class Message : MonoBehaviour
{
    /// <summary>
    /// While set, every character except the bracket characters is shown as ×.
    /// </summary>
    private bool horror = false;
    /// <summary>
    /// True between %rbs and the end of the ruby; only then do brackets open and close a reading.
    /// </summary>
    private bool ruby = false;
    private bool dot = false;

    /// <summary>
    /// 0 outside a reading, otherwise 1, 2 or 3 for the bracket type that opened it; only the
    /// matching closer ends it.
    /// </summary>
    private int yomi = 0;

    /// <summary>
    /// Counts FixedUpdate calls since the last Mes, compared against waitArray.
    /// </summary>
    private int CurrentFrame = 0;

    /// <summary>
    /// The ruby now open, from %rbs to its end; null otherwise.
    /// </summary>
    private Ruby rubyObject;

    /// <summary>
    /// Total %wt delay so far, added to the reveal frame of every later glyph.
    /// </summary>
    private int wait = 0;

    private bool mesVib=false;
    /// <summary>
    /// Stays true from %rbs until the next glyph is created, which then becomes the ruby's start.
    /// </summary>
    private bool rbs = false;

    /// <summary>
    /// The most recently created glyph; the end of a ruby uses it as its end target.
    /// </summary>
    private GameObject text;

    /// <summary>
    /// One inner list of glyph objects per displayed line.
    /// </summary>
    private List<List<GameObject>> messageSprite=new List<List<GameObject>> ();

    /// <summary>
    /// Reveal frame of each glyph, in the same order FixedUpdate walks messageSprite, so the
    /// running index c lines up.
    /// </summary>
    private List<int> waitArray = new List<int> ();

    private List<Ruby> rubyArray=new List<Ruby>();

    public Color fontColor = Color.black;
    public Color baseColor = Color.black;

    public int fontSize = 30;

    float posX = 300,posY=300;//イニシャルポジション
    readonly int VSpace = 60;//垂直のサイズ


    public int BreakText=24;//何文字ごとに改行を挿入するか

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Frames between consecutive glyphs; Mes does not reset it, so a %sp value carries into later
    /// messages.
    /// </summary>
    int speed = 4;

    /// <summary>
    /// Positions are rewritten every step, so the creation positions chosen in Mes only matter
    /// until the first FixedUpdate.
    /// </summary>
    void FixedUpdate()
    {
        Vector3 target = gameObject.transform.position;
        float x = target.x;
        float y = target.y;


        int c = 0;
        for (int i = 0; i < messageSprite.Count; i++) {
            GameObject t=null;
            List<GameObject> parent = messageSprite [i];
            for (int j = 0; j < parent.Count; j++) {
                t = parent [j];
                t.transform.position = new Vector3 (x, y, -10);
                // Each glyph starts where the previous one ended, using its rendered width.
                x += t.GetComponent<Renderer> ().bounds.size.x;

                // With speed 4 and no waits the frames are 0, 4, 8; the first glyph shows from the
                // step where CurrentFrame is 1, the second from 5.
                if (waitArray [c] < CurrentFrame) {
                    t.SetActive(true);
                }else{
                    t.SetActive(false);
                }
                c++;
            }
            x = target.x;

            // Lines step down by 0.9 of the height of their last glyph; a line with no glyphs does
            // not move y.
            if (t != null) {
                y -= t.GetComponent<Renderer> ().bounds.size.y*0.9f;
            }
        }
                
        foreach(Ruby ruby in rubyArray){
            
            bool activeFlag=ruby.endTarget.activeSelf;


            float rsx=ruby.startTarget==null ? x : ruby.startTarget.X();
            float rsy=ruby.startTarget==null ? y : ruby.startTarget.Y();


            // Spreads the reading from its start over to the right edge of the end glyph; a span
            // of 60 with a three-character reading gives a spacing of 20.
            float inter = (ruby.endTarget.Width() + ruby.endTarget.X() - rsx) / ruby.yomi.Length;


            for (int j = 0; j < ruby.fontSprite.Count; j++) {
                ruby.fontSprite [j].gameObject.SetActive (activeFlag);
                // The reading sits 12 units above its start and in front of the glyphs, at z -5
                // against -10.
                ruby.fontSprite [j].transform.position=new Vector3(rsx+inter*j,rsy+12,-5);
            }
        }



        CurrentFrame++;
    }

    /// <summary>
    /// Returns the visible characters, after any × substitution and without commands or reading
    /// text.
    /// </summary>
    public string Mes(string message,bool skip=false)
    {

        // Resets the frame count, removes the previous glyphs and reading glyphs, and clears the
        // colour and wait state before building the new message.
        CurrentFrame = 0;
        StringBuilder ret = new StringBuilder ();

        foreach (List<GameObject> ob in messageSprite) {
            foreach (GameObject g in ob) {
                Destroy (g);
            }
        }
        messageSprite.Clear ();
        foreach (Ruby r in rubyArray) {
            foreach (TextMesh mesh in r.fontSprite) {
                Destroy (mesh.gameObject);
            }
        }
        rubyArray.Clear ();

        waitArray.Clear ();
        horror = false;
        wait = 0;
        fontColor = baseColor;

        message = message.Replace ("@s", "　");
        
        int charCount = 0;
        int commandEnd = 0;
        // Inserts @n once more than BreakText characters have been counted, and an existing @n
        // resets the count. The break waits until past commandEnd, so it never falls inside a
        // four-character command or a reading from %rbs to %rbe.
        for (int i = 0; i < message.Length-1; i++) {
            
            if (charCount > BreakText && i >= commandEnd) {
                charCount = 0;
                message = message.Insert (i, "@n");
            }
            if (message [i] == '@' && message [i + 1] == 'n') {
                charCount=0;
            }
            if (message [i] == '%') {
                commandEnd = string.CompareOrdinal (message, i, "%rbs", 0, 4) == 0 ? message.IndexOf ("%rbe", i, System.StringComparison.Ordinal) + 4 : i + 4;
            }
            charCount++;
        }
        

        // Empty entries are dropped, so consecutive @n give no blank line.
        string[] lines=message.Split (new string[]{"@n"}, System.StringSplitOptions.RemoveEmptyEntries);

        int WaitIndex = 0;


        for (int i = 0; i < lines.Length; i++) {

            List<GameObject> list=new List<GameObject>();
            messageSprite.Add (list);

            string line=lines [i];

            for (int j = 0; j < line.Length; j++) {
                string ch = line.Substring (j, 1);
                // A command is % plus a two-letter body plus a one-character argument, and must be
                // whole within one line or Substring throws.
                if (ch == "%") {
                    Script (line.Substring (j + 1, 2), line.Substring (j + 3, 1));
                    j += 3;
                } else {
                    // Brackets are exempt so ruby readings still parse while letters are masked.
                    if (horror && ch.IndexOfAny (new char[]{ '(', ')', '{', '}', '[', ']' }) == -1) {
                        ch = "×";
                    }
                    // An opening bracket is consumed and not shown.
                    if (ruby && ch.IndexOfAny (new char[]{ '(', '{', '[' }) != -1) {
                        if (ch == "(") {
                            yomi = 1;
                        }
                        if (ch == "{") {
                            yomi = 2;
                        }
                        if (ch == "[") {
                            yomi = 3;
                        }
                    } else {
                        if (ruby && (ch == ")" && yomi == 1 || ch == "}" && yomi == 2 || ch == "]" && yomi == 3)) {
                            yomi = 0;
                        } else {
                            // Reading characters go only into the ruby, not into the return value
                            // or the glyph list.
                            if (yomi == 0) {
                                ret.Append (ch);
                            }
                            if (yomi >= 1) {
                                rubyObject.yomi += ch;
                            } else {
                                // FixedUpdate later overwrites this glyph's position, so only its
                                // creation and width matter here.
                                text = Game.NewText(8000,8000,10, ch, fontSize, new Rect(posX, posY, posX, posY), fontColor,Game.TextAlign.Center);
                                text.name = ch;//いらないけど、可読性のため
                                text.transform.parent = gameObject.transform;
                                posX += text.GetComponent<Renderer>().bounds.size.x;
                                list.Add (text);
                                
                                // Every glyph gets the current %wt total plus its place in the
                                // speed sequence.
                                waitArray.Add (WaitIndex + wait);
                                WaitIndex += speed;


                                // startX is taken after posX has advanced, so it is the right edge
                                // of the first glyph.
                                if (rbs) {
                                    rbs = false;
                                    rubyObject.startX = posX;
                                    rubyObject.startY = posY;
                                    rubyObject.startTarget = text;
                                }
                            }
                        }
                    }
                }
            }
            posY += VSpace;
            posX = 300;//次の行は300から
        }
        
        return ret.ToString ();
    }
    
    /// <summary>
    /// Returns true if it jumped to the end of an unfinished message, and false when the message is
    /// empty or already fully shown.
    /// </summary>
    public bool Skip()
    {
        if (waitArray.Count < 1) {
            return false;
        }
        if (CurrentFrame < waitArray[waitArray.Count-1]) {
            CurrentFrame = waitArray[waitArray.Count-1];
            return true;
        }
        return false;
    }


    /// <summary>
    /// Handles one command from Mes; its changes apply to the glyphs that follow.
    /// </summary>
    private void Script(string body, string arg, int index=0, Color color = new Color())
    {
        if (body == "co") {
            if (arg == "0") {
                fontColor = Color.white;
            } else if (arg == "1") {
                fontColor = Color.red;
            } else if (arg == "e") {
                fontColor = baseColor;
            }
        } else if (body == "wt") {
            // The argument must be a digit or int.Parse throws; %wt2 adds 60 frames.
            int tmp = int.Parse (arg);
            // %wt adds a pause of 30 frames per unit before the glyphs that follow it.
            wait += tmp*30;
        } else if(body=="sp"){
            if(arg=="e"){
                
            }else{
                int tmp=int.Parse(arg);
                // Applies to the gap after each later glyph, since Mes adds speed after recording
                // each reveal frame.
                speed=tmp;

            }
        }else if(body=="qu"){
            if(arg=="e"){
                mesVib=false;
            }else{
                // 0 clears the flag and any other digit sets it.
                int tmp = int.Parse (arg);
                if (tmp == 0) {
                    mesVib = false;
                } else {
                    mesVib = true;
                }
            }
        } else if (body == "dt") {
            // Ending the dot mode also closes the open ruby.
            if (arg == "s") {
                dot = true;
            } else if (arg == "e") {
                dot = false;
                Script ("rb", "e", index, color);
            }
        }else if(body=="rb"){//ルビ振
            // Opens a new ruby; its start is taken from the next glyph created.
            if (arg == "s") {
                rubyObject = new Ruby ();
                ruby = true;
                rbs = true;
            } else {
                // An end with no open ruby is ignored.
                if (rubyObject == null) {
                    return;
                }
                rubyArray.Add (rubyObject);

                ruby = false;

                rubyObject.endIndex = index;
                rubyObject.endX = text.transform.position.x;
                rubyObject.endY = text.transform.position.y;
                rubyObject.wait = wait;

                // Widens a span narrower than the reading at half font size, evenly on both sides;
                // with fontSize 30, a three-character reading needs 45, so a span of 20 gains 12.5
                // on each side.
                if (rubyObject.endX - rubyObject.startX < rubyObject.yomi.Length * (fontSize / 2)) {//For One Character
                    float centerVariable = rubyObject.yomi.Length * (fontSize / 2) - (rubyObject.endX - rubyObject.startX);
                    rubyObject.endX += centerVariable / 2;
                    rubyObject.startX -= centerVariable / 2;
                }

                float inter = (rubyObject.endX - rubyObject.startX) / rubyObject.yomi.Length;

                // Each reading glyph is created at the start point at half font size, and
                // FixedUpdate spreads them out later.
                for (int j = 0; j < rubyObject.yomi.Length; j++) {
                    string fontstr = rubyObject.yomi.Substring (j, 1);
                    
                    GameObject rubyFont =Game.NewText( rubyObject.startX, rubyObject.startY, -(int)gameObject.transform.position.z, fontstr, fontSize / 2, new Rect (), fontColor, Game.TextAlign.Center); 
                    
                    rubyObject.fontSprite.Add (rubyFont.GetComponent<TextMesh> ());
                    rubyFont.transform.parent = gameObject.transform;
                    rubyFont.name = "￣" + fontstr;//いらないけど、可読性のため
                    
                }
                rubyObject.endTarget=text;
                rubyObject = null;
            }
        }
    }

    /// <summary>
    /// One ruby annotation: the reading text, its glyphs, and the glyphs it spans.
    /// </summary>
    internal class Ruby
    {
        internal int startIndex, endIndex;
        internal float startX, startY, endX, endY;
        internal string text;
        internal string yomi;
        internal int wait;
        internal GameObject startTarget,endTarget;
        internal List<TextMesh> fontSprite=new List<TextMesh>();
    }
}
