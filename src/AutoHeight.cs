using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自动增加高度
/// </summary>
public class AutoHeight : MonoBehaviour
{
    public Text text;
    private RectTransform  imageRectTrans;
	// Use this for initialization
	void Start ()
	{
	    // This runs once, so later text changes do not resize the background.
	    if (null == text)
	    {
	        return;
	    }
	    RectTransform textRectTrans = text.gameObject.GetComponent<RectTransform>();
	    imageRectTrans = this.GetComponent<RectTransform>();
	    if (null == text || null == imageRectTrans)
	    {
	        return;
	    }

	    Vector2 v2 = imageRectTrans.sizeDelta;
	    // This truncates to whole text-heights, at least one. For example, a preferred height of 95
	    // with a text height of 30 gives 3, and the background grows by 60; 28 gives 1 and leaves it.
	    // The text height must not be 0.
	    int textHeights = Mathf.Max(1, (int) (this.text.preferredHeight / textRectTrans.sizeDelta.y));
	    v2.y += textRectTrans.sizeDelta.y * (textHeights-1);
        imageRectTrans.sizeDelta = v2;
    }
}
