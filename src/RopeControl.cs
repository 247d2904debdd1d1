/*
 * Runs the lasso sequence of one roping round. StartRun resets every rope sprite and shows the
 * ready loop, which can sway through a looping DOTween sequence, and starts the cows and the
 * ground. Update then waits for a click or Space while canRoping is true and calls RopeCow, which
 * has CowControl compute the target and notifies GameLogic. RopeResult turns the outcome into
 * ropeHit and ropeHold and passes the cow id to RopeOut. RopeOut selects the cow through SetCow,
 * derives the target points and tweens the rope; when that tween completes, RopeBack plays the
 * hit, break or miss animation. Cow id 6 takes its own branch at almost every step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

using DG.Tweening;

/// <summary>
/// Singleton component; every other script reaches it through GetInstance, and nearly every public
/// method drives part of the shared rope, horse and cow state below.
/// </summary>
public class RopeControl : MonoBehaviour {

	/// <summary>
	/// 本类的实例
	/// </summary>
	private static RopeControl _instance;
	/// <summary>
	/// 相机
	/// </summary>
	public Camera mainCamera;
	/// <summary>
	/// 设置按钮面板背景大小
	/// </summary>
	private Vector2 setBtnsPanel;
	/// <summary>
	/// 屏幕大小
	/// </summary>
	private Vector2 screenSize;

	float[] setBtnsPanelSize = new float[2] { 0, 0 };

	/// <summary>
	/// 当前牛的ID
	/// </summary>
	[HideInInspector]
	public int currentCowId = -1;
	/// <summary>
	/// 要过滤的层id
	/// </summary>
	public int filterLayerId;
	/// <summary>
	/// 地面速度
	/// </summary>
	float groundMoveSpeed;

	/// <summary>
	/// 当前套中的牛的类型
	/// </summary>
	int cowType;
	/// <summary>
	/// 当前是否可套
	/// </summary>
	bool canRoping = false;
	/// <summary>
	/// 牛的节点
	/// </summary>
	GameObject cow;
	/// <summary>
	/// 牛的animator
	/// </summary>
	Animator cowAni;
	/// <summary>
	/// 牛的碰撞组件
	/// </summary>
	CowImpact cowImpact;
	/// <summary>
	/// 套绳位置 牛的位置
	/// </summary>
	Vector3 targetPos;
	/// <summary>
	/// 套绳位置 牛的位置 转为Vector 2
	/// </summary>
	Vector2 cowTargetPos;
	/// <summary>
	/// 套绳位置 绳子的位置转为Vector 2
	/// </summary>
	Vector2 ropeTargetPos;

	/// <summary>
	/// 套绳后的牛飞行位置
	/// </summary>
	Vector3 flyPos;
	/// <summary>
	/// 套绳后的牛下落位置
	/// </summary>
	Vector3 dropPos;
	/// <summary>
	/// 套绳成功绳子手部的位置
	/// </summary>
	Vector3 handSucPos;


	/// <summary>
	/// 准备套绳的牛绳圈位置
	/// </summary>
	public Transform ropeReadyShowPosition;
	/// <summary>
	/// 准备套绳的牛绳圈位置
	/// </summary>
	readonly Vector3 ropeCirPos = new Vector3(0, -3f, 0);
	/// <summary>
	/// 绳圈出现的时间
	/// </summary>
	float ropeReadyCirTime = 2;
	/// <summary>
	/// 绳圈转动的距离的绝对值
	/// </summary>
	float ropeReadyCirDis = 0.4f;
	/// <summary>
	/// 准备套绳的绳子
	/// </summary>
	public GameObject ropeReady;
	/// <summary>
	/// 转动绳圈的动画
	/// </summary>
	Sequence ropeReadySequence;
	/// <summary>
	/// 绳圈是否移动
	/// </summary>
	int ifRopeMove = 0;

	/// <summary>
	/// 套绳动画持续时间
	/// </summary>
	public float ropeOutTime = 0.5f;
	/// <summary>
	/// 马的位置
	/// </summary>
	Vector2 horsePos = new Vector2(-2.8f, -0.05f);

	/// <summary>
	/// 套绳的绳子
	/// </summary>
	public GameObject ropeOut;
	/// <summary>
	/// 动画
	/// </summary>
	Animator ropeOutAni;
	/// <summary>
	/// 绳子
	/// </summary>
	GameObject ropeOutRope;
	/// <summary>
	/// 绳子的Y
	/// </summary>
	readonly float ropeOutRopePosY = -2.265f;

	/// <summary>
	/// 绳子套中了牛
	/// </summary>
	bool ropeHit = false;
	/// <summary>
	/// 绳子没被牛挣断，牛被套住
	/// </summary>
	bool ropeHold = false;

	/// <summary>
	/// 套绳成功后绳子
	/// </summary>
	public GameObject ropeSuc1;
	/// <summary>
	/// 绳子
	/// </summary>
	GameObject ropeSuc1Rope;
	/// <summary>
	/// 绳子手
	/// </summary>
	GameObject ropeSuc1Hand;
	/// <summary>
	/// 绳子
	/// </summary>
	SpriteRenderer ropeSuc1RopeSprite;
	/// <summary>
	/// 绳子手的Y
	/// </summary>
	readonly float ropeSuc1HandPosY = -3.61f;
	/// <summary>
	/// 套绳成功后牛飞行阶段绳子
	/// </summary>
	public GameObject ropeSuc2;
	/// <summary>
	/// 绳子
	/// </summary>
	public GameObject ropeSuc2rope;
	/// <summary>
	/// 绳子
	/// </summary>
	public GameObject ropeSuc2_2;
	/// <summary>
	/// 飞行的Y
	/// </summary>
	readonly float flyPosY = 5f;
	/// <summary>
	/// 降落的Y
	/// </summary>
	readonly float dropPosY = -2.31f;
	/// <summary>
	/// 套绳成功后牛被提起来阶段绳子
	/// </summary>
	public GameObject ropeSuc3;
	/// <summary>
	/// 套绳成功后绳子手
	/// </summary>
	public GameObject ropeSuc4;
	/// <summary>
	/// 绳子手
	/// </summary>
	GameObject ropeSuc4Hand;
	/// <summary>
	/// 绳子手的Y
	/// </summary>
	readonly float handSucPosY = -4.1f;
	/// <summary>
	/// 套绳成功后绳子手的动画
	/// </summary>
	Animator ropeSuc4Anim;
	/// <summary>
	/// 手的位置
	/// </summary>
	public Vector3 ropePosition;

	/// <summary>
	/// 是否显示套绳TIP
	/// </summary>
	public bool ifShowTip = false;
	/// <summary>
	/// 套绳提示
	/// </summary>
	GameObject ropeTip;
	Animator ropeTipAnim;


	/// <summary>
	/// 马的动画
	/// </summary>
	public GameObject horse;
	Animator horseAni;

	/// <summary>
	/// 绳子断裂
	/// </summary>
	public GameObject ropeBrokenTip;
	/// <summary>
	/// 绳子断裂
	/// </summary>
	public Sprite ropedirectly;
	/// <summary>
	/// 绳子断裂
	/// </summary>
	public Sprite brokenrope1;
	/// <summary>
	/// 绳子断裂
	/// </summary>
	public Sprite brokenrope2;
	/// <summary>
	/// 绳子断裂牛图标
	/// </summary>
	public GameObject ropeBrokenCow;
	/// <summary>
	/// 绳子断裂手图标
	/// </summary>
	public GameObject ropeBrokenHand;

	/// <summary>
	/// Returns the reference stored in Awake, so it is null until this component's Awake has run.
	/// </summary>
	public static RopeControl GetInstance() {
		return _instance;
	}

	public void SetCurrentCowId(int currentCowId)
	{
		this.currentCowId = currentCowId;
	}

	/// <summary>
	/// time is the length of one full sway cycle, which RopeReadyMove splits 1/4, 1/2, 1/4, and it
	/// also sets the horse animation speed to 1/time; dis is the horizontal reach on each side of
	/// ropeCirPos. Example: time 2 and dis 0.4 move the loop to x -0.4 in 0.5 s, to x +0.4 in 1 s,
	/// and back to 0 in 0.5 s.
	/// </summary>
	public void SetRopeReadyParameters(float time, float dis)
	{
		ropeReadyCirTime = time;
		ropeReadyCirDis = dis;
	}
	/// <summary>
	/// Stored and later passed by StartRun to ActiveRope: 0 keeps the loop still, 1 sways left
	/// first, 2 sways right first.
	/// </summary>
	public void SetIfRopeMove(int move)
	{
		ifRopeMove = move;
	}

	/// <summary>
	/// Last id passed to SetCow; RopeBack reads this field, not RopeOut's parameter, when it calls
	/// CowScareOrSmile.
	/// </summary>
	int cowinId = -1;
	/// <summary>
	/// Cow 6 is taken from CowControl directly. Other cows are looked up by flag,
	/// and an unknown id or -1 leaves the previous cow, cowType and cowAni in place.
	/// </summary>
	public void SetCow(int flag)
	{
		cowinId = flag;
		// For cow 6 the flag is ignored, and only this branch also refreshes cowImpact.
		if (currentCowId == 6)
		{
			cow = CowControl.GetInstance().cow6;
			cowType = 6;
			cowAni = cow.GetComponent<Animator>();
			cowAni.enabled = true;
			cowImpact = cow.GetComponent<CowImpact>();
			return;
		}

		// cowinId was stored above even if the lookup fails, so later calls that use it can get an id
		// with no matching cow.
		if (flag != -1 && CowControl.GetInstance().runCowsDty.ContainsKey(flag))
		{
			cow = CowControl.GetInstance().runCowsDty[flag];
			cowType = CowControl.GetInstance().cowType[flag];
			cowAni = cow.GetComponent<Animator>();
			cowAni.enabled = true;
		}
	}
	public void SetIfShowTip(bool ifShowTip)
	{
		this.ifShowTip = ifShowTip;
	}

	public void RemoveCow()
	{
		cow = null;
		cowType = 0;
		cowAni = null;
	}

	// Use this for initialization
	void Awake () 
	{
		// Awake caches children by exact name, so a renamed child makes FindChild return null and
		// the .gameObject access fail.
		_instance = gameObject.GetComponent<RopeControl>();

		// ropeTip is a child of ropeReady, so it appears with the loop unless ShowTip hides it.
		ropeTip = ropeReady.transform.FindChild("RopeTip").gameObject;

		ropeOutAni = ropeOut.GetComponent<Animator>();
		ropeOutRope = ropeOut.transform.FindChild("Rope").gameObject;
		ropeSuc1Hand = ropeSuc1.transform.FindChild("Hand").gameObject;
		ropeSuc1Rope = ropeSuc1.transform.FindChild("Rope").gameObject;
		ropeSuc1RopeSprite = ropeSuc1Rope.GetComponent<SpriteRenderer>();

		ropeSuc4Anim = ropeSuc4.GetComponent<Animator>();
		ropeSuc4Hand = ropeSuc4.transform.FindChild("Hand_success").gameObject;

		ropeTipAnim = ropeTip.GetComponent<Animator>();

		horseAni = horse.GetComponent<Animator>();
	}

	/// <summary>
	/// 重置
	/// </summary>
	public void Reset()
	{
		// Clearing canRoping here means input is ignored until ShowReadyRope sets it again.
		canRoping = false;
		ropeTip.SetActive(false);
		ropeOut.SetActive(false);
		ropeReady.SetActive(false);
		ropeSuc1.SetActive(false);
		ropeSuc2.SetActive(false);
		ropeSuc2_2.SetActive(false);
		ropeSuc3.SetActive(false);
		ropeSuc4.SetActive(false);
		horse.SetActive(false);
		ropeBrokenCow.SetActive(false);
		ropeBrokenHand.SetActive(false);
		ropeBrokenTip.SetActive(false);
		CowControl.GetInstance().HideFlyShadow();
	}

	// Use this for initialization
	void Start () 
	{
		// The settings panel's size marks a top-right area in which Update ignores clicks.
		setBtnsPanel = GameObject.Find("SetBtnsPanel").GetComponent<RectTransform>().rect.size;
		Reset();
	}

	// Update is called once per frame
	void Update () 
	{
        if (!canRoping)
        {
            return;
        }
        if(Input.GetMouseButton(0) && canRoping)
		{
			Vector3 mouse = Input.mousePosition;
			// A click is ignored only when both x and y fall inside that corner. Example: on a
			// 1920x1080 screen with a 300x200 panel, a click at (1700, 950) is ignored, but one at
			// (1700, 800) is accepted.
			if (mouse.x > Screen.width - setBtnsPanel.x)
			{
				if (Input.mousePosition.y > Screen.height - setBtnsPanel.y)
				{
					return;
				}
			}

			if (UIEvent.GetInstance().isSetting)
			{
				return;
			}

			// Clicks on a selected UI object in filterLayerId also do not throw the rope.
			GameObject current = EventSystem.current.currentSelectedGameObject;
			if (current && current.layer == filterLayerId)
			{
				return;
			}
			
            // GetMouseButton stays true for every frame the button is held, but RopeCow clears
            // canRoping, so each ready phase throws only once.
            CowControl.GetInstance().stopDraw = true;
            RopeCow();
		}
		else if (Input.GetKeyDown(KeyCode.Space) && canRoping)
		{
            CowControl.GetInstance().stopDraw = true;
            RopeCow();
		}
	}

    public void SetCannotRope()
    {
        canRoping = false;
    }
    /// <summary>
    /// 套牛
    /// </summary>
    void RopeCow()
    {
        // canRoping is cleared before the calculation, which blocks a second throw. The return
        // values of CalCow and CalCow6 are ignored here; RopeResult handles the outcome.
        AudioControl.GetInstance().StopPlayTimeUp();
        canRoping = false;

		if (currentCowId == 6)
		{
			CowControl.GetInstance().CalCow6();
		}
		else
		{
			CowControl.GetInstance().CalCow();
		}

        UIControl.GetInstance().StopClock();
        GameLogic.GetInstance().RopeCow(true);
    }
	/// <summary>
	/// 套绳结果
	/// </summary>
	/// <param name="result"></param>
	public void RopeResult(CMD.CMD_S_RopeCowResult result)
	{
		// For cow 6, a hit needs both a valid id and suc; otherwise the id is forced to -1 so that
		// RopeOut plays a miss. ropeHold is not updated on this path, and RopeBack never breaks
		// the rope for cow 6.
		if (currentCowId == 6)
		{
			if (result.cowid != -1 && result.suc == true)
			{
				ropeHit = true;
			}
			else
			{
				result.cowid = -1;
				ropeHit = false;
			}
		}
		else
		{
			// For other cows, any id other than -1 is a hit, and suc decides whether the rope
			// holds. Example: cowid 3 with suc false gives ropeHit true and ropeHold false, so
			// RopeBack plays the broken rope.
			ropeHold = result.suc;
			if (result.cowid != -1)
			{
				ropeHit = true;
			}
			else
			{
				ropeHit = false;
			}
		}

		RopeOut(result.cowid);
	}
	/// <summary>
	/// 显示并移动准备套牛的绳子
	/// </summary>
	/// <param name="move">绳子是否移动 0：不移动，1：绳子一直左右移动</param>
	public void ActiveRope(int move)
	{
		StartCoroutine(ShowReadyRope(move));
	}

	IEnumerator ShowReadyRope(int move)
	{
		UIControl.GetInstance().StartRopeCowClock();

		ropeReady.SetActive(true);
		ropeReady.transform.localPosition = new Vector3(0, 0, 0);
		// With HAVE_ROPE_SHOW, the loop slides from ropeReadyShowPosition to ropeCirPos over 0.5
		// s, and the wait keeps input off until it arrives.
		if (CMD.HAVE_ROPE_SHOW)
		{
			ropeReady.transform.position = ropeReadyShowPosition.position;
			Tweener tweener = ropeReady.transform.DOMove(ropeCirPos, 0.5f);
			tweener.SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			ropeReady.transform.position = ropeCirPos;
			yield return new WaitForSeconds(0f);
		}
		
		// Roping is enabled only after the loop is in place.
		canRoping = true;
		ShowTip(ifShowTip);

		// The horse is shown only when the ground scrolls and the cow is not cow 6.
		if (groundMoveSpeed == 0 || currentCowId == 6)
		{
			horse.SetActive(false);
		}
		else
		{
			horse.SetActive(true);
		}
		// Parenting the horse to the loop makes it follow the sway tween.
		horse.transform.parent = ropeReady.transform;
		horse.transform.localPosition = horsePos;

		if (move == 1)
		{
			horseAni.SetTrigger("move2");
			// The animation speed follows the sway cycle; for example, a 2 s cycle gives speed
			// 0.5.
			horseAni.speed = 1f/ropeReadyCirTime;
			RopeReadyMove(true);
		}

		if (move == 2)
		{
			horseAni.SetTrigger("move1");
			horseAni.speed = 1f/ropeReadyCirTime;
			RopeReadyMove(false);
		}
		else if (move == 0)
		{
			horseAni.SetTrigger("move0");
			horseAni.speed = 1f;
		}
	}

	void RopeReadyMove(bool flag)
	{
		// With flag true the loop goes left, then right, then back to centre; with flag false the
		// sides are swapped. Either way one pass lasts ropeReadyCirTime.
		Vector3 p1 = ropeCirPos;
		Vector3 p2 = ropeCirPos;
		Vector3 p3 = ropeCirPos;

		if (flag)
		{
			p1 = ropeCirPos + new Vector3(-ropeReadyCirDis, 0, 0);
			p2 = ropeCirPos + new Vector3(ropeReadyCirDis, 0, 0);
			p3 = ropeCirPos;
		}
		else
		{
			p1 = ropeCirPos + new Vector3(ropeReadyCirDis, 0, 0);
			p2 = ropeCirPos + new Vector3(-ropeReadyCirDis, 0, 0);
			p3 = ropeCirPos;
		}


		Tweener tweenerl = ropeReady.transform.DOMove(p1, ropeReadyCirTime/4);
		tweenerl.SetEase(Ease.Linear);
		Tweener tweenerr = ropeReady.transform.DOMove(p2, ropeReadyCirTime/2);
		tweenerr.SetEase(Ease.Linear);
		Tweener tweenerm = ropeReady.transform.DOMove(p3, ropeReadyCirTime/4);
		tweenerm.SetEase(Ease.Linear);

		ropeReadySequence = DOTween.Sequence();
		ropeReadySequence.Append(tweenerl);
		ropeReadySequence.Append(tweenerr);
		ropeReadySequence.Append(tweenerm);
		// 100 loops of a 2 s cycle last 200 s unless StopRopeReadyMove kills the sequence earlier.
		ropeReadySequence.SetLoops(100);
	}

	void StopRopeReadyMove()
	{
		// The sequence is killed only while it is playing; otherwise the reference is kept.
		if (ropeReadySequence != null && ropeReadySequence.IsPlaying())
		{
			ropeReadySequence.Kill();
			ropeReadySequence = null;
		}
	}
	/// <summary>
	/// 显示TIP
	/// </summary>
	/// <param name="show"></param>
	void ShowTip(bool show)
	{
		// Only false acts here, by hiding ropeTip; true leaves it in its current state.
		if (!show)
		{
			ropeTip.SetActive(false);
		}
	}
	/// <summary>
	/// 套绳开始
	/// </summary>
	/// <param name="cowinId"></param>
	void RopeOut(int cowinId)
	{
		// SetCow resolves the cow first, because every position below reads cow.
		SetCow(cowinId);
		// The horse freezes and is unparented, so it stays where the sway stopped while the loop
		// is hidden.
		horseAni.speed = 0f;
		horse.transform.parent = null;
		StopRopeReadyMove();
		if (cowinId != -1)
		{
			// On a hit the target is the cow itself; on a miss it is one unit above cowShowPos.
			targetPos = cow.transform.position;
		}
		else
		{
			
			targetPos = CowControl.GetInstance().cowShowPos.position;
			targetPos.y += 1f;
		}
		ropePosition = ropeReady.transform.position;
		// x is pinned to the rope's x, so the rope flies straight up and the caught cow is later
		// snapped under it.
		targetPos.x = ropePosition.x;

		ropeTargetPos = targetPos;

		if (cowinId != -1)
		{
			if (currentCowId != 6)
			{
				// The rope aims at head height, which is the cow's y plus the runHeadPos child's
				// local y plus 0.5 (0.6 for cow 6). Example: a cow at y -1 with a head offset of
				// 0.8 gives a rope target at y 0.3.
				ropeTargetPos.y += (cow.transform.FindChild("runHeadPos").localPosition.y + 0.5f);
			}
			else
			{
				ropeTargetPos.y += (cow.transform.FindChild("runHeadPos").localPosition.y + 0.6f);
			}
		}
		else
		{
			if (currentCowId != 6)
			{
				// On a miss the rope aims 1.5 above cowShowPos, or 2 above cow6pos1 for cow 6.
				ropeTargetPos.y = CowControl.GetInstance().cowShowPos.position.y;
				ropeTargetPos.y += 1.5f;
			}
			else
			{
				ropeTargetPos.y = CowControl.GetInstance().cow6pos1.position.y;
				ropeTargetPos.y += 2f;
			}

			
		}
		
			
		ropeReady.SetActive(false);
		//套绳并移动绳子
		ropeOut.SetActive(true);
		ropeOut.transform.position = ropePosition;

		// The fly, drop and hand points share the rope's x and take fixed y values, so RopeBack
		// moves the cow only vertically.
		flyPos = ropePosition;
		flyPos.y = flyPosY;
		dropPos = ropePosition;
		dropPos.y = dropPosY;
		handSucPos = ropePosition;
		handSucPos.y = handSucPosY;

		// The rope child is moved back to its start height on each throw, because the previous
		// throw's tweens moved it.
		Vector3 ropeOutRopePos = ropeOutRope.transform.position;
		ropeOutRopePos.y = ropeOutRopePosY;
		ropeOutRope.transform.position = ropeOutRopePos;


		cowTargetPos = targetPos;

        AudioControl.GetInstance().PlayRopeOut();

		if (cowinId == -1)
		{
			if (currentCowId == 6)
			{
				// On a cow-6 miss the kick starts 0.3 s later, while the rope is still in flight
				// (ropeOutTime defaults to 0.5).
				StartCoroutine(DelayKickRope());
			}
		}

		Tweener tweenerRope = ropeOutRope.transform.DOMove(ropeTargetPos, ropeOutTime);
		tweenerRope.SetEase(Ease.OutSine);
		// Completion of this tween starts RopeBack through RopeOutFinish.
		tweenerRope.OnComplete(RopeOutFinish);		
	}

	/// <summary>
	/// After 0.2 s this stops cow 6 and slides it so that runHeadPos lines up with the rope; the
	/// side depends on cow6RunDir. The slide ends when the rope tween ends, for example in 0.3 s
	/// when ropeOutTime is 0.5.
	/// </summary>
	IEnumerator DelayMoveTo()
	{
		float delaytime = 0.2f;
		yield return new WaitForSeconds(delaytime);

		CowControl.GetInstance().StopCow6Run();

		if (!CowControl.GetInstance().cow6RunDir)
		{
			cowTargetPos.x += Mathf.Abs(cow.transform.FindChild("runHeadPos").localPosition.x);
		}
		else
		{
			cowTargetPos.x -= Mathf.Abs(cow.transform.FindChild("runHeadPos").localPosition.x);
		}


		Tweener tweenerCow = cow.transform.DOMove(cowTargetPos, ropeOutTime - delaytime);
		tweenerCow.SetEase(Ease.Linear);
	}

	IEnumerator DelayKickRope()
	{
		float delaytime = 0.3f;
		yield return new WaitForSeconds(delaytime);

		CowControl.GetInstance().StopCow6Run();
		CowControl.GetInstance().Cow6KickRope(ropePosition.x);
	}
	/// <summary>
	/// 绳子到达终点
	/// </summary>
    void RopeOutFinish()
    {
        StartCoroutine(RopeBack());
    }

	IEnumerator RopeBack()
	{
		// The ground and all cows stop before any result animation.
		BgControl.GetInstance().MoveGround(0f);
		CowControl.GetInstance().StopAll();

		if (ropeHit)
		{
			AudioControl.GetInstance().PlayRopeCowBack();

			cow.GetComponent<CowImpact>().showSoil = true;
			ropeOutAni.SetTrigger("frap");
			if (currentCowId == 6)
			{
				if (CowControl.GetInstance().cow6RunDir)
				{
					CowControl.GetInstance().PlayCow6Ani(cow, CowControl.Cow6AniType.Struggle2);
				}
				else
				{
					CowControl.GetInstance().PlayCow6Ani(cow, CowControl.Cow6AniType.Struggle1);
				}
			}
			else
			{
				cowAni.SetTrigger("struggle");
			}
			// The rope dips 0.4 over 0.1 s, then the cow is snapped to targetPos, whose x is the
			// rope's x.
			Tweener tt = ropeOutRope.transform.DOMove(ropeTargetPos + new Vector2(0f, -0.4f), 0.1f);
			tt.SetEase(Ease.Linear);

			yield return new WaitForSeconds(0.12f);

			cow.transform.position = targetPos;
			yield return new WaitForSeconds(0.01f);

			CowControl.GetInstance().CowScareOrSmile(cowinId, ropePosition.x);

			ropeOut.SetActive(false);
			ropeSuc1.SetActive(true);

			// The parent is cleared before the position is set so that no leftover parent from a
			// previous round affects it; the local position is then reset to the cow's
			// struggleNeckPos.
			ropeSuc1.transform.parent = null;
			ropeSuc1.transform.position = ropePosition;
			ropeSuc1.transform.parent = cow.transform;
			ropeSuc1.transform.localPosition = cow.transform.FindChild("struggleNeckPos").localPosition;

			ropeSuc1RopeSprite.sprite = ropedirectly;

			Vector3 suc1handpos = ropeSuc1Hand.transform.position;
			suc1handpos.y = ropeSuc1HandPosY;
			ropeSuc1Hand.transform.position = suc1handpos;


			CowControl.GetInstance().ShowStruggleShadow(cow);
			yield return new WaitForSeconds(0.2f);

			// Breaking happens only for a hit that did not hold on a cow other than 6. The cow
			// sinks 0.2 over 1.5 s while the rope sprite changes at 0.5 s and at 1.0 s, and the
			// broken icons appear at 1.5 s.
			if (!ropeHold && currentCowId != 6)
			{
				Vector2 struggleTarPos = cow.transform.position - new Vector3(0f, 0.2f, 0f);
				Tweener struggletweener = cow.transform.DOMove(struggleTarPos, 1.5f);
				struggletweener.SetEase(Ease.Linear);
				yield return new WaitForSeconds(0.5f);

				ropeSuc1RopeSprite.sprite = brokenrope1;

				yield return new WaitForSeconds(0.5f);

				ropeSuc1RopeSprite.sprite = brokenrope2;

				yield return new WaitForSeconds(0.5f);

				ropeBrokenTip.transform.position = ropeSuc1.transform.position + new Vector3(0, -1.55f, 0);
				ropeBrokenTip.SetActive(true);
				AudioControl.GetInstance().PlayRopeBroken();

				//成功反应自己
				cowAni.SetTrigger("luckysmile");
				AudioControl.GetInstance().PlayRopeFail();
				ropeBrokenCow.SetActive(true);
				ropeBrokenCow.transform.position = ropeSuc1.transform.position + new Vector3(0f, 0.3f, 0f);

				ropeBrokenHand.SetActive(true);
				ropeBrokenHand.transform.position = ropeSuc1Hand.transform.position;

				ropeSuc1.transform.parent = null;
				ropeSuc1.SetActive(false);

				yield return new WaitForSeconds(0.1f);

				ropeBrokenTip.SetActive(false);

				// A broken rope costs one rope, just like a miss.
				UIControl.GetInstance().UpdateRopeNum(-1);
			}
			else
			{

				// Holding path: the cow sinks 0.15 over 0.7 s, flies to flyPos in 0.5 s, pauses
				// 0.3 s, drops to dropPos in 0.3 s, then plays its hold animation and the
				// celebration.
				Vector2 struggleTarPos = cow.transform.position - new Vector3(0f, 0.15f, 0f);
				Tweener struggletweener = cow.transform.DOMove(struggleTarPos, 0.7f);
				struggletweener.SetEase(Ease.Linear);
				yield return new WaitForSeconds(0.7f);


				ropeSuc1.transform.parent = null;
				ropeSuc1.SetActive(false);

				


				// The soil effect is switched off before the cow leaves the ground.
				cow.GetComponent<CowImpact>().showSoil = false;
				cowAni.SetTrigger("fly");
                AudioControl.GetInstance().PlayFlyUp();
                CowControl.GetInstance().ShowFlyShadow(cow, cowType, struggleTarPos, dropPos.y + 0.5f, 1.1f);

				Tweener flytweener = cow.transform.DOMove(flyPos, 0.5f);
				flytweener.SetEase(Ease.Linear);
				ropeSuc2.SetActive(true);
				ropeSuc2.transform.parent = cow.transform;
				ropeSuc2.transform.localPosition = cow.transform.FindChild("flyNeckPos").localPosition;
				ropeSuc2rope.SetActive(true);
				yield return new WaitForSeconds(0.5f);
				ropeSuc2rope.SetActive(false);
				ropeSuc2_2.SetActive(true);
				ropeSuc2_2.transform.position = ropePosition;
				yield return new WaitForSeconds(0.3f);
				//调整到最低点
				Tweener droptweener = cow.transform.DOMove(dropPos, 0.3f);
				droptweener.SetEase(Ease.Linear);
				ropeSuc2rope.SetActive(true);
				ropeSuc2_2.SetActive(false);
				yield return new WaitForSeconds(0.3f);
				//落下反应
				cowAni.SetTrigger("hold");
				AudioControl.GetInstance().PlayDropDown();
				CowControl.GetInstance().ShowHoldShadow(cow);
                UIControl.GetInstance().ChangeCowList(currentCowId, cowType);
				
				ropeSuc2.transform.parent = null;
				ropeSuc2.SetActive(false);
				ropeSuc3.SetActive(true);
				ropeSuc3.transform.parent = cow.transform;
				ropeSuc3.transform.localPosition = cow.transform.FindChild("holdNeckPos").localPosition;

				CameraControl.GetInstance().CameraShake();
				BgControl.GetInstance().PeopleCheers();
				// The hand's local position is reset before the show animation replays.
				ropeSuc4Hand.transform.localPosition = new Vector3(0f, -0.5f, 0f);
				ropeSuc4.SetActive(true);
				ropeSuc4.transform.position = handSucPos;
				ropeSuc4Anim.SetTrigger("show");

				// The horse resumes after RopeOut froze it at speed 0.
				horseAni.speed = 1f;
				horseAni.SetTrigger("smile");

                AudioControl.GetInstance().PlayCheers();
            }
		}
		else
		{
            AudioControl.GetInstance().PlayRopeFail();
			AudioControl.GetInstance().PlayRopeOutBack();
			// Cow 6 skips the scare reaction here, because it already reacts through
			// DelayKickRope.
			if (currentCowId != 6)
			{
				CowControl.GetInstance().CowScareOrSmile(-1, ropePosition.x);
			}
			else
			{
				yield return new WaitForSeconds(0.2f);
			}

			// The missed rope falls to y -10 over 1.5 s.
			Tweener tt = ropeOut.transform.DOMoveY(-10, 1.5f);
			tt.SetEase(Ease.Linear);
			UIControl.GetInstance().UpdateRopeNum(-1);
		}
	}
	/// <summary>
	/// 开始跑
	/// </summary>
	public void StartRun()
	{
		// Reset must run before ActiveRope, because it hides ropeReady and clears canRoping, which
		// ShowReadyRope then restores.
		Reset();

		ActiveRope(ifRopeMove);

		CowControl.GetInstance().ResetCowPos();
		CowControl.GetInstance().RunCow();
		// For cow 6 the ground stays still; other cows use the speed given earlier through
		// SetGroundMoveSpeed, which also decides whether the horse is shown.
		if (GetInstance().currentCowId == 6)
		{
			BgControl.GetInstance().MoveGround(0);

		}
		else
		{
			BgControl.GetInstance().MoveGround(groundMoveSpeed);
		}
	}
	/// <summary>
	/// 设置地面移动速度
	/// </summary>
	/// <param name="groundMoveSpeed"></param>
	public void SetGroundMoveSpeed(float groundMoveSpeed)
	{
		this.groundMoveSpeed = groundMoveSpeed;
	}
}
