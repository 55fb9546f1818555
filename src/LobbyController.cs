/*
 * Runs the lobby screen. Awake wires the buttons, and the background and tap-to-play button appear
 * one second after start. Start fills the shared tip and slogan arrays by system language and may
 * offer a one-time crystal reward panel. Tapping play starts the background animation and, half a
 * second later, loads the loading scene pointed at the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class LobbyController : MonoBehaviour
{
	public static LobbyController instance;
	public GameObject quitPanel;
	public Button tapToPlay;
	public Button no;
	public Button yes;
	public Button btnReceiveVN;

	public Animator anim;
	public GameObject bgSpine;
	public GameObject happyVietNam;
	public GameObject instructionText;
	/// <summary>
	/// Cached half-second delay that Wait reuses between the start animation and the scene load.
	/// </summary>
	WaitForSeconds waitStart;
	/// <summary>
	/// Inclusive bounds, set in Start, of the period in which the reward panel may appear.
	/// </summary>
	DateTime dateTimeMin;
	DateTime dateTimeMax;

	AudioSource audio;
	// Use this for initialization
	void Awake()
	{
		instance = this;
		audio = GetComponent<AudioSource>();
		waitStart = new WaitForSeconds(0.5f);
		Application.targetFrameRate = 60;
		yes.onClick.AddListener(() => YesClick());
		no.onClick.AddListener(() => NoClick());
		tapToPlay.onClick.AddListener(() => TapToPlay());
		btnReceiveVN.onClick.AddListener(() => ClickReceiveVietNam());
	}

	void Start()
	{
		
		StartCoroutine(WaitShowStart ());
		SoundController.instance.PlaySound (8);
		// Stays hidden until WaitShowStart runs, so TapToPlay cannot start Wait before anim is
		// taken from bgSpine.
		tapToPlay.gameObject.SetActive (false);
		dateTimeMin = new DateTime (2017, 9, 1);
		dateTimeMax = new DateTime (2017, 9, 4);

		// Both arrays are rebuilt on every lobby start: ten tips and five slogans. Any language
		// other than Vietnamese gets the fixed strings in the else branches.
		Constants.listTip = new string[10];
		if (Application.systemLanguage == SystemLanguage.Vietnamese) {
			Constants.listTip [0] = StringManager.Vn_Tip1;
			Constants.listTip [1] = StringManager.Vn_Tip2;
			Constants.listTip [2] = StringManager.Vn_Tip3;
			Constants.listTip [3] = StringManager.Vn_Tip4;
			Constants.listTip [4] = StringManager.Vn_Tip5;
			Constants.listTip [5] = StringManager.Vn_Tip6;
			Constants.listTip [6] = StringManager.Vn_Tip7;
			Constants.listTip [7] = StringManager.Vn_Tip8;
			Constants.listTip [8] = StringManager.Vn_Tip9;
			Constants.listTip [9] = StringManager.Vn_Tip10;
		} else {
			Constants.listTip [0] = "使用“救我”继续冒险";
			Constants.listTip [1] = "盾牌是很有用的东西";
			Constants.listTip [2] = "您可以在配置中在左手或右手之间切换";
			Constants.listTip [3] = "你应该通过升级按钮将你的宇宙飞船升级到更高的级别。";
			Constants.listTip [4] = "找到更多动力，加快执行任务的速度";
			Constants.listTip [5] = "每天玩游戏来获得惊人的奖励";
			Constants.listTip [6] = "别忘了勾选在线礼品盒";
			Constants.listTip [7] = "屏幕截图按钮更有趣";
			Constants.listTip [8] = "最高分是所有级别的总分。";
			Constants.listTip [9] = "升级你的宇宙飞船使其更强大";
		}
		Constants.listSlogan = new string[5];
		if (Application.systemLanguage == SystemLanguage.Vietnamese) {
			Constants.listSlogan [0] = "CHINH PHỤC VŨ TRỤ";
			Constants.listSlogan [1] = "KẾT NỐI VỚI TÀU VŨ TRỤ VỆ TINH";
			Constants.listSlogan [2] = "CỨU LẤY THẾ GIỚI";
			Constants.listSlogan [3] = "THẾ LỰC BÓNG TỐI ĐANG TRỖI DẬY";
			Constants.listSlogan [4] = "KHÁM PHÁ THIÊN HÀ";
		} else {
			Constants.listSlogan [0] = "征服宇宙";
			Constants.listSlogan [1] = "加入我们的宇宙飞船船员";
			Constants.listSlogan [2] = "拯救这个星球";
			Constants.listSlogan [3] = "暗力上升";
			Constants.listSlogan [4] = "探索新星球";
		}
		// The panel shows only inside the date bounds and while the reward flag is still 0.
		// ClickReceiveVietNam sets the flag to 1, so the reward is offered once.
		if (DateTime.Now >= dateTimeMin && DateTime.Now <= dateTimeMax && Constants.GetReceiveVietNam () == 0) {
			happyVietNam.SetActive (true);
		}
	}
	IEnumerator WaitShowStart ()
	{
		yield return new WaitForSeconds (1f);
		bgSpine.SetActive (true);
		anim = bgSpine.GetComponent<Animator> ();
		instructionText.SetActive (true);
		tapToPlay.gameObject.SetActive (true);
	}

	// Update is called once per frame
	void Update()
	{

	}
	/// <summary>
	/// LoadingScreen.SCENE must be set before the load, since the loading scene is told to continue
	/// to Menu through it.
	/// </summary>
	IEnumerator Wait()
	{
		anim.SetBool("isStart", true);
		yield return waitStart;
		LoadingScreen.SCENE = "Menu";
		SceneManager.LoadScene("Loading");
	}
	public void ClickReceiveVietNam()
	{
		audio.Play ();
		// Read, add, write back: for example, 150 crystals become 350.
		int crystal = Constants.GetCrystal ();
		crystal += 200;
		Constants.SetCrystal (crystal);
		Constants.SetReceiveVietNam (1);
		happyVietNam.SetActive (false);
	}
	public void CloseVietNam()
	{
		happyVietNam.SetActive (false);
	}
	public void TapToPlay()
	{
		instructionText.SetActive(false);
		StartCoroutine(Wait());
	}
	public void YesClick()
	{
		quitPanel.SetActive(false);
		Application.Quit();
	}
	public void NoClick()
	{
		quitPanel.SetActive(false);
	}
}
