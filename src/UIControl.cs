/*
 * Drives the game's screen UI: a four-step instruction sequence advanced by clicks, the cow list
 * of head boards, the player info bar, and the menu, choice, retry, pay and end panels, each with
 * a two-digit countdown. Digits and heads come from static sprite dictionaries keyed by a text
 * prefix plus a number; every setter checks the key first, so a missing sprite leaves the old
 * image in place. Countdowns are registered by name with TimerManager: each tick redraws the
 * digits, and the end callback hides the panel and reports to GameLogic or opens the next panel.
 * Awake stores the single instance returned by GetInstance and looks up board and digit images by
 * child name, so it must run before other scripts call in.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Text;

public class UIControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to this component and handed out by GetInstance. It is null until Awake has
    /// run, and it holds whichever UIControl woke last.
    /// </summary>
    static UIControl _instance;

    #region start tip
    public GameObject startTipPanel;
    public GameObject instructions;
    public GameObject instrImg1;
    public GameObject instrImg2;
    public GameObject instrImg3;
    public GameObject instrImg3pa;
    public GameObject instrImg4;
    public GameObject instrImg4pa;
    /// <summary>
    /// Start (YS) and target (YT) local Y for the instruction slide-ins. Show coroutines snap an
    /// image to YS and ease it to YT; hide coroutines move it to -YS - 100, so a YS of 450 leaves
    /// at -550. instrImg1YT and instrImg2YT are never assigned, so they stay 0.
    /// </summary>
    private float instrImg1YS = 450f;
    private float instrImg1YT;
    private float instrImg2YS = 450f;
    private float instrImg2YT;
    private float instrImg3YS = 390f;
    private float instrImg3YT = -20f;
    private float instrImg4YS = 385f;
    private float instrImg4YT = 155f;

    public static UIControl GetInstance()
    {
        return _instance;
    }
    #endregion

    #region cowlist

    private Sequence cowListShow2Sequence;
    private Sequence cowListShowSequence;

    /// <summary>
    /// cowHead, headBoardA and headBoardB share one index: slot i holds the children named with i +
    /// 1, such as "boarda1" and "cow1" for slot 0.
    /// </summary>
    private Image[] cowHead = new Image[CMD.MAX_LEVELS_COUNT];
    private GameObject cowListPanel;
    private GameObject[] headBoardA = new GameObject[CMD.MAX_LEVELS_COUNT];
    private GameObject[] headBoardB = new GameObject[CMD.MAX_LEVELS_COUNT];
    public GameObject cowListArrow4;
    public GameObject cowListArrow6;
    public GameObject tipMsgGold4;
    public GameObject tipMsgGold6;
    public Text tipMsgGold4Text;
    public Text tipMsgGold6Text;
    /// <summary>
    /// Keyed as cowHeadContain plus a cow type number, such as "cowhead_3". The key is read by
    /// SetCowList, ShowAllCowList and Changepic.
    /// </summary>
    public static Dictionary<string, Sprite> cowHeadDty = new Dictionary<string, Sprite>();
    /// <summary>
    /// Resting world X of the cow list, read once in Start. Both slide sequences are built relative
    /// to it and move the panel 50 units right and back.
    /// </summary>
    private float cowListPanelPos1;
    #endregion

    #region panel of game

    public GameObject personInfo;
    public Image headImg;
    public Text usernameText;
    public Text goldText;
    private int ropenum;
    private Animator personInfoAni;

    public GameObject clock;
    public Image ropeNumImg;
    public Image clockNum1Img;
    public Image clockNum2Img;
    public GameObject menuBtnsPanel;
    public Image menuNum1Img;
    public Image menuNum2Img;

    public GameObject retryBtnsPanel;
    public Image payLeftCount;
    public Image retryNum1Img;
    public Image retryNum2Img;

    public GameObject payBtnsPanel;
    public Image payNum1Img;
    public Image payNum2Img;
    public GameObject payGoldNum;
    /// <summary>
    /// Seven digit images, so ShowPayBtnsPanel can draw at most a seven-digit gold count.
    /// </summary>
    private Image[] payGoldNums = new Image[7];

    public GameObject choiceBtnsPanel;
    public Image choiceNum1Img;
    public Image choiceNum2Img;


    public GameObject endPanel;
    public GameObject endPanel1;
    public GameObject endPanel2;
    public Image endPanel11Img;
    public Image endPanel12Img;
    public Image endPanel21Img;
    public Image endPanel22Img;
    public GameObject endGoldNum;
    /// <summary>
    /// Slot 0 holds the plus sign and slots 1 to 7 hold the digits, so the reward shown has at most
    /// seven digits.
    /// </summary>
    private Image[] endGoldNums = new Image[8];


    /// <summary>
    /// Static, so entries outlive this object; OnDestroy clears some of them. Keys are the matching
    /// *Contain prefix plus a digit, such as clockNumContain + 4.
    /// </summary>
    public static Dictionary<string, Sprite> clockNumDty = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> ropeNumDty = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> userHeadDty = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> leftPayNumDty = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> panelCNumDty = new Dictionary<string, Sprite>();

    public static Dictionary<string, Sprite> endGoldNumDty = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> payGoldNumDty = new Dictionary<string, Sprite>();


    private string clockNumContain = "clocknum_";
    private string cowHeadContain = "cowhead_";
    private string ropeNumContain = "ropenum_";
    private string userHeadContain = "userhead_";
    private string leftPayNumContain = "leftpaynum_";
    private string panelCNumContain = "panelnum_";
    private string endGoldNumContain = "endgoldnum_";
    private string payGoldNumContain = "paygoldnum_";
    /// <summary>
    /// Time.time when an instruction step began, or -1 once that step's slide-in has finished.
    /// Update advances only when more than 2 seconds have passed since this value. After the first
    /// second of play, -1 always passes that test, so the next click is accepted as soon as the
    /// slide-in ends.
    /// </summary>
    private float lastShowITime = -1;
    #endregion

    #region stage two
    /// <summary>
    /// True while the instruction sequence is running; starttipeId is the index of the current
    /// step, passed to ShowInstruction.
    /// </summary>
    private bool starttip;
    private int starttipeId;

    /// <summary>
    /// Length of the roping countdown in seconds, set by SetCowRunTime and read by
    /// StartRopeCowClock.
    /// </summary>
    public int cowRunTime;

    #endregion

    void Awake()
    {
        _instance = gameObject.GetComponent<UIControl>();
        cowListPanel = GameObject.Find("CowListPanel");
        // Loops over every board slot, taking the count from cowHead because all three arrays have
        // the same length. Each name lookup assumes the child exists under CowListPanel.
        for (int i = 0; i < cowHead.Length; i++)
        {
            headBoardA[i] = cowListPanel.transform.FindChild("boarda" + (i + 1)).gameObject;
            headBoardB[i] = cowListPanel.transform.FindChild("boardb" + (i + 1)).gameObject;

            cowHead[i] = headBoardA[i].transform.FindChild("cow" + (i + 1)).gameObject.GetComponent<Image>();
        }
        for (int i = 0; i < endGoldNums.Length; i++)
        {
            // Finds children "num0" to "num7" under endGoldNum; index 0 later shows the plus sign.
            endGoldNums[i] = endGoldNum.transform.FindChild("num" + i).GetComponent<Image>();
        }
        for (int i = 0; i < payGoldNums.Length; i++)
        {
            payGoldNums[i] = payGoldNum.transform.FindChild("num" + i).GetComponent<Image>();
        }
        // Every panel starts hidden and is opened later by its Show method.
        personInfo.SetActive(false);
        startTipPanel.SetActive(false);
        menuBtnsPanel.SetActive(false);
        retryBtnsPanel.SetActive(false);
        payBtnsPanel.SetActive(false);
        choiceBtnsPanel.SetActive(false);
        endPanel.SetActive(false);


        personInfoAni = personInfo.GetComponent<Animator>();
        HideInstructions();
        tipMsgGold4.SetActive(false);
        tipMsgGold6.SetActive(false);
    }

    void Start()
    {
        // Captured once, so every later slide is relative to this position even if the panel is
        // moved by other code.
        cowListPanelPos1 = cowListPanel.transform.position.x;

        //Debug
        if (GameLogic.GetInstance().test)
        {
            // In test mode the menu panel appears after one second, without the instruction
            // sequence.
            GetInstance().DelayShowStartPanel(1);
        }
    }

    public void ShowCowListArrow()
    {
        cowListArrow4.SetActive(true);
        cowListArrow6.SetActive(true);
    }

    public void HideCowListArrow()
    {
        cowListArrow4.SetActive(false);
        cowListArrow6.SetActive(false);
    }

    public void HideInstructions()
    {
        instrImg1.SetActive(false);
        instrImg2.SetActive(false);
        instrImg3.SetActive(false);
        instrImg3pa.SetActive(false);
        instrImg4.SetActive(false);
        instrImg4pa.SetActive(false);

        instructions.SetActive(false);
    }

    public void ShowInstructions()
    {
        starttipeId = 0;
        starttip = true;
        ShowAllCowList();
        ShowInstruction(starttipeId);
    }

    void Update()
    {
        // A Fire1 press moves to the next instruction step once the 2-second guard on
        // lastShowITime allows it.
        if (starttip && Input.GetButtonDown("Fire1") && (Time.time - lastShowITime > 2))
        {
            starttipeId++;
            ShowInstruction(starttipeId);
        }
    }

    /// <summary>
    /// Hides all A boards, shows all B boards, and clears every TimerManager timer, including ones
    /// registered outside this class.
    /// </summary>
    public void Reset()
    {
        ResetCowList();

        StopClock();
    }

    public void SetCowRunTime(int time)
    {
        cowRunTime = time;
    }

    /// <summary>
    /// Values 0 to 9 set the count directly, and -1 lowers it by one without going below 0. For
    /// example, with ropenum at 2, passing -1 gives 1 and shows "ropenum_1". Any other value is
    /// ignored.
    /// </summary>
    public void UpdateRopeNum(int num)
    {
        if (num >= 0 && num <= 9)
        {
            ropenum = num;
            if (ropeNumDty.ContainsKey(ropeNumContain + num))
            {
                ropeNumImg.sprite = ropeNumDty[ropeNumContain + num];
            }
        }
        else if (num == -1)
        {
            if (ropenum > 0)
            {
                ropenum--;
                if (ropeNumDty.ContainsKey(ropeNumContain + ropenum))
                {
                    ropeNumImg.sprite = ropeNumDty[ropeNumContain + ropenum];
                }
            }
        }
    }

    /// <summary>
    /// cowAl[i] is the cow type for slot i. A value of 0 or less, or a slot beyond the array's end,
    /// leaves that board hidden. The sprite changes only when the type is at most the slot count
    /// and has a sprite. For example, {3, 0, 5} shows slot 1 with cowhead_3, hides slot 2, and
    /// shows slot 3 with cowhead_5.
    /// </summary>
    public void SetCowList(int[] cowAl)
    {
        for (int i = 0; i < headBoardA.Length; i++)
        {
            headBoardA[i].SetActive(false);
        }

        for (int i = 0; i < headBoardA.Length; i++)
        {
            if (i < cowAl.Length && cowAl[i] > 0)
            {
                headBoardA[i].SetActive(true);
                if (cowHeadDty.ContainsKey(cowHeadContain + cowAl[i]) && cowAl[i] <= cowHead.Length)
                {
                    cowHead[i].sprite = cowHeadDty[cowHeadContain + cowAl[i]];
                }
            }
        }
    }

    public void ResetCowList()
    {

        for (int i = 0; i < headBoardA.Length; i++)
        {
            headBoardA[i].SetActive(false);
        }

        for (int i = 0; i < headBoardB.Length; i++)
        {
            headBoardB[i].SetActive(true);
        }

    }

    public void ShowAllCowList()
    {
        for (int i = 0; i < headBoardA.Length; i++)
        {
            headBoardA[i].SetActive(true);
            // Slot i always gets head type i + 1, so the full list shows types 1 to the slot count
            // in order.
            if (cowHeadDty.ContainsKey(cowHeadContain + (i + 1)) && i + 1 <= cowHead.Length)
            {
                cowHead[i].sprite = cowHeadDty[cowHeadContain + (i + 1)];
            }
        }

        for (int i = 0; i < headBoardB.Length; i++)
        {
            headBoardB[i].SetActive(true);
        }
    }

    public void HideCowList5()
    {
        // Index 4 is the fifth board, "boarda5".
        headBoardA[4].SetActive(false);
    }

    /// <summary>
    /// Starts the slide-out and the head swap together; Changepic's timing is matched to the
    /// ShowListAni sequence.
    /// </summary>
    public void ChangeCowList(int headnum, int cowtype)
    {
        ShowListAni();
        Debug.Log("cowtype:" + cowtype);
        StartCoroutine(Changepic(headnum, cowtype));
    }

    /// <summary>
    /// Waits 0.5 seconds, the length of the slide-out, so the new head appears when the panel is
    /// fully out. It then blinks the board four times at 0.225 seconds per half-cycle (1.8 seconds)
    /// and ends visible at 2.3 seconds, inside the 2.5-second hold. headnum is 1-based.
    /// </summary>
    IEnumerator Changepic(int headnum, int cowtype)
    {
        yield return new WaitForSeconds(0.5f);
        if (cowHeadDty.ContainsKey(cowHeadContain + cowtype) && headnum >= 1 && headnum <= cowHead.Length)
        {
            cowHead[headnum - 1].sprite = cowHeadDty[cowHeadContain + cowtype];
            headBoardA[headnum - 1].SetActive(true);
        }
        for (int i = 0; i < 4; i++)
        {
            yield return new WaitForSeconds(0.225f);
            headBoardA[headnum - 1].SetActive(false);
            yield return new WaitForSeconds(0.225f);
            headBoardA[headnum - 1].SetActive(true);
        }
    }

    /// <summary>
    /// The first call builds a 3-second sequence: 0.75 seconds out, a 1.5-second hold, then 0.75
    /// seconds back. With DOTween's default autoplay it runs when created. SetAutoKill(false) keeps
    /// it alive so later calls can Restart it. The gold tips stay up for the same 3 seconds.
    /// </summary>
    public void ShowListAni2()
    {
        StartCoroutine(ShowAndHideArrowGoldTip());
        if (cowListShow2Sequence == null)
        {
            Tweener t1 = cowListPanel.transform.DOMoveX(cowListPanelPos1 + 50, 0.75f).SetEase(Ease.Linear);
            Tweener t2 = cowListPanel.transform.DOMoveX(cowListPanelPos1, 0.75f).SetEase(Ease.Linear);
            cowListShow2Sequence = DOTween.Sequence();
            cowListShow2Sequence.Append(t1);
            cowListShow2Sequence.AppendInterval(1.5f);
            cowListShow2Sequence.Append(t2);
            cowListShow2Sequence.SetAutoKill(false);
        }
        else
        {
            cowListShow2Sequence.Restart(true);
        }
    }

    /// <summary>
    /// Shows both gold tips for 3 seconds, the same length as the ShowListAni2 slide, then hides
    /// them.
    /// </summary>
    IEnumerator ShowAndHideArrowGoldTip()
    {
        ShowTipMsgGold4();
        ShowTipMsgGold6();
        yield return new WaitForSeconds(3f);
        HideTipMsgGold4();
        HideTipMsgGold6();
    }

    /// <summary>
    /// Same pattern as ShowListAni2 but with timings of 0.5 out, a 2.5-second hold and 0.5 back,
    /// 3.5 seconds in all. That leaves room for Changepic's swap and blinking while the panel is
    /// out.
    /// </summary>
    private void ShowListAni()
    {
        if (cowListShowSequence == null)
        {
            Tweener t1 = cowListPanel.transform.DOMoveX(cowListPanelPos1 + 50, 0.5f).SetEase(Ease.Linear);
            Tweener t2 = cowListPanel.transform.DOMoveX(cowListPanelPos1, 0.5f).SetEase(Ease.Linear);
            cowListShowSequence = DOTween.Sequence();
            cowListShowSequence.Append(t1);
            cowListShowSequence.AppendInterval(2.5f);
            cowListShowSequence.Append(t2);
            cowListShowSequence.SetAutoKill(false);
        }
        else
        {
            cowListShowSequence.Restart(true);
        }
    }

    /// <summary>
    /// Kills the kept-alive sequences, which SetAutoKill(false) would otherwise leave alive, and
    /// empties static dictionaries that would outlive this object into the next scene.
    /// </summary>
    void OnDestroy()
    {
        cowListShow2Sequence.Kill();
        cowListShowSequence.Kill();
        cowHeadDty.Clear();
        clockNumDty.Clear();
        cowHead = null;
        headBoardB = null;
        ropeNumDty.Clear();
        leftPayNumDty.Clear();
        panelCNumDty.Clear();
    }


    private void ShowInstruction1()
    {
        StartCoroutine(DelayShowInstruction1());
    }
    /// <summary>
    /// Only step 1 turns on the instructions container. The image waits 0.5 seconds, snaps to its
    /// start Y and eases in with OutBack over 0.5 seconds. Resetting lastShowITime at the end lets
    /// the next click count at once.
    /// </summary>
    IEnumerator DelayShowInstruction1()
    {

        instructions.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        instrImg1.SetActive(true);
        instrImg1.GetComponent<RectTransform>().localPosition = new Vector3(0, instrImg1YS, 0);
        instrImg1.GetComponent<RectTransform>().DOLocalMoveY(instrImg1YT, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        lastShowITime = -1;
    }

    private void HideInstruction1()
    {
        StartCoroutine(DelayHideInstruction1());
    }
    /// <summary>
    /// Slides the image 100 units past the negative of its start Y, linear over 0.5 seconds, then
    /// deactivates it. The next show coroutine waits the same 0.5 seconds first, so the images do
    /// not overlap.
    /// </summary>
    IEnumerator DelayHideInstruction1()
    {
        instrImg1.GetComponent<RectTransform>().DOLocalMoveY(-instrImg1YS - 100, 0.5f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.5f);
        instrImg1.SetActive(false);
    }


    private void ShowInstruction2()
    {
        StartCoroutine(DelayShowInstruction2());
    }
    IEnumerator DelayShowInstruction2()
    {

        yield return new WaitForSeconds(0.5f);
        instrImg2.SetActive(true);
        instrImg2.GetComponent<RectTransform>().localPosition = new Vector3(0, instrImg2YS, 0);
        instrImg2.GetComponent<RectTransform>().DOLocalMoveY(instrImg2YT, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        lastShowITime = -1;
    }

    private void HideInstruction2()
    {
        StartCoroutine(DelayHideInstruction2());
    }
    IEnumerator DelayHideInstruction2()
    {
        instrImg2.GetComponent<RectTransform>().DOLocalMoveY(-instrImg2YS - 100, 0.5f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.5f);
        instrImg2.SetActive(false);
    }


    private void ShowInstruction3()
    {
        StartCoroutine(DelayShowInstruction3());
    }
    /// <summary>
    /// Turns on the companion object instrImg3pa 0.4 seconds into the 0.5-second slide, just before
    /// the image settles.
    /// </summary>
    IEnumerator DelayShowInstruction3()
    {
        yield return new WaitForSeconds(0.5f);
        instrImg3.SetActive(true);
        instrImg3.GetComponent<RectTransform>().localPosition = new Vector3(0, instrImg3YS, 0);
        instrImg3.GetComponent<RectTransform>().DOLocalMoveY(instrImg3YT, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.4f);
        instrImg3pa.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        lastShowITime = -1;
    }

    private void HideInstruction3()
    {
        StartCoroutine(DelayHideInstruction3());
    }
    /// <summary>
    /// The companion object is hidden at once, before the image starts sliding out.
    /// </summary>
    IEnumerator DelayHideInstruction3()
    {
        instrImg3pa.SetActive(false);
        instrImg3.GetComponent<RectTransform>().DOLocalMoveY(-instrImg3YS - 100, 0.5f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.5f);
        instrImg3.SetActive(false);
    }

    private void ShowInstruction4()
    {
        StartCoroutine(DelayShowInstruction4());
    }
    IEnumerator DelayShowInstruction4()
    {
        yield return new WaitForSeconds(0.5f);
        instrImg4.SetActive(true);
        instrImg4.GetComponent<RectTransform>().localPosition = new Vector3(0, instrImg4YS, 0);
        instrImg4.GetComponent<RectTransform>().DOLocalMoveY(instrImg4YT, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.4f);
        instrImg4pa.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        lastShowITime = -1;
    }

    private void HideInstruction4()
    {
        StartCoroutine(DelayHideInstruction4());
    }
    /// <summary>
    /// Unlike the other hide steps, this one also closes the whole instructions container, because
    /// step 4 is the last.
    /// </summary>
    IEnumerator DelayHideInstruction4()
    {
        instrImg4pa.SetActive(false);
        instrImg4.GetComponent<RectTransform>().DOLocalMoveY(-instrImg4YS - 100, 0.5f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.5f);
        instrImg4.SetActive(false);
        HideInstructions();
    }

    /// <summary>
    /// Flag 0 shows step 1, and flags 1 to 3 hide the previous step and show the next. Any other
    /// value ends the sequence: it clears starttip and schedules the start panel 0.5 seconds later.
    /// For example, the fourth click after the first step gives flag 4 and finishes.
    /// </summary>
    public void ShowInstruction(int flag)
    {

        lastShowITime = Time.time;
        if (flag == 0)
        {
            ShowInstruction1();
        }
        else if (flag == 1)
        {
            HideInstruction1();
            ShowInstruction2();
        }
        else if (flag == 2)
        {
            HideInstruction2();
            ShowInstruction3();
        }
        else if (flag == 3)
        {
            HideInstruction3();
            ShowInstruction4();
        }
        else
        {
            HideInstruction4();
            starttip = false;
            starttipeId = -1;
            DelayShowStartPanel(0.5f);

        }
    }

    public void ShowPersonInfo()
    {
        personInfo.SetActive(true);
        // The Animator's "show" trigger runs after activation, because an inactive object's
        // animator cannot play.
        personInfoAni.SetTrigger("show");
    }

    public void HidePersonInfo()
    {
        personInfoAni.SetTrigger("hide");
    }

    public void SetUserInfo()
    {
        // Builds the head key from gender followed by faceID + 1. For example, if cbGender renders
        // as 1 and wFaceID is 0, the key is "userhead_11".
        string temp = userHeadContain + GameLogic.currentUser.cbGender + ((GameLogic.currentUser.wFaceID + 1).ToString().Trim());
        StartCoroutine(DelayShowHeadImg(temp));
        usernameText.text = GameLogic.username;
        goldText.text = GameLogic.currentUser.lGameGold.ToString().Trim();
    }

    /// <summary>
    /// Polls every 0.25 seconds, up to 20 times (5 seconds), for the head sprite to appear in
    /// userHeadDty. When it is found, the sprite is set and the info bar is shown 0.75 seconds
    /// later. If it never appears, the bar stays hidden.
    /// </summary>
    IEnumerator DelayShowHeadImg(string name)
    {
        int i = 0;
        while (i < 20)
        {
            yield return new WaitForSeconds(0.25f);
            if (userHeadDty.ContainsKey(name))
            {
                headImg.sprite = userHeadDty[name];
                yield return new WaitForSeconds(0.75f);
                ShowPersonInfo();
                break;
            }
            i++;
        }
        yield break;
    }

    public void UpdateGold()
    {
        goldText.text = GameLogic.currentUser.lGameGold.ToString().Trim();
    }

    /// <summary>
    /// Only a single digit 0 to 9 can be shown; other counts leave the image unchanged.
    /// </summary>
    public void UpdateLeftPayNum(int num)
    {
        if (num >= 0 && num <= 9)
        {
            if (leftPayNumDty.ContainsKey(leftPayNumContain + num))
            {
                payLeftCount.sprite = leftPayNumDty[leftPayNumContain + num];
            }
        }
    }

    /// <summary>
    /// The tip panel stays visible for 3 seconds, matching the length of the ShowListAni2 slide it
    /// starts.
    /// </summary>
    public void ShowStartTipPanel()
    {
        startTipPanel.SetActive(true);
        ShowListAni2();
        StartCoroutine(HideStartTipPanel());
    }

    IEnumerator HideStartTipPanel()
    {
        yield return new WaitForSeconds(3f);
        startTipPanel.SetActive(false);
    }

    /// <summary>
    /// Each Hide call here also unregisters that panel's countdown.
    /// </summary>
    public void ClosePanel()
    {
        HideChoicePanel();
        HideEndPanel();
        HidePayBtnsPanel();
        HideStartPanel();
    }

    #region start panel
    /// <summary>
    /// Plays the menu music and shows the full cow list with arrows. The menu countdown is started
    /// separately by StartStartPanelClock.
    /// </summary>
    public void ShowStartPanel(int time)
    {
        AudioControl.GetInstance().PlayMenuBGM();
        menuBtnsPanel.SetActive(true);
        ShowAllCowList();
        ShowCowListArrow();
    }

    public void HideStartPanel()
    {
        menuBtnsPanel.SetActive(false);
    }

    /// <summary>
    /// Splits into tens and units; for example, 45 gives 4 and 5. Values outside 0 to 99, including
    /// negatives, fail the range check, because -5 gives 0 and -5. The images stay as they were.
    /// </summary>
    public void SetMenuClockTime(int time)
    {
        int n1 = time / 10;
        int n2 = time - 10 * n1;
        if (n1 >= 0 && n1 <= 9 && n2 >= 0 && n2 <= 9)
        {
            if (clockNumDty.ContainsKey(clockNumContain + n1) && clockNumDty.ContainsKey(clockNumContain + n2))
            {
                menuNum1Img.sprite = clockNumDty[clockNumContain + n1];
                menuNum2Img.sprite = clockNumDty[clockNumContain + n2];
            }
        }
    }

    #endregion

    #region choice panel

    /// <summary>
    /// The choice panel counts down from 60; on timeout it sends SendGoOnGame(false).
    /// </summary>
    public void ShowChoicePanel()
    {
        choiceBtnsPanel.SetActive(true);
        StartChoicePanelClock(60);
    }

    public void HideChoicePanel()
    {
        choiceBtnsPanel.SetActive(false);
        StopChoicePanelClock();
    }


    #endregion

    #region retry panel
    /// <summary>
    /// Stores paytogoonInfo for ShowPayBtnsPanel, so this must run before the pay panel opens. It
    /// also gives UIEvent the gold count and starts a 30-second timeout that declines by sending
    /// false.
    /// </summary>
    public void ShowRetryBtnsPanel(CMD.CMD_S_PayToGoOn paytogoonInfo)
    {
        UIEvent.GetInstance().goldcount = paytogoonInfo.goldCount;
        this.paytogoonInfo = paytogoonInfo;
        retryBtnsPanel.SetActive(true);
        UpdateLeftPayNum(paytogoonInfo.payCount);
        StartRetryPanelClock(30);
    }

    public void HideRetryBtnsPanel()
    {
        retryBtnsPanel.SetActive(false);
        StopRetryPanelClock();
    }
    #endregion

    #region pay panel
    /// <summary>
    /// Last offer received by ShowRetryBtnsPanel; ShowPayBtnsPanel reads its goldCount.
    /// </summary>
    private CMD.CMD_S_PayToGoOn paytogoonInfo;

    /// <summary>
    /// Starts the 30-second clock, hides all digits, then fills slots from the right. For 1250,
    /// leng is 4 and the loop puts 0, 5, 2 and 1 into slots 3, 2, 1 and 0. With a width of 37, x =
    /// -55.5 + 37i gives -55.5, -18.5, 18.5 and 55.5, centred on 0. Six or seven digits shrink the
    /// group by 0.15 per extra digit; seven digits give 0.7.
    /// </summary>
    public void ShowPayBtnsPanel()
    {
        payBtnsPanel.SetActive(true);

        StartPayPanelClock(30);

        /********************Show goldnum***********************/
        for (int i = 0; i < payGoldNums.Length; i++)
        {
            payGoldNums[i].enabled = false;
        }

        int leng = paytogoonInfo.goldCount.ToString().Length;
        if (leng > payGoldNums.Length)
        {
            // More than seven characters cannot fit, so the amount stays hidden while the panel
            // and clock remain active.
            return;
        }
        int tmp = paytogoonInfo.goldCount;

        int num;
        for (int i = 0; i < leng; i++)
        {
            num = tmp % 10;
            if (payGoldNumDty.ContainsKey(payGoldNumContain + num))
            {
                payGoldNums[leng - i - 1].sprite = payGoldNumDty[payGoldNumContain + num];
                payGoldNums[leng - i - 1].enabled = true;
            }
            tmp /= 10;
        }
        if (leng > 5)
        {
            payGoldNum.GetComponent<RectTransform>().localScale = new Vector3((1f - 0.15f * (leng - 5)), (1f - 0.15f * (leng - 5)), 1);
        }
        else
        {
            payGoldNum.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1);
        }

        float pgoldWidth = 37f;
        for (int i = 0; i < leng; i++)
        {
            payGoldNums[i].GetComponent<RectTransform>().localPosition = new Vector3(-pgoldWidth / 2 * (leng - 1) + pgoldWidth * i, 0, 0);
        }
        /*******************************************************/
    }

    public void HidePayBtnsPanel()
    {
        payBtnsPanel.SetActive(false);
        StopPayPanelClock();
    }

    #endregion

    #region end panel

    /// <summary>
    /// A positive reward shows endPanel2 with its "show" animation and clock type 1; otherwise
    /// endPanel1 and type 0. The sound follows rewardKind, and any kind other than the two named
    /// ones plays the fail sound.
    /// </summary>
    public void ShowEndPanel(int time, CMD.CMD_S_GameEnd endInfo)
    {
        endPanel.SetActive(true);
        int type = 0;
        if (endInfo.rewardGold > 0)
        {
            endPanel1.SetActive(false);
            endPanel2.SetActive(true);
            Animator a = endPanel2.GetComponent<Animator>();
            a.SetTrigger("show");
            type = 1;
        }
        else
        {
            endPanel1.SetActive(true);
            endPanel2.SetActive(false);
            type = 0;
        }

        StartEndPanelClock(30, type);

        //reward music
        if (endInfo.rewardKind == (int)CMD.enRewardKind.enRewardKind_4)
        {
            AudioControl.GetInstance().PlayReward4();
        }
        else if (endInfo.rewardKind == (int)CMD.enRewardKind.enRewardKind_6)
        {
            AudioControl.GetInstance().PlayReward6();
        }
        else
        {
            AudioControl.GetInstance().PlayGameFail();
        }

        /*********************Show endgoldnum********************/
        for (int i = 0; i < endGoldNums.Length; i++)
        {
            endGoldNums[i].enabled = false;
        }

        int leng = endInfo.rewardGold.ToString().Length;
        // The plus sign always takes slot 0, so a reward of 0 displays as "+0".
        if (endGoldNumDty.ContainsKey(endGoldNumContain + "+"))
        {
            endGoldNums[0].sprite = endGoldNumDty[endGoldNumContain + "+"];
            endGoldNums[0].enabled = true;
        }

        // Slot 0 is the sign, leaving seven digit slots; longer rewards stop here with only the
        // plus shown.
        if (leng > endGoldNums.Length - 1)
        {
            return;
        }

        int tmp = endInfo.rewardGold;
        int num;
        // Digits go into slots leng down to 1. For 305, leng is 3: 5 goes to slot 3, 0 to slot 2
        // and 3 to slot 1. Positions use a width of 22 with x = -33 + 22i for slots 0 to 3, giving
        // -33, -11, 11 and 33, so the sign and digits are centred.
        for (int i = 0; i < leng; i++)
        {
            num = tmp % 10;
            if (endGoldNumDty.ContainsKey(endGoldNumContain + num))
            {
                endGoldNums[leng - i].sprite = endGoldNumDty[endGoldNumContain + num];
                endGoldNums[leng - i].enabled = true;
            }
            tmp /= 10;
        }

        float pgoldWidth = 22f;
        for (int i = 0; i < leng + 1; i++)
        {
            endGoldNums[i].GetComponent<RectTransform>().localPosition = new Vector3(-pgoldWidth / 2 * leng + pgoldWidth * i, 0, 0);
        }
        /*******************************************************/
    }

    public void HideEndPanel()
    {
        endPanel.SetActive(false);
        StopEndPanelClock();
    }

    #endregion

    #region timer

    public void DelayShowStartPanel(float time)
    {
        // gameStart is set immediately, but the panel appears only after the delay.
        GameLogic.GetInstance().gameStart = true;
        StartCoroutine(DalayShowStart(time));
    }

    public IEnumerator DalayShowStart(float time)
    {
        yield return new WaitForSeconds(time);
        ShowStartPanel(30);
        yield break;
    }


    /// <summary>
    /// Cuts a string to at most endIndex bytes in the GB2312 encoding and appends "...". In GB2312,
    /// ASCII characters take 1 byte and Chinese characters 2. For "ab中文" with endIndex 3, the
    /// running count goes 1, 2, 4; it passes 3 at i = 2, giving "ab...". With endIndex 4 it hits 4
    /// exactly, giving "ab中...". Null, empty or negative endIndex returns empty, and strings within
    /// the limit are returned unchanged.
    /// </summary>
    public static string GetSubString(string origStr, int endIndex)
    {
        if (origStr == null || origStr.Length == 0 || endIndex < 0)
        {
            return string.Empty;
        }

        string code = "gb2312";

        int length = Encoding.GetEncoding(code).GetByteCount(origStr);

        if (length > endIndex)
        {
            int count = 0;

            for (int i = 0; i < origStr.Length; i++)
            {
                int charLen = Encoding.GetEncoding(code).GetByteCount(new char[] { origStr[i] });
                count += charLen;
                if (count == endIndex)
                {
                    origStr = origStr.Substring(0, i + 1) + "...";
                    break;
                }
                else if (count > endIndex)
                {
                    // A character that would cross the limit is dropped entirely, so a 2-byte
                    // character is never split; endIndex 0 yields just "...".
                    origStr = origStr.Substring(0, i) + "...";
                    break;
                }
            }
        }
        return origStr;
    }

    public void StartRopeCowClock()
    {
        // Draws the full time before registering the timer, so the clock is correct before the
        // first tick arrives.
        SetRopeCowClockTime(cowRunTime);
        TimerManager.Register("RopeCowClock", cowRunTime, 1f, (time) =>
        {
            SetRopeCowClockTime(time);
            // Plays the time-up sound when the tick value reaches 3.
            if (time == 3)
            {
                AudioControl.GetInstance().PlayTimeUp();
            }
        }, () =>
        {
            // When the countdown ends, RopeControl is told that roping is no longer allowed.
            RopeControl.GetInstance().SetCannotRope();
            Debug.Log("RopeCowClock end callback !");
        });
    }

    public void SetRopeCowClockTime(int time)
    {
        // Same tens/units split and 0 to 99 range as SetMenuClockTime, drawn on the in-game clock.
        int n1 = time / 10;
        int n2 = time - 10 * n1;

        if (n1 >= 0 && n1 <= 9 && n2 >= 0 && n2 <= 9)
        {
            if (clockNumDty.ContainsKey(clockNumContain + n1) && clockNumDty.ContainsKey(clockNumContain + n2))
            {
                clockNum1Img.sprite = clockNumDty[clockNumContain + n1];
                clockNum2Img.sprite = clockNumDty[clockNumContain + n2];
            }
        }
    }

    public void StopRopeCowClock()
    {
        TimerManager.UnRegister("RopeCowClock");
    }


    /// <summary>
    /// Each panel timer is registered under its own name, so Stop methods and re-registration
    /// affect only that panel's countdown.
    /// </summary>
    public void StartRetryPanelClock(int totaltime)
    {
        SetRetyPanelClockTime(totaltime);
        TimerManager.Register("RetryPanelClock", totaltime, 1f, (time) =>
        {
            SetRetyPanelClockTime(time);
        }, () =>
        {
            // On timeout the retry panel closes and the offer is declined with
            // SendPayToGoOnGame(false); the pay panel's timeout below does the same.
            HideRetryBtnsPanel();
            GameLogic.GetInstance().SendPayToGoOnGame(false);
            Debug.Log("RetryPanelClock end callback !");
        });
    }

    private void SetRetyPanelClockTime(int time)
    {
        int n1 = time / 10;
        int n2 = time - 10 * n1;
        if (n1 >= 0 && n1 <= 9 && n2 >= 0 && n2 <= 9)
        {
            if (panelCNumDty.ContainsKey(panelCNumContain + n1) && panelCNumDty.ContainsKey(panelCNumContain + n2))
            {
                retryNum1Img.sprite = panelCNumDty[panelCNumContain + n1];
                retryNum2Img.sprite = panelCNumDty[panelCNumContain + n2];
            }
        }
    }

    public void StopRetryPanelClock()
    {
        TimerManager.UnRegister("RetryPanelClock");
    }

    public void StartPayPanelClock(int totaltime)
    {
        SetPayPanelClockTime(totaltime);
        TimerManager.Register("PayPanelClock", totaltime, 1f, (time) =>
        {
            SetPayPanelClockTime(time);
        }, () =>
        {
            HidePayBtnsPanel();
            GameLogic.GetInstance().SendPayToGoOnGame(false);
            Debug.Log("PayPanelClock end callback !");
        });
    }

    private void SetPayPanelClockTime(int time)
    {
        int n1 = time / 10;
        int n2 = time - 10 * n1;
        if (n1 >= 0 && n1 <= 9 && n2 >= 0 && n2 <= 9)
        {
            if (panelCNumDty.ContainsKey(panelCNumContain + n1) && panelCNumDty.ContainsKey(panelCNumContain + n2))
            {
                payNum1Img.sprite = panelCNumDty[panelCNumContain + n1];
                payNum2Img.sprite = panelCNumDty[panelCNumContain + n2];
            }
        }
    }

    public void StopPayPanelClock()
    {
        TimerManager.UnRegister("PayPanelClock");
    }

    public void StartChoicePanelClock(int totaltime)
    {
        SetChoicePanelClockTime(totaltime);
        TimerManager.Register("ChoicePanelClock", totaltime, 1f, (time) =>
        {
            SetChoicePanelClockTime(time);
        }, () =>
        {
            // Timing out on the choice panel declines to continue, through SendGoOnGame rather
            // than SendPayToGoOnGame.
            HideChoicePanel();
            GameLogic.GetInstance().SendGoOnGame(false);
            Debug.Log("ChoicePanelClock end callback !");
        });
    }

    private void SetChoicePanelClockTime(int time)
    {
        int n1 = time / 10;
        int n2 = time - 10 * n1;
        if (n1 >= 0 && n1 <= 9 && n2 >= 0 && n2 <= 9)
        {
            if (panelCNumDty.ContainsKey(panelCNumContain + n1) && panelCNumDty.ContainsKey(panelCNumContain + n2))
            {
                choiceNum1Img.sprite = panelCNumDty[panelCNumContain + n1];
                choiceNum2Img.sprite = panelCNumDty[panelCNumContain + n2];
            }
        }
    }

    public void StopChoicePanelClock()
    {
        TimerManager.UnRegister("ChoicePanelClock");
    }

    public void StartEndPanelClock(int totaltime, int type)
    {
        // type picks which end panel's digits to update: 0 for endPanel1, and any other value for
        // endPanel2, matching ShowEndPanel. The first frame always shows 30, while later ticks
        // show the timer's value.
        if (type == 0)
        {
            SetEndPanel1ClockTime(30);
        }
        else
        {
            SetEndPanel2ClockTime(30);
        }
        TimerManager.Register("EndPanelClock", totaltime, 1f, (time) =>
        {
            if (type == 0)
            {
                SetEndPanel1ClockTime(time);
            }
            else
            {
                SetEndPanel2ClockTime(time);
            }


        }, () =>
        {
            // On expiry, the end panel closes and the start panel appears 0.5 seconds later.
            // GameLogic is reset, and a 45-second menu countdown begins whose own expiry calls
            // ExitGame.
            HideEndPanel();
            DelayShowStartPanel(0.5f);
            GameLogic.GetInstance().Reset();
            GetInstance().StartStartPanelClock(45);
            Debug.Log("EndPanelClock end callback !");
        });
    }

    public void StopEndPanelClock()
    {
        TimerManager.UnRegister("EndPanelClock");
    }

    public void StartStartPanelClock(int totaltime)
    {
        SetMenuClockTime(totaltime);
        TimerManager.Register("StartPanelClock", totaltime, 1f, (time) =>
        {
            SetMenuClockTime(time);
        }, () =>
        {
            GameLogic.GetInstance().ExitGame();
            Debug.Log("StartPanelClock end callback !");
        });
    }

    public void StopStartPanelClock()
    {
        TimerManager.UnRegister("StartPanelClock");
        // Shows 00 after unregistering, so the menu clock does not freeze on its last value.
        SetMenuClockTime(0);
    }

    public void StopClock()
    {
        // Removes every registered timer, not only the named ones this class registers.
        TimerManager.ClearAllTimer();
    }

    private void SetEndPanel1ClockTime(int time)
    {
        int n1 = time / 10;
        int n2 = time - 10 * n1;
        if (n1 >= 0 && n1 <= 9 && n2 >= 0 && n2 <= 9)
        {
            if (panelCNumDty.ContainsKey(panelCNumContain + n1) && panelCNumDty.ContainsKey(panelCNumContain + n2))
            {
                endPanel11Img.sprite = panelCNumDty[panelCNumContain + n1];
                endPanel12Img.sprite = panelCNumDty[panelCNumContain + n2];
            }
        }
    }

    private void SetEndPanel2ClockTime(int time)
    {
        int n1 = time / 10;
        int n2 = time - 10 * n1;
        if (n1 >= 0 && n1 <= 9 && n2 >= 0 && n2 <= 9)
        {
            if (panelCNumDty.ContainsKey(panelCNumContain + n1) && panelCNumDty.ContainsKey(panelCNumContain + n2))
            {
                endPanel21Img.sprite = panelCNumDty[panelCNumContain + n1];
                endPanel22Img.sprite = panelCNumDty[panelCNumContain + n2];
            }
        }
    }

    /// <summary>
    /// Sizes each tip bubble to 39 plus 13 per character of its number, at a fixed height of 35.
    /// For example, 500 gives a width of 39 + 3 × 13 = 78.
    /// </summary>
    public void SetTipMsgGoldText(int num1, int num2)
    {
        Debug.Log("num1:" + num1 + " num2:" + num2);
        tipMsgGold4Text.text = num1.ToString();
        tipMsgGold6Text.text = num2.ToString();
        int lengnum1 = num1.ToString().Length;
        int lengnum2 = num2.ToString().Length;
        float unitlong = 13;

        Vector2 size1 = new Vector2(39 + lengnum1 * unitlong, 35);
        Vector2 size2 = new Vector2(39 + lengnum2 * unitlong, 35);

        tipMsgGold4.GetComponent<RectTransform>().sizeDelta = size1;
        tipMsgGold6.GetComponent<RectTransform>().sizeDelta = size2;
    }

    public void ShowTipMsgGold4()
    {
        tipMsgGold4.SetActive(true);
    }

    public void HideTipMsgGold4()
    {
        tipMsgGold4.SetActive(false);
    }

    public void ShowTipMsgGold6()
    {
        tipMsgGold6.SetActive(true);
    }

    public void HideTipMsgGold6()
    {
        tipMsgGold6.SetActive(false);
    }

    #endregion

}
