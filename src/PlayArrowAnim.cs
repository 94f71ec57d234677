/*
 * Starts every listed Spine animation when this object is enabled, and hides them and clears their
 * animation names when it is disabled. listSpineAnim must be assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class PlayArrowAnim : MonoBehaviour
{
    public List<SkeletonAnimation> listSpineAnim;

	public void OnEnable ()
	{
	    foreach (var spineAnim in listSpineAnim)
	    {
	        spineAnim.AnimationName = "animation";
	        spineAnim.gameObject.SetActive(true);
        }


    }

    public void OnDisable()
    {
        foreach (var spineAnim in listSpineAnim)
        {
            spineAnim.gameObject.SetActive(false);
            spineAnim.AnimationName = string.Empty;
        }

    }
}
