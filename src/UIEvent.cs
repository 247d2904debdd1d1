/*
 * A Unity component that wires the game's UI buttons, dropdowns and sliders to one click handler,
 * one hover pair and one value-changed handler, each of which branches on which control raised the
 * event. Start looks up the child controls, registers those handlers, hides the settings panel and
 * schedules CheckPlayerSet to restore saved settings after WaitCheckTime seconds. User choices are
 * stored in PlayerPrefs under keys that begin with proName. Other scripts reach the component
 * through the static GetInstance. The minimise button calls the Windows user32 ShowWindow API on
 * the active window, and screenshots are written as PNG files to the desktop.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIEvent : MonoBehaviour
{
    private static UIEvent _instance;
    /// <summary>
    /// Values passed as the nCmdShow argument of the Windows ShowWindow call; this class uses only
    /// SW_SHOWMINIMIZED.
    /// </summary>
    public enum EU_Window_ID
    {
        SW_SHOWNORMAL = 1,
        SW_SHOWMINIMIZED = 2,
        SW_SHOWMAXIMIZED = 3,
        SW_SHOW = 5,
        SW_SHOWDEFAULT = 6,
        SW_RESTORE = 9
    }

    /// <summary>
    /// These imports resolve only where user32.dll exists, so the minimise button works only on
    /// Windows.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);
    [DllImport("user32.dll")]
    protected static extern IntPtr GetActiveWindow();

    /// <summary>
    /// 等待一段时间后检查用户配置
    /// </summary>
    public float WaitCheckTime = 1.0f; 
    public GameObject setPanel;
    /// <summary>
    /// 声效面板
    /// </summary>
    public GameObject panelVoice;
    /// <summary>
    /// 显示面板
    /// </summary>
    public GameObject panelView;

    /// <summary>
    /// Name of the settings tab shown last, either panelView.name or panelVoice.name. It starts
    /// empty, so the first time the panel opens it shows the view tab.
    /// </summary>
    private string lastActivePanel = string.Empty;
    
    private Image btnSetViewImg;
    private Image btnSetVoiceImg;

    private Button btnSetView;
    private Button btnSetVoice;
    private Button btnSetConfirm;
    private Button btnSetClose;

    private GameObject panelSetView;
    private GameObject panelSetVoice;

    /// <summary>
    /// 分辨率
    /// </summary>
    private Dropdown resolution;
    /// <summary>
    /// 画质
    /// </summary>
    private Dropdown quality;
    /// <summary>
    /// 分辨率的文字
    /// </summary>
    public GameObject resolutionText; 

    private Slider sliderBgm;
    private Slider sliderSoundEffect;

    /// <summary>
    /// UI右上角的按钮
    /// </summary>
    public GameObject setBtnsPanel;

    private Button btnCloseVol;
    private Button btnClose;
    private Button btnMin;
    private Button btnOpenVol;
    private Button btnSet;
    private Button btnScreenShot;
   
    /// <summary>
    /// Hover tips made from this prefab are cached in tipsKV under the button's GameObject name, so
    /// two buttons with the same name would share one tip.
    /// </summary>
    public GameObject tipsPrefab;
    //提示内容框
    public GameObject tipMsg;
    //鼠标在按钮上停留时显示的文字
    private Dictionary<string, GameObject> tipsKV = new Dictionary<string, GameObject>();

    /// <summary>
    /// Index 1 is the sprite for the selected settings tab and index 0 for the unselected one, as
    /// ShowViewOrVoice uses them; each array needs at least two entries.
    /// </summary>
    public Sprite[] sprBtnSetView = new Sprite[2];
    public Sprite[] sprBtnSetVoice = new Sprite[2];

    /// <summary>
    /// Prefix for every PlayerPrefs key written here and for screenshot file names.
    /// </summary>
    private string proName = "TaoNiu";

    EventTriggerListener lis = null;
    //人物信息
    public Button personInfoUp, personInfoDown,arrow4Button,arrow6Button;

    /// <summary>
    /// True while the settings panel is open; set by ActiveSetPanel and cleared by CloseSetPanel.
    /// </summary>
    [HideInInspector]
    public bool isSetting=false;

    /// <summary>
    /// 开始界面按钮
    /// </summary>
    public Button btnMenuStart, btnMenuHelp;
    /// <summary>
    /// 钱不够选择界面
    /// </summary>
    public Button btnChoiceGoOn, btnChoiceGiveUp;
    /// <summary>
    /// 对话框
    /// </summary>
    public Button btnRetryGoOn, btnRetryGiveUp;
    /// <summary>
    /// 对话2
    /// </summary>
    public Button btnPayGoOn, btnPayGiveUp;
    /// <summary>
    /// 结束界面
    /// </summary>
    public Button btnEndSure1, btnEndRetry, btnEndSure2;

    /// <summary>
    /// Public and not assigned in this class; the pay handler compares it with the player's gold.
    /// </summary>
    [HideInInspector]
    public long goldcount;

    /// <summary>
    /// Returns null until Awake has run on the component.
    /// </summary>
    public static UIEvent GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Runs before any Start in the scene, so other scripts can call GetInstance from their own
    /// Start.
    /// </summary>
    void Awake()
    {
        _instance = this.gameObject.GetComponent<UIEvent>();
    }

    void Start()
    {
        //右上角按钮

        btnCloseVol = setBtnsPanel.transform.FindChild("btnCloseVol").GetComponent<Button>();
        // The same lis variable is reused for every control; each listener gets its handlers by
        // assignment.
        lis = EventTriggerListener.Get(btnCloseVol.gameObject);
        lis.onClick = this.OnButtonClick;
        lis.onEnter = this.OnButtonEnter;
        lis.onExit = this.OnButtonExit;

        btnClose = setBtnsPanel.transform.FindChild("btnClose").GetComponent<Button>();
        lis = EventTriggerListener.Get(btnClose.gameObject);
        lis.onClick = this.OnButtonClick;
        lis.onEnter = this.OnButtonEnter;
        lis.onExit = this.OnButtonExit;

        btnMin = setBtnsPanel.transform.FindChild("btnMin").GetComponent<Button>();
        lis = EventTriggerListener.Get(btnMin.gameObject);
        lis.onClick = this.OnButtonClick;
        lis.onEnter = this.OnButtonEnter;
        lis.onExit = this.OnButtonExit;

        btnOpenVol = setBtnsPanel.transform.FindChild("btnOpenVol").GetComponent<Button>();
        lis = EventTriggerListener.Get(btnOpenVol.gameObject);
        lis.onClick = this.OnButtonClick;
        lis.onEnter = this.OnButtonEnter;
        lis.onExit = this.OnButtonExit;

        btnSet = setBtnsPanel.transform.FindChild("btnSet").GetComponent<Button>();
        lis = EventTriggerListener.Get(btnSet.gameObject);
        lis.onClick = this.OnButtonClick;
        lis.onEnter = this.OnButtonEnter;
        lis.onExit = this.OnButtonExit;


        btnScreenShot = setBtnsPanel.transform.FindChild("btnScreenShot").GetComponent<Button>();
        lis = EventTriggerListener.Get(btnScreenShot.gameObject);
        lis.onClick = this.OnButtonClick;
        lis.onEnter = this.OnButtonEnter;
        lis.onExit = this.OnButtonExit;

        //设置面板
        btnSetView = setPanel.transform.FindChild("btnSetView").GetComponent<Button>();
        // The settings-panel buttons get only a click handler, so they show no hover tips.
        lis = EventTriggerListener.Get(btnSetView.gameObject);
        lis.onClick = this.OnButtonClick;


        btnSetVoice = setPanel.transform.FindChild("btnSetVoice").GetComponent<Button>();
        lis = EventTriggerListener.Get(btnSetVoice.gameObject);
        lis.onClick = this.OnButtonClick;


        btnSetConfirm = setPanel.transform.FindChild("btnSetConfirm").GetComponent<Button>();
        lis = EventTriggerListener.Get(btnSetConfirm.gameObject);
        lis.onClick = this.OnButtonClick;


        btnSetClose = setPanel.transform.FindChild("btnSetClose").GetComponent<Button>();
        lis = EventTriggerListener.Get(btnSetClose.gameObject);
        lis.onClick = this.OnButtonClick;


        panelSetView = setPanel.transform.FindChild("panelSetView").gameObject;
        panelSetVoice =setPanel.transform.FindChild("panelSetVoice").gameObject;

        btnSetViewImg = setPanel.transform.FindChild("btnSetView").GetComponent<Image>();
        btnSetVoiceImg = setPanel.transform.FindChild("btnSetVoice").GetComponent<Image>();

        resolution = panelSetView.transform.FindChild("Resolution").gameObject.GetComponent<Dropdown>();
        // The lambda ignores the new value and passes the control's GameObject, so OnValueChanged
        // can tell which control fired by comparing objects and then reads the value itself.
        resolution.onValueChanged.AddListener(b =>{ OnValueChanged(resolution.gameObject); });
        quality = panelSetView.transform.FindChild("Quality").gameObject.GetComponent<Dropdown>();
        quality.onValueChanged.AddListener(b => { OnValueChanged(quality.gameObject); });
        
        sliderBgm = panelSetVoice.transform.FindChild("SliderBgm").gameObject.GetComponent<Slider>();
        sliderBgm.onValueChanged.AddListener(b =>{ OnValueChanged(sliderBgm.gameObject); });
        sliderSoundEffect = panelSetVoice.transform.FindChild("SliderSoundEffect").gameObject.GetComponent<Slider>();
        sliderSoundEffect.onValueChanged.AddListener(b => { OnValueChanged(sliderSoundEffect.gameObject); });

        //画面最左边
        lis = EventTriggerListener.Get(btnMenuStart.gameObject);
        // The fixed-panel buttons come from Inspector fields rather than FindChild, so all of them
        // must be assigned or Start throws before the later registrations.
        lis.onClick = this.OnButtonClick;
        lis = EventTriggerListener.Get(btnMenuHelp.gameObject);
        lis.onClick = this.OnButtonClick;

        //金币不够
        lis = EventTriggerListener.Get(btnChoiceGoOn.gameObject);
        lis.onClick = this.OnButtonClick;
        lis = EventTriggerListener.Get(btnChoiceGiveUp.gameObject);
        lis.onClick = this.OnButtonClick;

        //结束界面
        lis = EventTriggerListener.Get(btnEndSure1.gameObject);
        lis.onClick = this.OnButtonClick;

        lis = EventTriggerListener.Get(btnEndSure2.gameObject);
        lis.onClick = this.OnButtonClick;

        lis = EventTriggerListener.Get(btnEndRetry.gameObject);
        lis.onClick = this.OnButtonClick;

        //Retry
        lis = EventTriggerListener.Get(btnRetryGoOn.gameObject);
        lis.onClick = this.OnButtonClick;
        lis = EventTriggerListener.Get(btnRetryGiveUp.gameObject);
        lis.onClick = this.OnButtonClick;

        //Pay
        lis = EventTriggerListener.Get(btnPayGoOn.gameObject);
        lis.onClick = this.OnButtonClick;
        lis = EventTriggerListener.Get(btnPayGiveUp.gameObject);
        lis.onClick = this.OnButtonClick;

        //人物信息展开收起
        lis = EventTriggerListener.Get(personInfoUp.gameObject);
        lis.onClick = this.OnButtonClick;

        lis = EventTriggerListener.Get(personInfoDown.gameObject);
        lis.onClick = this.OnButtonClick;


        //4倍数的提示
        lis = EventTriggerListener.Get(arrow4Button.gameObject);
        lis.onEnter = this.OnButtonEnter;
        lis.onExit = this.OnButtonExit;

        //6倍数的提示
       lis = EventTriggerListener.Get(arrow6Button.gameObject);
        // The two arrow buttons get only hover handlers; OnButtonEnter and OnButtonExit route them
        // to UIControl instead of a cached tip.
        lis.onEnter = this.OnButtonEnter;
        lis.onExit = this.OnButtonExit;

        // Both volume buttons stay visible until CheckPlayerSet runs and picks one from the saved
        // sound flag.
        btnCloseVol.gameObject.SetActive(false);
        // Invoke calls by method name after WaitCheckTime seconds, one second by default. All
        // lookups above must be finished first, because CheckPlayerSet uses the dropdowns, sliders
        // and volume buttons.
        Invoke("CheckPlayerSet", WaitCheckTime);

        CloseSetPanel();
        
    }

	void Update () {
	
	}

    void OnDestroy()
    {
        tipsKV.Clear();
    }

    public void UpdateClock(int time)
    {

    }

    /// <summary>
    /// 按钮点击
    /// </summary>
    void OnButtonClick(GameObject btnObj)
    {
        // Clicking hides the button's cached hover tip, so it does not stay on screen after the
        // click.
        if (tipsKV.ContainsKey(btnObj.name))
        {
            tipsKV[btnObj.name].SetActive(false);
        }

        // The branches compare object references, and the first match wins.
        if (btnObj == btnCloseVol.gameObject)
        {
            btnCloseVol.gameObject.SetActive(false);
            btnOpenVol.gameObject.SetActive(true);
            // btnCloseVol is the button shown while muted, so clicking it unmutes and stores 1 for
            // the sound flag that CheckPlayerSet reads.
            AudioControl.GetInstance().SetMute(false);
            PlayerPrefs.SetInt(proName + "isSound", 1);
        }
        else if (btnObj == btnClose.gameObject)
        {
            GameLogic.GetInstance().ExitGame();
        }
        else if (btnObj == btnMin.gameObject)
        {
            // Minimises whichever window is active when the click is handled.
            ShowWindow(GetActiveWindow(), (int)EU_Window_ID.SW_SHOWMINIMIZED);
        }
        else if (btnObj == btnOpenVol.gameObject)
        {
            btnOpenVol.gameObject.SetActive(false);
            btnCloseVol.gameObject.SetActive(true);
            // Clicking the shown "sound on" button mutes and stores 0 for the sound flag.
            AudioControl.GetInstance().SetMute(true);
            PlayerPrefs.SetInt(proName + "isSound", 0);
           
        }
        else if (btnObj == btnSet.gameObject)
        {
            ActiveSetPanel();
        }
        else if (btnObj == btnScreenShot.gameObject)
        {
            // Runs as a coroutine because the capture has to wait for the end of the frame.
            StartCoroutine(CaptureScreen());
        }

        else if (btnObj == btnSetView.gameObject)
        {
            ShowViewOrVoice(false);
        }
        else if (btnObj == btnSetVoice.gameObject)
        {
            ShowViewOrVoice(true);
        }
        //声音和画面设置面板
        else if (btnObj == btnSetConfirm.gameObject)
        {
            SaveUserCfg();
        }
        else if (btnObj == btnSetClose.gameObject)
        {
            CloseSetPanel();
        }
        //游戏开始界面按钮：比赛和帮助
        else if (btnObj == btnMenuStart.gameObject)
        {
            // If GameState.isComplete is false, the start panel stays visible and only the tip
            // message is shown.
            if (!GameState.isComplete)
            {
                SetTipsMsg("资源丢失，请重新安装");
                return;
            }
            UIControl.GetInstance().HideStartPanel();
            GameLogic.GetInstance().GameReady();
        }
        else if (btnObj == btnMenuHelp.gameObject)
        {
            UIControl.GetInstance().HideStartPanel();
            UIControl.GetInstance().HideCowListArrow();
            UIControl.GetInstance().ShowInstructions();
            
        }
        else if (btnObj == btnChoiceGoOn.gameObject)
        {
            UIControl.GetInstance().HideChoicePanel();
            GameLogic.GetInstance().SendGoOnGame(true);
        }
        else if (btnObj == btnChoiceGiveUp.gameObject)
        {
            UIControl.GetInstance().HideChoicePanel();
            GameLogic.GetInstance().SendGoOnGame(false);
        }
        //结束界面三个按钮
        else if (btnObj == btnEndSure1.gameObject || btnObj == btnEndSure2.gameObject)
        {
            UIControl.GetInstance().HideEndPanel();
            UIControl.GetInstance().DelayShowStartPanel(0.5f);
            // Passes 45 to the start-panel clock after scheduling the panel to appear in 0.5
            // seconds.
            UIControl.GetInstance().StartStartPanelClock(45);
            GameLogic.GetInstance().Reset();
        }
        else if (btnObj == btnEndRetry.gameObject)
        {
            UIControl.GetInstance().HideEndPanel();
            GameLogic.GetInstance().Reset();
            GameLogic.GetInstance().GameReady();
            
        }
        else if (btnObj == btnPayGoOn.gameObject)
        {
            UIControl.GetInstance().HidePayBtnsPanel();
            GameLogic.GetInstance().SendPayToGoOnGame(true);
            // The shortfall check runs after the pay request has already been sent. The tip is
            // only a message, and HideCowList5 runs in both cases.
            if (GameLogic.currentUser.lGameGold < goldcount)
            {
                SetTipsMsg("金币不足！！！");
            }
            UIControl.GetInstance().HideCowList5();

        }
        else if (btnObj == btnPayGiveUp.gameObject)
        {
            UIControl.GetInstance().HidePayBtnsPanel();
            GameLogic.GetInstance().SendPayToGoOnGame(false);
        }
        else if (btnObj == btnRetryGoOn.gameObject)
        {
            // "Go on" in the retry dialog sends nothing itself; it swaps in the pay dialog, whose
            // buttons send the request.
            UIControl.GetInstance().HideRetryBtnsPanel();
            UIControl.GetInstance().ShowPayBtnsPanel();
        }
        else if (btnObj == btnRetryGiveUp.gameObject)
        {
            // Giving up in the retry dialog sends the same request as giving up in the pay dialog.
            UIControl.GetInstance().HideRetryBtnsPanel();
            GameLogic.GetInstance().SendPayToGoOnGame(false);
        }
        else if (btnObj == personInfoUp.gameObject)
        {
            UIControl.GetInstance().HidePersonInfo();
        }
        else if (btnObj == personInfoDown.gameObject)
        {
            UIControl.GetInstance().ShowPersonInfo();
        }   
    }

    /// <summary>
    /// Shows a hover tip for the button. The tip is created on the first hover and reused from
    /// tipsKV after that.
    /// </summary>
    void OnButtonEnter(GameObject btnObj)
    {
        GameObject tips;

        if (tipsKV.ContainsKey(btnObj.name))
        {
            tips = tipsKV[btnObj.name];
            tips.SetActive(true);
            return;
        }

        // The tip sits 10 units left of and 30 below the button in the parent's local space; a
        // button at (200, 100) gets its tip at (190, 70).
        Vector3 pos = btnObj.transform.localPosition;
        pos.x -= 10;
        pos.y -= 30;
        tips = Instantiate(tipsPrefab, pos, btnObj.transform.rotation) as GameObject;

        // Setting transform.parent keeps the world position, so the local position is applied
        // again afterwards.
        tips.transform.parent = btnObj.transform.parent;
        tips.transform.localPosition = pos;

        // The prefab's scale is copied again after reparenting so the tip keeps the prefab's size
        // under the new parent.
        tips.transform.localScale = tipsPrefab.transform.localScale;

        if (btnObj == btnCloseVol.gameObject)
        {
            tips.SetActive(true);
            tips.transform.FindChild("Text").GetComponent<Text>().text = "静音";
            tipsKV.Add(btnObj.name, tips);
        }
        else if (btnObj == btnClose.gameObject)
        {
            tips.SetActive(true);
            tips.transform.FindChild("Text").GetComponent<Text>().text = "退出";
            tipsKV.Add(btnObj.name, tips);
        }
        else if (btnObj == btnMin.gameObject)
        {
            tips.SetActive(true);
            tips.transform.FindChild("Text").GetComponent<Text>().text = "最小化";
            tipsKV.Add(btnObj.name, tips);
        }
        else if (btnObj == btnOpenVol.gameObject)
        {
            tips.SetActive(true);
            tips.transform.FindChild("Text").GetComponent<Text>().text = "音乐";
            tipsKV.Add(btnObj.name, tips);
        }
        else if (btnObj == btnSet.gameObject)
        {
            tips.SetActive(true);
            tips.transform.FindChild("Text").GetComponent<Text>().text = "设置";
            tipsKV.Add(btnObj.name, tips);
        }
        else if (btnObj == btnScreenShot.gameObject)
        {
            tips.SetActive(true);
            tips.transform.FindChild("Text").GetComponent<Text>().text = "截屏";
            tipsKV.Add(btnObj.name, tips);
        }

        else if (btnObj == arrow4Button.gameObject)
        {
            // The arrows use UIControl's messages instead, so the new instance is discarded and
            // nothing is cached. As a result a tip is created and destroyed on every hover over
            // these two.
            Destroy(tips);
            UIControl.GetInstance().ShowTipMsgGold4();
        }
        else if (btnObj == arrow6Button.gameObject)
        {
            Destroy(tips);
            UIControl.GetInstance().ShowTipMsgGold6();
        }
    }

    void OnButtonExit(GameObject btnObj)
    {
        // For cached tips the method returns here, so the arrow branches run only for objects with
        // no cached tip.
        if (tipsKV.ContainsKey(btnObj.name))
        {
            GameObject tips = tipsKV[btnObj.name];
            tips.SetActive(false);
            return;
        }
        
        else if (btnObj == arrow4Button.gameObject)
        {
            UIControl.GetInstance().HideTipMsgGold4();
        }
        else if (btnObj == arrow6Button.gameObject)
        {
            UIControl.GetInstance().HideTipMsgGold6();
        }
    }

    /// <summary>
    /// 截屏
    /// </summary>
    private IEnumerator CaptureScreen()
    {
        // The texture matches the screen size at the moment of the click. RGB24 stores no alpha
        // channel.
        int width = Screen.width;
        int height = Screen.height;
        Texture2D cutImage = new Texture2D(width, height, TextureFormat.RGB24, false);
        Rect rect = new Rect(0, 0, width, height);
        // ReadPixels copies from the active render target, so it waits until the frame has been
        // fully drawn.
        yield return new WaitForEndOfFrame();
        // ReadPixels fills only the CPU-side copy; Apply then uploads it.
        cutImage.ReadPixels(rect, 0, 0);
        cutImage.Apply();
        // Yielding an object Unity does not recognise resumes the coroutine on the next frame.
        yield return cutImage;

        byte[] byts = cutImage.EncodeToPNG();

        // The PNG bytes are taken from the texture before it is destroyed below.
        string toPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

        // HH is a 24-hour clock. Two shots taken in the same second get the same file name, and
        // WriteAllBytes overwrites the existing file.
        string name = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
        // The name is proName followed by the timestamp. The time uses underscores because Windows
        // file names cannot contain colons.
        name = proName + name;
        toPath = toPath + "/" + name + ".png";

        // A failed write throws inside the coroutine, so the confirmation tip below is not shown.
        File.WriteAllBytes(toPath, byts);

        //销毁这张iamge,因为保存到本地已经完成后则可以销毁当前image了
        Destroy(cutImage);
        SetTipsMsg("截图已保存至桌面");
    }

    public void SetTipsMsg(string msg)
    {
        tipMsg.transform.FindChild("Text").GetComponent<Text>().text = msg;
        tipMsg.SetActive(true);
        // A new message stops the earlier timer, so each message stays its full 3 seconds.
        StopCoroutine("Hide");
        // StopCoroutine with a string stops only coroutines started with that same string, which
        // is why both calls use the name "Hide".
        StartCoroutine("Hide");
    }

    /// <summary>
    /// Hides the shared tip box three seconds after the last SetTipsMsg call.
    /// </summary>
    public IEnumerator Hide()
    {
        yield return new WaitForSeconds(3);

        tipMsg.SetActive(false);
    }
    /// <summary>
    /// 打开设置界面，默认显示上次的设置
    /// </summary>
    public void ActiveSetPanel() {

        // Opening an already open panel changes nothing, so the tab shown stays as it is.
        if (!setPanel.activeSelf)
        {
            setPanel.SetActive(true);
            isSetting = true;
            // Reopens the tab used last. It relies on panelVoice and panelView having different
            // names.
            ShowViewOrVoice(lastActivePanel.Equals(panelVoice.name));
        }
    }
    /// <summary>
    /// Also called at the end of Start and by SaveUserCfg; unlike SaveUserCfg, it stores nothing.
    /// </summary>
    public void CloseSetPanel()
    {
        setPanel.SetActive(false);
        isSetting = false;
    }

    /// <summary>
    /// true shows the voice tab and false the view tab. The shown tab's name is recorded for
    /// ActiveSetPanel, and the tab buttons are given their selected or unselected sprites.
    /// </summary>
    private void ShowViewOrVoice(bool flag)
    {
        if (flag)
        {
            lastActivePanel = panelVoice.name;
            panelVoice.SetActive(true);
            panelView.SetActive(false);
            btnSetViewImg.sprite = sprBtnSetView[0];
            btnSetVoiceImg.sprite = sprBtnSetVoice[1];
        }
        else
        {
            lastActivePanel = panelView.name;
            panelVoice.SetActive(false);
            panelView.SetActive(true);
            btnSetViewImg.sprite = sprBtnSetView[1];
            btnSetVoiceImg.sprite = sprBtnSetVoice[0];
        }
    }

    /// <summary>
    /// Settings are applied as soon as a control changes. Resolution and quality are also stored at
    /// once, but slider volumes are stored only by SaveUserCfg, so closing without confirming keeps
    /// the volume for this session only.
    /// </summary>
    void OnValueChanged(GameObject obj)
    {
        if (obj == resolution.gameObject)
        {
            string tt = resolution.options[resolution.value].text;
            // Options are matched by their exact text, so a dropdown entry with any other text
            // does nothing.
            if (tt.Equals("1024x728"))
            {
                SetSceneSize(1024, 728);
            }
            //显示不全
            else if (tt.Equals("1105x850"))
            {
                // The last entry of Screen.resolutions is treated as the largest mode. The larger
                // size is applied only if that mode is strictly bigger in both directions;
                // otherwise nothing changes and nothing is saved.
                int tmp = Screen.resolutions.Length;
                Resolution max = Screen.resolutions[tmp - 1];
                if (max.height > 850 && max.width > 1105)
                {
                    SetSceneSize(1105, 850);
                }
            }
            //显示不全
            else if (tt.Equals("1300x1000"))
            {
                int tmp = Screen.resolutions.Length;
                Resolution max = Screen.resolutions[tmp - 1];
                // With a largest mode of 1920x1080 both tests pass; with 1280x1024 the width test
                // fails, so 1300x1000 is not applied.
                if (max.height > 1000 && max.width > 1300)
                {
                    SetSceneSize(1300, 1000);
                }
            }
        }
        else if (obj == quality.gameObject)
        {
            // Only the option texts 普通 and 极佳 are handled; they map to quality levels 2 and 4.
            string tt = quality.options[quality.value].text;
            if (tt.Equals("普通"))
            {
                QualitySettings.SetQualityLevel(2);
                PlayerPrefs.SetInt(proName + "Quality", 2);
                ShowLevelName(2);
            }
            else if (tt.Equals("极佳"))
            {
                QualitySettings.SetQualityLevel(4);
                PlayerPrefs.SetInt(proName + "Quality", 4);
                ShowLevelName(4);
            }
        }
        else if (obj == sliderBgm.gameObject)
        {
            // The volume is applied live through AudioControl but not saved here.
            float volume = sliderBgm.value;
            AudioControl.GetInstance().SetBgmVolume(volume);
        }
        else if (obj == sliderSoundEffect.gameObject)
        {
            float volume = sliderSoundEffect.value;
            AudioControl.GetInstance().SetEffectVolume(volume);
        }
    }

    /// <summary>
    /// Applies the size in windowed mode and stores it, so CheckPlayerSet can restore it on the
    /// next launch.
    /// </summary>
    public void SetSceneSize(int width, int height)
    {
        Screen.SetResolution(width, height, false);
        PlayerPrefs.SetInt(proName + "Width", width);
        PlayerPrefs.SetInt(proName + "Height", height);
    }
    

    /// <summary>
    /// Stores both slider values for CheckPlayerSet and closes the panel. Resolution and quality
    /// were already stored when they changed.
    /// </summary>
    private void SaveUserCfg()
    {
        float volume = sliderBgm.value;
        PlayerPrefs.SetFloat(proName + "music", volume);
        volume = sliderSoundEffect.value;
        PlayerPrefs.SetFloat(proName + "effect", volume);
        
        CloseSetPanel();
    }

    /// <summary>
    /// 检查用户配置
    /// </summary>
    public void CheckPlayerSet()
    {
        //分辨率
        if (PlayerPrefs.HasKey(proName + "Width") && PlayerPrefs.HasKey(proName + "Height"))
        {
            // The stored size is used only if a dropdown option, after trimming, reads exactly
            // width + "x" + height.
            int width = PlayerPrefs.GetInt(proName + "Width");
            int height = PlayerPrefs.GetInt(proName + "Height");
            int i = 0;
            for (i = 0; i < resolution.options.Count;i++ )
            {
                if (resolution.options[i].text.Trim().Equals(width + "x" + height))
                {
                    SetSceneSize(width, height);
                    // Setting the dropdown value can also fire the onValueChanged listener
                    // registered in Start.
                    resolution.value = i;
                    resolutionText.GetComponent<Text>().text = width + "x" + height;
                    break;
                }
            }
            // Reaching the end of the loop means no option matched, so the stored size is replaced
            // by the default, option 0.
            if (i >= resolution.options.Count)
            {
                SetSceneSize(1024, 728);
                resolution.value = 0;
                resolutionText.GetComponent<Text>().text = "1024x728";
            }
        }
        else
        {
            // With no stored size, such as on first launch, the default is applied and stored
            // through SetSceneSize.
            SetSceneSize(1024, 728);
            resolution.value = 0;
            resolutionText.GetComponent<Text>().text = "1024x728";
        }
        //声音开关
        if (PlayerPrefs.HasKey(proName + "isSound") && PlayerPrefs.GetInt(proName + "isSound") == 0)
        {
            // A stored 0 means muted; any other stored value, or none at all, leaves sound on, as
            // in the two branches below.
            btnCloseVol.gameObject.SetActive(true);
            btnOpenVol.gameObject.SetActive(false);
            AudioControl.GetInstance().SetMute(true);
        }
        else if (PlayerPrefs.HasKey(proName + "isSound") && PlayerPrefs.GetInt(proName + "isSound") != 0)
        {
            
            btnCloseVol.gameObject.SetActive(false);
            btnOpenVol.gameObject.SetActive(true);
            AudioControl.GetInstance().SetMute(false);
        }
        else if (!PlayerPrefs.HasKey(proName + "isSound"))
        {
            btnCloseVol.gameObject.SetActive(false);
            btnOpenVol.gameObject.SetActive(true);
            AudioControl.GetInstance().SetMute(false);
        }
        
        //画质
        if (PlayerPrefs.HasKey(proName + "Quality"))
        {
            // Any stored integer is passed to SetQualityLevel. Only 2 and 4 are ever written here.
            int value = PlayerPrefs.GetInt(proName + "Quality");
            QualitySettings.SetQualityLevel(value);
            ShowLevelName(value);
        }

        //音乐和音效大小
        if (PlayerPrefs.HasKey(proName + "music"))
        {
            // Assigning a slider value can fire its onValueChanged listener, which applies the
            // volume through AudioControl.
            sliderBgm.value = PlayerPrefs.GetFloat(proName + "music");
        }
        if (PlayerPrefs.HasKey(proName + "effect"))
        {
            sliderSoundEffect.value = PlayerPrefs.GetFloat(proName + "effect");
        }
    }

    /// <summary>
    /// 画质显示
    /// </summary>
    public void ShowLevelName(int level)
    {
        
        // Maps a quality level to a dropdown index: 2 gives index 0 and any other level gives
        // index 1, so a stored 4, or a 3, selects index 1.
        if (level == 2)
        {
            quality.value = 0;
        }
        else
        {
            quality.value = 1;
        }
    }
}
