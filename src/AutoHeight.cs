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
	    RectTransform rectTale = text.gameObject.GetComponent<RectTransform>();
	    imageRectTrans = this.GetComponent<RectTransform>();
	    if (null == text || null == imageRectTrans)
	    {
	        return;
	    }

	    Vector2 v2 = imageRectTrans.sizeDelta;
	    // This truncates to whole text-heights. For example, a preferred height of 95 with a text
	    // height of 30 gives 3, and the background grows by 60. The text height must not be 0.
	    int a = (int) (this.text.preferredHeight / rectTale.sizeDelta.y);
	    v2.y += rectTale.sizeDelta.y * (a-1);
        imageRectTrans.sizeDelta = v2;
    }
}
