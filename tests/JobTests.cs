// One test per thing the game does, through the scenes as the start program builds them.
using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>
/// The tests share static game state, and the assembly turns off parallel runs. Each test starts
/// from Game.Start or Round, which reset the engine, the prefs file and the kernel output file
/// first.
/// </summary>
public class JobTests
{
    static Animator Ani(GameObject go) { return go.GetComponent<Animator>(); }
    static string Tip() { return Events.tipMsg.transform.FindChild("Text").GetComponent<Text>().text; }

    [Fact]
    public void LoadingBarFollowsTimeThenTheLevelLoads()
    {
        // Start runs one 0.025 s frame and Step(0.475) runs 19 more, so 0.5 s have passed when the
        // fill is checked to two decimals.
        Start(scene: "Loading");
        Step(0.475f);
        Loading loading = Get<Loading>("Loading");
        Assert.Equal(0.5f, loading.loadingpic.fillAmount, 2);
        Assert.Equal(0f, loading.loadingcow.transform.position.x, 1);
        Step(1);
        Assert.Null(GameObject.Find("Loading"));
        Assert.NotNull(UI);
    }

    [Fact]
    public void PlatformLinkInitsTheKernelWithTheSavedKeyAndReportsTheStart()
    {
        string prefs = Path.Combine(Dir, "key.prefs");
        PlayerPrefs.path = prefs;
        PlayerPrefs.SetString("KeyValue", " K2 ");
        // Cleared first so that the NotNull check below shows this start set the callback, not an
        // earlier test.
        OpenInterface.deg_GameMsg = null;
        Start(prefs: prefs);
        Assert.Equal(40, Application.targetFrameRate);
        Assert.NotEqual(IntPtr.Zero, OpenInterface._GameHandlePtr);
        // The saved key is " K2 " while the expected line has plain K2, so the key is expected
        // trimmed. Game.Start keeps this key because it writes KEY only when no key is saved.
        Assert.Equal("kernel: InitClientKernel K2\nkernel: SendNullData sub=1\n", Sent);
        Assert.NotNull(OpenInterface.deg_GameMsg);
        Assert.NotNull(OpenInterface.deg_CloseClient);
    }

    [Fact]
    public void TexturePackSortsSpritesByPrefixAndAMissingFolderMarksTheGameIncomplete()
    {
        // Only these two tables are emptied, so their Contains checks show that this start filled
        // them; the other tables may still hold entries from earlier tests.
        UIControl.userHeadDty.Clear();
        CowControl.cowShadowDty.Clear();
        Start();
        Step(0.1f);
        Assert.Contains("clocknum_9", UIControl.clockNumDty.Keys);
        Assert.Contains("endgoldnum_+", UIControl.endGoldNumDty.Keys);
        Assert.Contains("userhead_13", UIControl.userHeadDty.Keys);
        Assert.Contains("bg_3", BgControl.groundsDty.Keys);
        Assert.Contains("shadow_hold", CowControl.cowShadowDty.Keys);
        Assert.DoesNotContain("cowhead_1", UIControl.ropeNumDty.Keys);
        Assert.True(GameState.isComplete);
        // A folder that does not exist clears isComplete, which Game.Start had set to true.
        ResLoadControl.GetInstance().LoadAllTexture(Path.Combine(Dir, "missing") + "/");
        Assert.False(GameState.isComplete);
    }

