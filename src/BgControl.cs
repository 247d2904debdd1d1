/*
 * Swaps the sprite shown on two background renderers using a static name-to-sprite dictionary, and
 * drives the animators for the ground, the background shake and two cheering crowds. The ground
 * animation starts frozen at speed zero and moves only when MoveGround sets a speed. The
 * dictionary is static, so every instance shares it, and OnDestroy empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BgControl : MonoBehaviour
{
    /// <summary>
    /// Sprites keyed by name. This class only reads it and clears it on destroy.
    /// </summary>
    public static Dictionary<string, Sprite> groundsDty = new Dictionary<string, Sprite>();
    string groundsDataPath;
    string groundsNameContain = "bg_";

    /// <summary>
    /// Position of the current sprite in the key order of groundsDty.
    /// </summary>
    int currentground = 0;//当前背景编号

    private static BgControl _instance;
    public static BgControl GetInstance()
    {
        return _instance;
    }


    public GameObject ground;
    public GameObject bg1, bg2;
    SpriteRenderer bg1spr, bg2spr;


    Animator groundani;
    GameObject background;
    Animator backgroundAni;

    public GameObject people1, people2;
    Animator cheers1, cheers2;

    void Awake()
    {
        _instance = gameObject.GetComponent<BgControl>();

        groundani = ground.GetComponent<Animator>();
        bg1spr = bg1.GetComponent<SpriteRenderer>();
        bg2spr = bg2.GetComponent<SpriteRenderer>();
        // The shake animator is on the ground's parent object, not on the ground itself.
        background = ground.transform.parent.gameObject;
        backgroundAni = background.GetComponent<Animator>();

        cheers1 = people1.GetComponent<Animator>();
        cheers2 = people2.GetComponent<Animator>();
        groundani.speed = 0;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void MoveGround(float speed)
    {
        groundani.speed = speed;



    }
    public void ResetGroundPos()
    {
    }

    public void ChangeToNextGround()
    {
        if (groundsDty.Keys.Count > 0)
        {
            // The keys are copied into a list so a sprite can be picked by position, and positions
            // follow the dictionary's enumeration order. With 3 keys and currentground 2, the
            // index becomes 3 and wraps to 0.
            List<string> list = new List<string>(groundsDty.Keys);
            currentground = currentground + 1;
            if (currentground >= list.Count)
            {
                currentground = 0;
            }
            bg1spr.sprite = groundsDty[list[currentground]];
            // Both renderers always show the same sprite.
            bg2spr.sprite = bg1spr.sprite;
            list.Clear();
        }
    }
    public void SetDefultGround(int i)
    {
        if (groundsDty.Keys.Count > 0)
        {
            List<string> list = new List<string>(groundsDty.Keys);
            currentground =i;
            // An index past the end falls back to the first sprite.
            if (currentground >= list.Count)
            {
                currentground = 0;
            }
            bg1spr.sprite = groundsDty[list[currentground]];
            bg2spr.sprite = bg1spr.sprite;
            list.Clear();
        }
    }
    public void SetHouseGround()
    {
    }
    public void MoveHouseGround(float speed)
    {
    }

    public void BackGroundShake()
    {
        backgroundAni.SetTrigger("shake");
    }

    void OnDestroy()
    {
        // Emptying the shared dictionary means the next instance finds no sprites until it is
        // filled again.
        groundsDty.Clear();
    }

    public void PeopleCheers()
    {
        cheers1.SetTrigger("cheers");
        cheers2.SetTrigger("cheers");
    }
}
