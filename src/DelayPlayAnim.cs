/*
 * Keeps the listed Animators disabled from Awake until fDelaySecond seconds pass, then enables
 * them together.
 */
using UnityEngine;
using System.Collections.Generic;

public class DelayPlayAnim : MonoBehaviour {
	public float fDelaySecond;
	public List<Animator> listAnimator;
	
	// Use this for initialization
	void Awake () {
		foreach(Animator anim in this.listAnimator)
			anim.enabled = false;
		// Scheduled once, by method name.
		Invoke("PlayAnim", fDelaySecond);
	}
	
	void Start () {
	}

	void PlayAnim()
	{
		foreach(Animator anim in this.listAnimator)
			anim.enabled = true;
	}
}