    [Fact]
    public void StartMenuShowsAndItsCountdownEndsTheGame()
    {
        Start();
        Do("scene free 250 600", "wait 1.3");
        Assert.True(UI.menuBtnsPanel.activeSelf);
        Assert.Equal("menu", Played(AudioControl.GetInstance().audioBgm));
        Assert.NotNull(GameObject.Find("boarda6"));
        Assert.True(UI.cowListArrow4.activeSelf && UI.cowListArrow6.activeSelf);
        Assert.Equal("250", UI.tipMsgGold4Text.text);
        Assert.Equal("600", UI.tipMsgGold6Text.text);
        Assert.Equal("clocknum_4", Shown(UI.menuNum1Img));
        Assert.Equal("clocknum_4", Shown(UI.menuNum2Img));
        // The two steps bracket the moment the menu countdown ends the game. That moment includes
        // the teardown delay of about 1.5 s that
        // PlatformCloseTearsTheKernelDownAfterASecondAndAHalf measures.
        Step(43.8f);
        Assert.DoesNotContain("DestroyClientKernel", Sent);
        Step(1.6f);
        Assert.Contains("kernel: DestroyClientKernel", Sent);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void HelpShowsFourStepsTapByTapThenTheMenu()
    {
        Start();
        Do("scene free 250 600", "wait 1.3", "click btnMenuHelp", "wait 1.1");
        Assert.False(UI.menuBtnsPanel.activeSelf);
        GameObject[] steps = { UI.instrImg1, UI.instrImg2, UI.instrImg3, UI.instrImg4 };
        for (int i = 0; i < 4; i++)
        {
            // FindIndex returns the first active step, so equality with i means the earlier steps
            // are hidden and step i shows; each tap plus 1.1 s moves on by one.
            Assert.Equal(i, Array.FindIndex(steps, s => s.activeInHierarchy));
            Do("mouse 500 300", "wait 1.1");
        }
        Assert.False(UI.instructions.activeSelf);
        Assert.True(UI.menuBtnsPanel.activeSelf);
    }

    [Fact]
    public void StartIsBlockedWithoutPacksElseReadyIsSentAndTheRoundStarts()
    {
        Start();
        Do("scene free 250 600", "wait 1.3");
        // Set after Game.Start made it true, so the next click takes the blocked branch of the
        // start button.
        GameState.isComplete = false;
        Do("click btnMenuStart");
        Assert.Equal("资源丢失，请重新安装", Tip());
        Assert.True(UI.menuBtnsPanel.activeSelf);
        Assert.DoesNotContain("SendReady", Sent);

        GameState.isComplete = true;
        Do("click btnMenuStart");
        Assert.Contains("kernel: SendReady", Sent);
        Assert.Equal("clocknum_0", Shown(UI.menuNum1Img));
        // Taken before the round message so the check after it can show the cow list moved 50
        // units right, compared at zero decimals.
        float listX = GameObject.Find("CowListPanel").transform.position.x;
        Do("msg 100 1000 10 3", "wait 0.8");
        Assert.Equal("ropenum_3", Shown(UI.ropeNumImg));
        Assert.True(UI.startTipPanel.activeSelf && UI.tipMsgGold4.activeSelf && UI.tipMsgGold6.activeSelf);
        Assert.Equal(listX + 50, GameObject.Find("CowListPanel").transform.position.x, 0);
        Assert.StartsWith("gamebgm", Played(AudioControl.GetInstance().audioBgm));
        // 50 s is longer than the countdown that quits in
        // StartMenuShowsAndItsCountdownEndsTheGame, so no quit here shows that the countdown no
        // longer ends the game once a round has started.
        Step(50);
        Assert.False(Application.quitRequested);
    }

    [Fact]
    public void CowsRunAndTheRopeClockDisablesThrowingAtZero()
    {
        Round();
        Run();
        // Run sends a rope time-out of 20, shown as the digits 2 and 0; one second later the
        // second digit reads 9.
        Assert.Equal("clocknum_2", Shown(UI.clockNum1Img));
        Assert.Equal("clocknum_0", Shown(UI.clockNum2Img));
        Assert.Equal(1f, Ani(BgControl.GetInstance().ground).speed);
        Assert.Equal(2, CowControl.GetInstance().cowType[3]);
        Assert.False(CowControl.GetInstance().cow6.activeSelf);
        Transform cow = CowControl.GetInstance().runCows[0].transform;
        float x = cow.position.x;
        Step(1);
        // The first cow moves about 2 units left over the 40 frames of that second, checked within
        // 0.1.
        Assert.Equal(x - 2, cow.position.x, 0.1);
        Assert.Equal("clocknum_9", Shown(UI.clockNum2Img));
        // Together with the second above, this passes the 20 s clock, so a later key press must
        // send no throw (sub=3).
        Step(19.5f);
        Do("key Space");
        Assert.DoesNotContain("sub=3", Sent);
    }

    [Fact]
    public void AThrowAtACowSendsItsIndexAndACatchPlays()
    {
        Round();
        Run();
        // With the frames of Run and of the key line, the press lands near 3.5 s, inside the 3.25
        // to 3.75 s window that Run gives for cow 0's head.
        Step(3.45f);
        Do("key Space");
        Assert.Contains("kernel: SendData sub=3 size=4 data=00 00 00 00", Sent);
        Do("msg 102 0 1", "wait 3");
        RopeControl rope = RopeControl.GetInstance();
        Assert.True(rope.ropeSuc3.activeSelf && rope.ropeSuc4.activeSelf);
        Assert.Equal("hold", Ani(CowControl.GetInstance().runCows[0]).lastTrigger);
        Assert.Equal("shake", Ani(CameraControl.GetInstance().camera).lastTrigger);
        Assert.Equal("cheers", Ani(BgControl.GetInstance().people1).lastTrigger);
        Assert.Contains("cheers", AudioControl.GetInstance().audioEffect.played);
        Assert.Equal("ropenum_3", Shown(UI.ropeNumImg));
        Step(2.5f);
        GameObject board = GameObject.Find("boarda1");
        // Cow 0 is the first type, 3, in Run's list, so board 1 shows a type 3 head once the catch
        // has played out.
        Assert.Equal("cowhead_3", Shown(board.transform.FindChild("cow1").GetComponent<Image>()));
    }

    [Fact]
    public void RopeTimeOutTurnsThrowingOff()
    {
        Round();
        Run();
        Step(3.45f);
        Do("msg 103", "key Space");
        // The throw is tried directly as well as by key, so both ways are shown to send nothing
        // after msg 103.
        GameLogic.GetInstance().RopeCow(true);
        Assert.DoesNotContain("sub=3", Sent);
    }

    [Fact]
    public void ChoicePanelSendsGoOnAndTheServerMovesToTheNextGround()
    {
        Round();
        Do("msg 104");
        Assert.True(UI.choiceBtnsPanel.activeSelf);
        Assert.Equal("panelnum_6", Shown(UI.choiceNum1Img));
        Do("click btnChoiceGoOn");
        Assert.False(UI.choiceBtnsPanel.activeSelf);
        // The go-on choice is sent under sub=4 as the value 1, in four bytes with the lowest
        // first.
        Assert.Contains("kernel: SendData sub=4 size=4 data=01 00 00 00", Sent);
        Do("msg 106");
        Assert.Equal("bg_2", BgControl.GetInstance().bg1.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void PayToGoOnShowsTheCountAndGoldAndSendsThePay()
    {
        Round();
        // The user line gives 100 gold; msg 107 is expected to show 2 pays left and a price of
        // 300, read from the count image and the three gold digits.
        Do("user 1 0 Tom 100", "msg 107 2 300 1");
        Assert.True(UI.retryBtnsPanel.activeSelf);
        Assert.Equal("leftpaynum_2", Shown(UI.payLeftCount));
        Do("click btnRetryGoOn");
        Assert.True(UI.payBtnsPanel.activeSelf);
        Assert.Equal(new[] { "paygoldnum_3", "paygoldnum_0", "paygoldnum_0" },
            Enumerable.Range(0, 3).Select(i => Shown(UI.payGoldNum.transform.FindChild("num" + i).GetComponent<Image>())));
        Do("click btnPayGoOn");
        // The pay is still sent under sub=5, and the short-of-gold tip is expected with it while
        // the user holds 100 against 300.
        Assert.Contains("kernel: SendData sub=5 size=4 data=01 00 00 00", Sent);
        Assert.Equal("金币不足！！！", Tip());
        Do("msg 108 300 2");
        Assert.Equal("ropenum_2", Shown(UI.ropeNumImg));
        // 100 gold less the 300 paid gives -200, and msg 108 sets the ropes to 2.
        Assert.Equal("-200", UI.goldText.text);
    }

    [Fact]
    public void EndShowsTheRewardAndItsClockLeadsBackToTheMenu()
    {
        Round();
        Do("msg 105 1000 0 1 4 4000 4000");
        Assert.True(UI.endPanel2.activeSelf);
        Assert.False(UI.endPanel1.activeSelf);
        // Five digit images spell +4000 with the sign first; the sixth is checked as disabled
        // because the number does not need it.
        Assert.Equal(new[] { "endgoldnum_+", "endgoldnum_4", "endgoldnum_0", "endgoldnum_0", "endgoldnum_0" },
            Enumerable.Range(0, 5).Select(i => Shown(UI.endGoldNum.transform.FindChild("num" + i).GetComponent<Image>())));
        Assert.False(UI.endGoldNum.transform.FindChild("num5").GetComponent<Image>().enabled);
        Assert.Equal("reward4", Played(AudioControl.GetInstance().audioEffect));
        Assert.Equal("panelnum_3", Shown(UI.endPanel21Img));
        Step(30.1f);
        Assert.False(UI.endPanel.activeSelf);
        Step(0.5f);
        Assert.True(UI.menuBtnsPanel.activeSelf);
    }

    [Fact]
    public void ResumeRebuildsTheRoundFromTheSnapshot()
    {
        Start();
        // The snapshot is expected to give score 50, 2 ropes and the choice panel; its cow values
        // 3 and 1 fill boards 1 and 2, and no third board is made.
        Do("wait 0.1", "scene play 50 3 2 250 600 3 1 0 0 0 0");
        Assert.True(UI.choiceBtnsPanel.activeSelf);
        Assert.Equal("ropenum_2", Shown(UI.ropeNumImg));
        Assert.Equal(50, GameLogic.score);
        Assert.Equal("cowhead_3", Shown(GameObject.Find("boarda1").transform.FindChild("cow1").GetComponent<Image>()));
        Assert.Equal("cowhead_1", Shown(GameObject.Find("boarda2").transform.FindChild("cow2").GetComponent<Image>()));
        Assert.Null(GameObject.Find("boarda3"));
    }

    [Fact]
    public void ProfileShowsTheUserAndFollowsTheScore()
    {
        Start();
        Do("user 1 2 Tom 5000", "wait 1.1");
        Assert.True(UI.personInfo.activeSelf);
        Assert.Equal("show", Ani(UI.personInfo).lastTrigger);
        Assert.Equal("userhead_13", Shown(UI.headImg));
        Assert.Equal("Tom", UI.usernameText.text);
        Assert.Equal("5000", UI.goldText.text);
        // The score is set by hand so that the score line shows it is added on: 50 plus 6000 gives
        // 6050.
        GameLogic.score = 50;
        Do("score 6000");
        Assert.Equal("6050", UI.goldText.text);
        Do("click personInfoUp");
        Assert.Equal("hide", Ani(UI.personInfo).lastTrigger);
        Do("click personInfoDown");
        Assert.Equal("show", Ani(UI.personInfo).lastTrigger);
    }

    [Fact]
    public void SettingsApplySaveAndComeBackAtTheNextStart()
    {
        string prefs = Path.Combine(Dir, Guid.NewGuid() + ".prefs");
        Start(prefs: prefs);
        Step(1.1f);
        Do("click btnSet");
        Assert.True(Events.setPanel.activeSelf && Events.isSetting);
        Do("set Resolution 1", "set Quality 1", "click btnSetVoice", "set SliderBgm 0.3", "set SliderSoundEffect 0.6");
        Assert.Equal(1105, Screen.width);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(0.3f, AudioControl.GetInstance().audioBgm.volume);
        Do("click btnSetConfirm");
        Assert.False(Events.setPanel.activeSelf || Events.isSetting);

        // Screen and quality are set back by hand and the same prefs file is reused, so the checks
        // after the second start pass only if the saved values are applied again.
        Screen.SetResolution(1024, 728, false);
        QualitySettings.SetQualityLevel(0);
        Start(prefs: prefs);
        Step(1.1f);
        Assert.Equal(850, Screen.height);
        Assert.Equal("1105x850", Events.resolutionText.GetComponent<Text>().text);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(0.3f, AudioControl.GetInstance().audioBgm.volume);
        Assert.Equal(0.6f, AudioControl.GetInstance().audioEffect.volume);
    }

    [Fact]
    public void SoundButtonsMuteAndSave()
    {
        Start();
        Step(1.1f);
        AudioSource bgm = AudioControl.GetInstance().audioBgm;
        Assert.False(bgm.mute);
        Do("click btnOpenVol");
        Assert.True(bgm.mute && AudioControl.GetInstance().audioEffect.mute);
        Assert.NotNull(GameObject.Find("btnCloseVol"));
        Assert.Equal(0, PlayerPrefs.GetInt(CMD.GAME_NAME + "isSound"));
        Do("click btnCloseVol");
        Assert.False(bgm.mute);
        Assert.Equal(1, PlayerPrefs.GetInt(CMD.GAME_NAME + "isSound"));
    }

    [Fact]
    public void MinimizeAndCloseButtons()
    {
        Start();
        Do("click btnMin");
        // 2 is the Win32 ShowWindow command that shows the window minimized.
        Assert.Contains("user32: ShowWindow 2", Sent);
        Do("click btnClose", "wait 1.6");
        Assert.Contains("kernel: DestroyClientKernel", Sent);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ScreenshotLandsOnTheDesktop()
    {
        string home = Path.Combine(Dir, "home"), old = Environment.GetEnvironmentVariable("HOME");
        Directory.CreateDirectory(Path.Combine(home, "Desktop"));
        // HOME is pointed at a temp folder with a Desktop so the shot lands there; finally
        // restores the old value for the tests that follow.
        Environment.SetEnvironmentVariable("HOME", home);
        try
        {
            Start();
            Do("click btnScreenShot", "wait 0.1");
            string file = Assert.Single(Directory.GetFiles(Path.Combine(home, "Desktop"), CMD.GAME_NAME + "*.png"));
            // These are the first four bytes of the PNG file signature.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
            Assert.Equal("截图已保存至桌面", Tip());
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", old);
        }
    }

    [Fact]
    public void ButtonTipsShowAndHide()
    {
        Start();
        Do("scene free 250 600", "wait 1.3", "enter btnClose");
        Assert.Equal("退出", GameObject.Find("tipsPrefab").transform.FindChild("Text").GetComponent<Text>().text);
        Do("exit btnClose");
        Assert.Null(GameObject.Find("tipsPrefab"));
        Do("enter cowListArrow4");
        Assert.True(UI.tipMsgGold4.activeSelf);
        Do("exit cowListArrow4");
        Assert.False(UI.tipMsgGold4.activeSelf);
    }

    [Fact]
    public void PlatformCloseTearsTheKernelDownAfterASecondAndAHalf()
    {
        Start();
        // The close line plus 1.4 s comes to about 1.425 s, short of the teardown; 0.2 s more
        // reaches it, so the delay lies between the two.
        Do("close", "wait 1.4");
        Assert.DoesNotContain("DestroyClientKernel", Sent);
        Step(0.2f);
        Assert.Contains("kernel: DestroyClientKernel", Sent);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TimerSceneCountsAndEnds()
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured while the Timers scene runs, and finally restores it so that
        // a failure cannot leave it redirected.
        Console.SetOut(output);
        try
        {
            Start(scene: "Timers");
            Step(25);
        }
        finally
        {
            Console.SetOut(console);
        }
        string[] lines = output.ToString().Split('\n');
        // Within the 25 s, the first timer must print the counts 1 to 20 in order, and the second
        // must count down from 4 to 0 and then print its end callback.
        Assert.Equal(Enumerable.Range(1, 20).Select(i => "one time : " + i), lines.Where(l => l.StartsWith("one time")));
        Assert.Equal(new[] { "two time : 4", "two time : 3", "two time : 2", "two time : 1", "two time : 0", "two time end callback !" },
            lines.Where(l => l.StartsWith("two time")));
    }

    [Fact]
    public void TestModeServerAnswersReadyRunsAndThrows()
    {
        // In test mode the ready click is answered without a msg line, so the round starts with 3
        // ropes at once.
        Start("test");
        Step(1.1f);
        Assert.True(UI.menuBtnsPanel.activeSelf);
        Do("click btnMenuStart");
        Assert.Equal("ropenum_3", Shown(UI.ropeNumImg));
        Step(6.5f);
        Do("key Space");
        Step(3);
        Assert.Equal("ropenum_2", Shown(UI.ropeNumImg));
        Assert.DoesNotContain("sub=3", Sent);
        Transform cow = CowControl.GetInstance().runCows[0].transform;
        Step(6);
        float x = cow.position.x;
        Step(0.5f);
        Assert.True(cow.position.x < x);
    }

    [Fact]
    public void NameCutCountsGb2312Bytes()
    {
        Start();
        // GetSubString counts GB2312 bytes, in which 中 takes two, so "ab中" is 4 bytes. A limit of
        // 3 cuts before 中 and appends "...", while a limit of 4 keeps it whole with nothing
        // appended. This needs the code pages that the UnityEngine stub registers.
        Assert.Equal("ab...", UIControl.GetSubString("ab中", 3));
        Assert.Equal("ab中...", UIControl.GetSubString("ab中c", 4));
        Assert.Equal("ab中", UIControl.GetSubString("ab中", 4));
        Assert.Equal("", UIControl.GetSubString(null, 4));
        Assert.Equal("", UIControl.GetSubString("abc", -1));
    }

    [Fact]
    public void TypeCheckIsTrueForTheTypeAndSubclassesOnly()
    {
        Assert.True(typeof(Behaviour).IsSameOrSubclassOf(typeof(Behaviour)));
        Assert.True(typeof(Image).IsSameOrSubclassOf(typeof(Behaviour)));
        Assert.False(typeof(Component).IsSameOrSubclassOf(typeof(Behaviour)));
        // List<int> implements IList yet gives false, so interfaces do not count; a base class is
        // not a subclass of its own child either.
        Assert.False(typeof(System.Collections.Generic.List<int>).IsSameOrSubclassOf(typeof(System.Collections.IList)));
    }
}
