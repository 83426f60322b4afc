/*
 * Animates a Spine character eating. PlayAnimation flies a cookie along a curve to the eating
 * point and starts StopEat, which shrinks the cookie, shows particles for a second, and then goes
 * back to idle. If the round is finished, it plays "Fun" for one second before idle. While the
 * state is idle, Update switches between the base idle and a random variant. The static Instance
 * is set both in the constructor and on each PlayAnimation call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class PlayerAvatar : MonoBehaviour
{
    private static PlayerAvatar _Instance;
    public SkeletonAnimation avatar;
    public GameObject eatingPoint;
    public GameObject cookie;
    public GameObject cookieParticle;
    private AvatarState state = AvatarState.Idle;

    /// <summary>
    /// Seconds spent in the current idle phase.
    /// </summary>
    private float time = 0;
    private int idleIndex = 0;
    /// <summary>
    /// Index 0 is the base idle animation; the others are variants that Update picks.
    /// </summary>
    private string[] idles = new[] {"Idle New", "Idle", "Idle New 02"};

    public PlayerAvatar()
    {
        _Instance = this;
    }

    public static PlayerAvatar Instance
    {
        get { return _Instance; }
    }

    void Start ()
    {
        state = AvatarState.Idle;
        cookie.SetActive(false);
        cookieParticle.SetActive(false);
    }

    public void PlayAnimation(Vector3 position, bool isFinished)
    {
        _Instance = this;
        cookie.transform.localScale = Vector3.zero;
        cookie.transform.position = position;
        cookie.SetActive(true);
        // Middle control point for the cookie's curved path, with an offset of -0.3 passed to
        // CUtils.
        var mid = CUtils.GetMiddlePoint(position, eatingPoint.transform.position, -0.3f);
        
        Vector3[] pos = {position, mid, eatingPoint.transform.position};
        // Moves the cookie along three points in 0.5 seconds and hides it when the move completes.
        iTween.MoveTo(cookie, iTween.Hash("path", pos, "time", 0.5f, "oncomplete", "OnMoveToComplete", "oncompletetarget", gameObject));
        
        iTween.ScaleTo(cookie, iTween.Hash("scale", Vector3.one, "time", 0.2f));
        avatar.AnimationName = "Eat New";
        state = AvatarState.Eating;
        StartCoroutine(StopEat(isFinished));
    }

    private void OnMoveToComplete()
    {
        cookie.SetActive(false);
    }
    
    private void OnScaleCompleted()
    {
        cookie.SetActive(false);
    }

    /// <summary>
    /// After 0.5 seconds, it moves the cookie's scale toward 0.1 by up to 0.1 per axis every 0.05
    /// seconds, ten times. A scale of 1 reaches 0.1 after nine steps.
    /// </summary>
    private IEnumerator StopEat(bool isFinished)
    {
        yield return new WaitForSeconds(0.5f);
        cookieParticle.SetActive(true);
        for (var i = 0; i < 10; i++)
        {
            cookie.transform.localScale = Vector3.MoveTowards(cookie.transform.localScale, new Vector3(0.1f, 0.1f, 0.1f), 0.1f);
            yield return new WaitForSeconds(0.05f);
        }
        cookie.SetActive(false);
        yield return new WaitForSeconds(1f);
        cookieParticle.SetActive(false);
        if (isFinished)
        {
            state = AvatarState.Funy;
            avatar.AnimationName = "Fun";
            StartCoroutine(StartIdle(1f));
        }
        else
        {
            state = AvatarState.Idle;
            avatar.AnimationName = "Idle New";
        }
    }

    private IEnumerator StartIdle(float time)
    {
        yield return new WaitForSeconds(time);
        avatar.AnimationName = "Idle New";
        state = AvatarState.Idle;
    }

    void Update(){
		// The base idle plays for 5 seconds, then a variant plays for 1 second before returning to
		// the base.
		if (state == AvatarState.Idle) {
			time += Time.deltaTime;
			if (idleIndex == 0) {
				if (time >= 5) {
					time = 0;
					// Range(0, 10) % 2 gives 0 or 1, so idleIndex is 1 or 2. For example, a roll
					// of 7 gives 1 + 1 = 2.
					idleIndex = 1 + UnityEngine.Random.Range (0, 10) % (idles.Length - 1);
					avatar.AnimationName = idles [idleIndex];
				}
			} else {
				if (time >= 1) {
					idleIndex = 0;
					avatar.AnimationName = idles [idleIndex];
					time = 0;
				}
			}
		}	
    }
}
