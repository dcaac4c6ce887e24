/*
 * Plays a novel script from a text resource, one page per click. Execute gathers plain characters
 * into the message until an [r] tag or the end of the text. Each bracketed tag met on the way is
 * run by Script, and Count keeps the reading position between calls.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

// テキストファイルからノベルを読み込む
// おおまかな構築：
// テキストから一文字ずつ数え始め（Count）、[で区切る。
// 区切ったテキスト（script）に対してmessageを送る。
// messageを表示後、Countを数え始める。
// Countが表示し終わったらCountの位置より[に戻る。
// [, ]で囲まれたスクリプトが始まる

// -----スクリプト置き場

// [r] - messageが一区切りした時点で待機する。ノベルはここで更新し始める


// -----
public class NovelScene : MonoBehaviour 
{
	string Text; //テキスト本体
	int Count; //テキストのどの場所にいるかを記した数

	Message Message; //メッセージ

    public static string LoadText;

	// Use this for initialization
	void Start () 
	{
        // The name is cleared after loading, so the next visit falls back to the tutorial unless a
        // caller sets it again.
        if (LoadText == null)
            LoadText = "novel_tutorial";

		Message = GameObject.Find("Message").GetComponent<Message>();
		//ノベル名に合わせて
		Text = Resources.Load<TextAsset>(LoadText).text;
        LoadText = null;

		Execute();

    }
	
	// Update is called once per frame
	void Update () 
	{
        if(Input.GetMouseButtonUp(0))
            Execute();
        Debug.Log("Count=" + Count);
    }

	void Execute()
	{
		// Nothing is read when the message's Skip returns true.
		if(Message.Skip())
			return;

		StringBuilder builder = new StringBuilder();
		while(true){

			// Once the text is used up, each click passes an empty string to Mes.
			if(Text.Length <= Count){
				break;
			}

			char text = Text[Count];
			if(text == '['){
				int start = Count;
				// The tag runs up to the next ']', and the brackets are included in the string
				// given to Script.
				int end = Text.IndexOf(']', Count);

				string str = Text.Substring(start, end-start+1);
				bool flag = Script(str);

				Count = end+1;
				// After [r], the character right after the tag is stepped over as well.
				if(flag){
					Count += 1;
					break;
				}
			}else{
				builder.Append(text);
				Count += 1;
			}
		}
		Message.Mes(builder.ToString(), false);
	}

	bool Script(string line)
	{
		// "[Image 100 50 bg 3]" splits into {"Image", "100", "50", "bg", "3"}. The arguments are
		// separated by single spaces.
		string body = line.Substring(1, line.Length - 2);
		string[] script = body.Split(' ');

		string func = script[0];
		int len = script.Length;

        Debug.Log(line);

        if(line == "[r]")
			return true;

		if(func == "Image"){
            int n = 5;
            // Priority defaults to 5. "jump" and "next" below build the same sprite but require
            // the fifth part.
            if (len >= 5) n = int.Parse(script[4]);
			Game.NewSprite(float.Parse(script[1]), float.Parse(script[2]), script[3], n);
			return false;
		}
		if(func == "Destroy"){
			Destroy(GameObject.Find(script[1]));
            return false;
        }
            
		if(func == "jump"){
			Game.NewSprite(float.Parse(script[1]), float.Parse(script[2]), script[3], int.Parse(script[4]));
			return false;
		}
		if(func == "next"){
            Game.NewSprite(float.Parse(script[1]), float.Parse(script[2]), script[3], int.Parse(script[4]));
			return false;
        }
        // Unknown tags fall through and are ignored, as are Image, Destroy, jump and next after
        // they run. Only [r] pauses the text.
        if(func == "End")
        {
            SceneManager.LoadScene("TitleScene");
            return false;
        }

        //存在しない

        return false;
    }
}
