/*
 * Runs a fifteen-round quiz with four choices per question. Start parses the data resource into
 * Quiz rows grouped by difficulty, wires the buttons, and calls Next for round one. Next draws a
 * question from the band for the current round. Judge scores a pick and shows NextButton, and the
 * following Next either loads the game-over scene or starts another round. The shared buttonLock
 * flag holds off answer, lifeline and dropout clicks while a verdict or a timed lifeline sequence
 * is on screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class QuizScene : MonoBehaviour {
	public UnityEngine.Sprite WakuSprite;
	public UnityEngine.Sprite WakuSeikaiSprite;
	public GameObject Waku;
	public GameObject AnswerAWaku;
	public GameObject AnswerBWaku;
	public GameObject AnswerCWaku;
	public GameObject AnswerDWaku;
	public GameObject Trial;
	public Message Body;
	public GameObject AnswerA;
	public GameObject AnswerB;
	public GameObject AnswerC;
	public GameObject AnswerD;
	public Quiz CurrentQuiz;
	public GameObject Novel;
	public GameObject NextButton;
	public GameObject LifeLine1;
	public GameObject LifeLine2;
	public GameObject LifeLine3;
	public GameObject Ken1;
	public GameObject Ken2;
	public GameObject Ken3;
	public GameObject DropoutButton;
	public AudioClip kira;
	public AudioClip tin;
	public int Count = 0;
	/// <summary>
	/// While true, the answer, lifeline and dropout handlers return immediately; Next clears it.
	/// </summary>
	public bool buttonLock = false;
	public bool gameover = false;
	public bool UsedLifeline1;
	public bool UsedLifeline2;
	public bool UsedLifeline3;
	public bool debug = false;

	void Start() {
		Screen.SetResolution(1280, 720, true);
		Count = 0;
		TextAsset textasset = Resources.Load<TextAsset>("data");
		// 改行ごとに入れる
		List<string> csvlist = new List<string>(textasset.text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
		foreach (string line in csvlist)
		{
			Debug.Log("Line" + line);
			// データクラスのインスタンスを作成
			Quiz data = new Quiz();
			// 一行ずつカンマで分けて配列に入れる
			string[] values = line.Split(',');
			// Each row needs eight comma-separated fields: difficulty, body, choices A–D, answer
			// letter and study text, so no field may contain a comma. A short row or a non-numeric
			// difficulty is rethrown with the cause as its inner exception.
			try
			{ 
				data.Difficulty = int.Parse(values[0]);
				data.Body = values[1];
				data.A = values[2];
				data.B = values[3];
				data.C = values[4];
				data.D = values[5];
				data.Answer = values[6];
				data.Study = values[7];
				data.Used = false;
			}
			catch (Exception e)
			{
				throw new Exception("入力されている問題データが不正です",e);
			}
			// AnswerId is the choice's index in the frame array built below, with A as 0 and D as
			// 3; any other letter only logs and leaves AnswerId at 0.
			if (data.Answer == "A") {
				data.AnswerId = 0;
			} else if (data.Answer == "B") {
				data.AnswerId = 1;
			} else if (data.Answer == "C") {
				data.AnswerId = 2;
			} else if (data.Answer == "D") {
				data.AnswerId = 3;
			} else {
				Debug.Log("変な問題が入力されました");
			}
			if (data.Difficulty == 1) {
				QuizList1.Add(data);
			} else if (data.Difficulty == 2) {
				QuizList2.Add(data);
			} else if (data.Difficulty == 3) {
				QuizList3.Add(data);
			}
			DebugQuizList.Add (data);
		}
		Body = GameObject.Find ("Body").GetComponent<Message> ();
		GameObject [] buttons = new GameObject[] {AnswerAWaku, AnswerBWaku,  AnswerCWaku,  AnswerDWaku };
		for (int i = 0; i < buttons.Length; i++)
		{
			Button btn = buttons[i].GetComponent<Button>();
			// Each handler gets its own copy of the index; capturing i itself would make every
			// handler see 4, its value after the loop.
			int id = i;
			btn.OnClicked = delegate() {
				if (buttonLock) return;
				Judge (id);
				// This also runs when Judge only opened the confirmation dialog; Next resets the
				// frame.
				btn.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("waku_seikai");
			};
		}
		NextButton = GameObject.Find ("NextButton");
		// No lock check here, since Judge shows NextButton only after it has set buttonLock.
		NextButton.GetComponent<Button>().OnClicked = delegate() {
			Next();
		};
		NextButton.SetActive (false);
		LifeLine1.GetComponent<Button> ().OnClicked = delegate() {
			if (buttonLock) return;
			if (UsedLifeline1) return;
			UsedLifeline1 = true;
			LifeLine1.SetTexture("lifeline1_used");
			StartCoroutine (FiftyFifty());
		};
		LifeLine2.GetComponent<Button> ().OnClicked = delegate() {
			if (buttonLock) return;
			if (UsedLifeline2) return;
			UsedLifeline2 = true;
			LifeLine2.SetTexture("lifeline2_used");
			Telephone();
		};
		LifeLine3.GetComponent<Button> ().OnClicked = delegate() {
			if (buttonLock) return;
			if (UsedLifeline3) return;
			UsedLifeline3 = true;
			LifeLine3.SetTexture("lifeline3_used");
			StartCoroutine(Audience());
		};
		DropoutButton.GetComponent<Button> ().OnClicked = delegate() {
			if (buttonLock) return;
			Dropout();
		};
		Next ();
	}

	void Update () {
		
	}

	void Judge (int i, bool finalAnswer = false) {
		bool reqFinalAnswer = false;
		// Confirmation is required on round 1, on rounds 13 and later, and on difficulty-3
		// questions; otherwise it is asked one time in five, e.g. round 5 with difficulty 1 asks
		// only when the random value is below 0.2.
		if (Count == 1) reqFinalAnswer = true;
		else if (Count > 12) reqFinalAnswer = true;
		else if (CurrentQuiz.Difficulty == 3) reqFinalAnswer = true;
		else if (UnityEngine.Random.value < 0.2) reqFinalAnswer = true;
		if (!finalAnswer && reqFinalAnswer) {
			// Yes calls Judge again with finalAnswer set; No leaves buttonLock false, so the
			// player can pick again.
			Dialog dialog = Dialog.NewDialog ("ファイナルアナゴ？", "ﾌｧｲﾅﾙｱﾅｺﾞ", "ﾝﾝ断るぅ");
			dialog.OnYes = delegate {
				Judge (i, true);
			};
			dialog.OnNo = delegate {};
			return;
		}
		// Novel must be active before the lookup, because GameObject.Find does not return inactive
		// objects.
		Novel.SetActive (true);
		GameObject text = GameObject.Find ("Novel/Text");
		// Any judged answer locks the buttons until Next draws the next round.
		buttonLock = true;
		if (CurrentQuiz.AnswerId == i) {
			text.GetComponent<TextMesh>().text = "正解！";
			GetComponent<AudioSource>().clip = kira;
			GetComponent<AudioSource>().Play();
		} else {
			text.GetComponent<TextMesh>().text = "残念！";
			GetComponent<AudioSource>().clip = tin;
			GetComponent<AudioSource>().Play();
			// A wrong answer makes the next Next call load the game-over scene.
			gameover = true;
		}
		NextButton.SetActive (true);
	}

	void Next () {
		if (gameover) {
			SceneManager.LoadScene ("GameoverScene");
			return;
		}
		Count++;
		// With debug off, the click after a correct answer in round 15 makes Count 16 and leaves
		// for MutyaScene.
		if (Count > 15 && !debug) {
			Mutyaburi ();
		} else {
			Trial.GetComponent<TextMesh>().text = "TRIAL "+Count+"/15";
			buttonLock = false;
			Novel.SetActive (false);
			NextButton.SetActive (false);
			AnswerA.SetActive(true);
			AnswerB.SetActive(true);
			AnswerC.SetActive(true);
			AnswerD.SetActive(true);

			// Up to ten random draws look for an unused question. If all ten hit used ones, the
			// last draw is shown anyway. An empty pool makes the list index throw.
			System.Random rnd = new System.Random ();
			for (int j = 0; j < 10; j++) {
				// Rounds 1–7 draw from difficulty 1, rounds 8–12 from difficulty 2, and later
				// rounds from difficulty 3.
				if (Count<=7) {
					CurrentQuiz = QuizList1 [rnd.Next (QuizList1.Count)];
				} else if (Count<=12) {
					CurrentQuiz = QuizList2 [rnd.Next (QuizList2.Count)];
				} else {
					CurrentQuiz = QuizList3 [rnd.Next (QuizList3.Count)];
				}
				if (!CurrentQuiz.Used) break;
			}
			if (debug) {
				// In debug mode, round n shows data row n counted from the first.
				CurrentQuiz = DebugQuizList [Count - 1];
			}
			// The flag is set after the debug override, so the question actually shown is the one
			// excluded from later draws.
			CurrentQuiz.Used = true;
			Body.Mes(CurrentQuiz.Body, false);
			AnswerA.GetComponent<TextMesh>().text = CurrentQuiz.A;
			AnswerB.GetComponent<TextMesh>().text = CurrentQuiz.B;
			AnswerC.GetComponent<TextMesh>().text = CurrentQuiz.C;
			AnswerD.GetComponent<TextMesh>().text = CurrentQuiz.D;
			AnswerAWaku.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("waku");
			AnswerBWaku.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("waku");
			AnswerCWaku.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("waku");
			AnswerDWaku.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("waku");
			// Rounds 8 and 13 open the second and third bands; reaching them hides the matching
			// ticket object and shows a toast.
			if (Count == 8) {
				Ken1.SetActive (false);
				Game.ShowToast("シルバー無茶振り券ゲット！");

			}
			if (Count == 13) {
				Ken2.SetActive (false);
				Game.ShowToast("ゴールド無茶振り券ゲット！");
			}
		}
	}

	/// <summary>
	/// The round reached sets MutyaScene.Number: above 15 gives 3, 13–15 gives 2, and lower rounds
	/// give 1. For example, dropping out in round 10 gives 1.
	/// </summary>
	void Mutyaburi() {
		if (Count > 15) MutyaScene.Number = 3;
		else if (Count > 12) MutyaScene.Number = 2;
		else MutyaScene.Number = 1;
		SceneManager.LoadScene ("MutyaScene");
	}
	//選択肢を二つに絞る
	IEnumerator FiftyFifty() {
		// Input stays locked for about ten seconds: six one-second steps, the elimination, then
		// two two-second steps.
		buttonLock = true;
		ShowText ("50:50を使います！");

		yield return new WaitForSeconds(1.0f);
		ShowText ("ドラえもん\nうぷぷぷぷぷ・・・・。");

		yield return new WaitForSeconds(1.0f);
		ShowText ("ドラえもん\nそれでは正解を二つに絞ります");

		yield return new WaitForSeconds(1.0f);
		ShowText ("ドラえもん\nみいちゃーん！");
		yield return new WaitForSeconds(1.0f);
		ShowText ("ねこ\nにゃーん！");

		yield return new WaitForSeconds(1.0f);
		ShowText ("ドラえもん\nそれじゃ頼むよみいちゃん");

		yield return new WaitForSeconds(1.0f);
		FifJudge ();
		ClearText();

		yield return new WaitForSeconds(2.0f);
		ShowText ("ドラえもん\nうぷぷぷぷぷ・・・・。");

		yield return new WaitForSeconds(2.0f);
		ClearText();
		buttonLock = false;
	}
	void FifJudge() {
		System.Random rnd = new System.Random ();
		// ncctype chooses which wrong letter survives: 0, 1 or 2 keep the first, second or third
		// non-answer letter in alphabetical order. For answer C, 0 keeps A, 1 keeps B and 2 keeps
		// D. An answer outside A–D hides nothing.
		int ncctype = rnd.Next(3); 
		if (CurrentQuiz.Answer == "A") { 
			if (ncctype == 0) {
				AnswerC.SetActive(false);
				AnswerD.SetActive(false);
			} else if (ncctype == 1) {
				AnswerB.SetActive(false);
				AnswerD.SetActive(false);
			} else {
				AnswerB.SetActive(false);
				AnswerC.SetActive(false);
			}
		}
		if (CurrentQuiz.Answer == "B") { 
			if (ncctype == 0) {
				AnswerC.SetActive(false);
				AnswerD.SetActive(false);
			} else if (ncctype == 1) {
				AnswerA.SetActive(false);
				AnswerD.SetActive(false);
			} else {
				AnswerA.SetActive(false);
				AnswerC.SetActive(false);
			}
		}
		if (CurrentQuiz.Answer == "C") { 
			if (ncctype == 0) {
				AnswerB.SetActive(false);
				AnswerD.SetActive(false);
			} else if (ncctype == 1) {
				AnswerA.SetActive(false);
				AnswerD.SetActive(false);
			} else {
				AnswerA.SetActive(false);
				AnswerB.SetActive(false);
			}
		}
		if (CurrentQuiz.Answer == "D") { 
			if (ncctype == 0) {
				AnswerB.SetActive(false);
				AnswerC.SetActive(false);
			} else if (ncctype == 1) {
				AnswerA.SetActive(false);
				AnswerC.SetActive(false);
			} else {
				AnswerA.SetActive(false);
				AnswerB.SetActive(false);
			}
		}
	}
	//電話
	void Telephone() {
		buttonLock = true;
		string textfile = Resources.Load<TextAsset>("teltext").text;
		string[] texts = textfile.Split(new[] { "@@" }, StringSplitOptions.None);
		ShuffleStringArray(ref texts);
		string picktext = "スカ";
		// The chance of a revealing hint is 0.9 for difficulty 1, 0.7 for difficulty 2 and 0.1 for
		// difficulty 3; any other difficulty never reveals.
		double per = new System.Random().NextDouble();
		bool anscheck = false;
		if (CurrentQuiz.Difficulty == 1) {
			anscheck = per<0.90;
		} else if (CurrentQuiz.Difficulty == 2) {
			anscheck = per<0.70;
		} else if (CurrentQuiz.Difficulty == 3) {
			anscheck = per<0.10;
		}
		// The entries were shuffled, so the first match is a random one. If nothing matches,
		// picktext keeps its default, which the regex leaves unchanged.
		for (int i = 0; i < texts.Length; i++) {
			if (anscheck) {
				if(texts[i].StartsWith("ABCD")) {
					picktext = texts [i];
					picktext = picktext.Replace ("***", CurrentQuiz.Answer);
                    break;
				}
			} else {
				// A non-revealing hint takes an X entry, or an ACD entry when the answer is not B.
				if(texts[i].StartsWith("X")) {
					picktext = texts [i];
					break;
				}
				if(texts[i].StartsWith("ACD") && CurrentQuiz.Answer != "B") {
					picktext = texts [i];
					break;
				}
			}
		}
		// 余分な文字列を削除
		Regex regex = new Regex(@"^.+?\n");
		// This removes everything up to and including the first newline, which is the prefix line
		// matched above.
		picktext = regex.Replace(picktext, string.Empty);
		StartCoroutine (ShowTelText (picktext));
	}

	IEnumerator ShowTelText(string text) {
		// Segments are split at [r] followed by CRLF and appear two seconds apart; the lock set by
		// Telephone is released at the end.
		string[] lines = text.Split (new[] {"[r]\r\n"}, StringSplitOptions.None);
		ShowText (lines [0]);
		for (int i = 1; i < lines.Length; i++) {
			yield return new WaitForSeconds(2.0f);
			ShowText (lines[i]);
		}
		ClearText();
		buttonLock = false;
	}

	/// <summary>
	/// Fisher–Yates shuffle: walking n down from the end, each slot is swapped with a random slot
	/// at or before it, so every order is equally likely.
	/// </summary>
	void ShuffleStringArray(ref string[] arr)
	{
		System.Random rng = new System.Random();
		int n = arr.Length;
		while (n > 1)
		{
			n--;
			int k = rng.Next(n + 1);
			string tmp = arr[k];

			arr[k] = arr[n];
			arr[n] = tmp;
		}
	}

	//観客に聞く
	IEnumerator Audience() {
		buttonLock = true;
		ShowText ("オーディエンスを使います！");
		yield return new WaitForSeconds(1.0f);
		ShowText ("ドラえもん\nうぷぷぷぷぷ・・・・。");

		yield return new WaitForSeconds(1.0f);
		ShowText ("ドラえもん\nそれでは！スレに書き込みをどうぞ！");

		yield return new WaitForSeconds(1.0f);
		ShowText ("・・・");

		yield return new WaitForSeconds(1.0f);
		ShowText ("・・・・・・");

		yield return new WaitForSeconds(1.0f);
		ShowText ("ドラえもん\n出ました！！");

		yield return new WaitForSeconds(1.0f);

		// aud selects the image variant. For example, per 0.6 gives 1 for difficulty 1, 3 for
		// difficulty 2 and 5 for difficulty 3; other difficulties keep 5.
		int aud=5;
		double per = new System.Random().NextDouble();
		if (CurrentQuiz.Difficulty == 1) {
			if (per < 0.8) {
				aud = 1;
			} else if(per < 0.9) {
				aud = 2;
			} else {
				aud = 3;
			}
		} else if (CurrentQuiz.Difficulty == 2) {
			if (per < 0.3) {
				aud = 1;
			} else if(per < 0.5) {
				aud = 2;
			} else if(per < 0.7) {
				aud = 3;
			} else if(per < 0.85) {
				aud = 4;
			} else {
				aud = 5;
			}
		} else if (CurrentQuiz.Difficulty == 3) {
			if (per < 0.3) {
				aud = 1;
			} else if(per < 0.5) {
				aud = 4;
			} else {
				aud = 5;
			}
		}

		// The name combines the lower-cased answer letter and aud; answer B with aud 4 loads
		// aud_b_4.
		SpriteBase sp = Game.NewSprite (0, 0, "aud_"+CurrentQuiz.Answer.ToLower ()+"_"+aud, 40f, true);

		yield return new WaitForSeconds(3.0f);
		Destroy(sp.gameObject);
		ShowText ("うぷぷぷぷぷ・・・！");

		yield return new WaitForSeconds(1.0f);
		ClearText();
		buttonLock = false;
	}

	/// <summary>
	/// Yes after round 7 goes through Mutyaburi, which gives Number 1 for rounds 8–12 and 2 for
	/// rounds 13–15; Yes earlier returns to TitleScene. No only closes the dialog.
	/// </summary>
	void Dropout() {
		Dialog dialog = Dialog.NewDialog ("ドロップアウトしますか？", "はい", "いいえ");
		dialog.OnYes = delegate {
			if (Count > 7) {
				Mutyaburi();
			} else {
				SceneManager.LoadScene ("TitleScene");
			}
		};
		dialog.OnNo = delegate {};
	}

	void ShowText(string message) {
		Novel.SetActive (true);
		GameObject text = GameObject.Find ("Novel/Text");
		text.GetComponent<TextMesh>().text = message;
	}

	/// <summary>
	/// The text is emptied while Novel is still active, because Find cannot reach it once Novel is
	/// hidden.
	/// </summary>
	void ClearText() {
		GameObject text = GameObject.Find ("Novel/Text");
		text.GetComponent<TextMesh>().text = string.Empty;
		Novel.SetActive (false);
	}

	/// <summary>
	/// These pools are created at declaration so that Start can add rows to them once.
	/// </summary>
	public List<Quiz> QuizList1 = new List<Quiz> ();
	public List<Quiz> QuizList2 = new List<Quiz> ();
	public List<Quiz> QuizList3 = new List<Quiz> ();
	public List<Quiz> DebugQuizList = new List<Quiz> ();

	public class Quiz {
		public int Difficulty;
		public string Body;
		public string A;
		public string B;
		public string C;
		public string D;
		public string Answer;
		public int AnswerId;
		public string Study;
		public bool Used;
	}
}
