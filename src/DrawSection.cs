/*
 * Builds tables of rectangles keyed by strings in Awake. Start then creates one child UI object
 * with an Image for each entry of the main table, placed and sized from that entry. Each
 * MyRectData turns a given corner, width and height into a center position plus size, and Start
 * copies these into the child's RectTransform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DrawSection : MonoBehaviour
{
    //<key, MyRectData>
    private Dictionary<string, MyRectData> dictMainSection;
    //<key, MyRectData>
    private Dictionary<string, MyRectData> dictSubSection;

	/// <summary>
	/// Awake fills the tables before any Start runs, so Start can rely on them. Dictionary.Add
	/// throws on a repeated key, so each key must be unique.
	/// </summary>
	void Awake ()
    {
        dictMainSection = new Dictionary<string, MyRectData>();
        dictSubSection  = new Dictionary<string, MyRectData>();

        // The arguments are x, y, width and height. For key "1", MyRectData stores the position
        // (19.8 + 33/2, 19.945 + 14.11/2) = (36.3, 27.0) and the size 33 by 14.11.
        dictMainSection.Add("1" ,   new MyRectData(19.800f, 19.945f,  33.000f, 14.110f));
        dictMainSection.Add("2" ,   new MyRectData(36.540f, -20.160f, 16.120f, 40.320f));
        dictMainSection.Add("3" ,   new MyRectData(19.800f, -34.055f, 33.000f, 14.110f));
        dictMainSection.Add("4" ,   new MyRectData(20.840f, -20.160f, 16.120f, 40.320f));
        dictMainSection.Add("5" ,   new MyRectData(-21.500f,  19.945f,    43.000f, 14.110f));
        dictMainSection.Add("6" ,   new MyRectData( -5.700f, -20.160f,    27.200f, 40.320f));
        dictMainSection.Add("7" ,   new MyRectData(-21.500f, -34.055f,    43.000f, 14.110f));
        dictMainSection.Add("8" ,   new MyRectData(-20.960f, -20.160f,    16.120f, 40.320f));
        dictMainSection.Add("9" ,   new MyRectData(-52.625f, 19.945f,     32.250f, 14.110f));
        dictMainSection.Add("10",   new MyRectData(-52.625f, -20.160f,    32.250f, 40.320f));
        dictMainSection.Add("11",   new MyRectData(-52.625f, -34.055f,    32.250f, 14.110f));
        dictMainSection.Add("12",   new MyRectData(-52.625f, -10.080f,     6.050f, 20.160f));

        dictSubSection.Add("1-1",   new MyRectData(36.300f, 19.945f,   16.500f, 14.110f));
        dictSubSection.Add("1-2",   new MyRectData(19.800f, 19.945f,   16.500f, 14.110f));
        dictSubSection.Add("2-1",   new MyRectData(36.300f, 6.720f,    16.500f, 13.440f));
        dictSubSection.Add("2-2",   new MyRectData(36.300f, -6.720f,   16.500f, 13.440f));
        dictSubSection.Add("2-3",   new MyRectData(36.300f, -20.160f,  16.500f, 13.440f));
        dictSubSection.Add("3-1",   new MyRectData(36.300f, -34.055f,  16.500f, 14.110f));
        dictSubSection.Add("3-2",   new MyRectData(19.800f, -34.055f,  16.500f, 14.110f));
        dictSubSection.Add("4-1",   new MyRectData(19.800f, 6.720f,     16.500f, 13.440f));
        dictSubSection.Add("4-2",   new MyRectData(19.800f, -6.720f,    16.500f, 13.440f));
        dictSubSection.Add("4-3",   new MyRectData(19.800f, -20.160f,   16.500f, 13.440f));
        dictSubSection.Add("5-1",   new MyRectData( 0.000f, 19.945f,    21.500f, 14.110f));
        dictSubSection.Add("5-2",   new MyRectData(-21.500f, 19.945f,   21.500f, 14.110f));
        dictSubSection.Add("6-1",   new MyRectData( -5.700f,  6.720f,   27.200f, 13.440f));
        dictSubSection.Add("6-2",   new MyRectData( -5.700f, -6.720f,   27.200f, 13.440f));
        dictSubSection.Add("6-3",   new MyRectData( -5.700f, -20.160f,  27.200f, 13.440f));
        dictSubSection.Add("7-1",   new MyRectData(  0.000f, -34.055f,  21.500f, 14.110f));
        dictSubSection.Add("7-2",   new MyRectData(-21.500f, -34.055f,  21.500f, 14.110f));
        dictSubSection.Add("8-1",   new MyRectData(-20.960f,   6.720f,  16.120f, 13.440f));
        dictSubSection.Add("8-2",   new MyRectData(-20.960f,  -6.720f,  16.120f, 13.440f));
        dictSubSection.Add("8-3",   new MyRectData(-20.960f, -20.160f,  16.120f, 13.440f));
        dictSubSection.Add("9-1",   new MyRectData(-36.500f,  19.945f,  16.125f, 14.110f));
        dictSubSection.Add("9-2",   new MyRectData(-52.625f,  19.945f,  16.125f, 14.110f));
        dictSubSection.Add("10-1",   new MyRectData(-52.625f,   6.720f,   32.250f, 13.440f));
        dictSubSection.Add("10-2",   new MyRectData(-52.625f,  -6.720f,   32.250f, 13.440f));
        dictSubSection.Add("10-3",   new MyRectData(-52.625f, -20.160f,   32.250f, 13.440f));
        dictSubSection.Add("11-1",   new MyRectData(-36.500f, -34.055f,   16.125f, 14.110f));
        dictSubSection.Add("11-2",   new MyRectData(-52.625f, -34.055f,   16.125f, 14.110f));

	}
	
    void Start()
    {
        string strTmp           = string.Empty;
        MyRectData rectData     = null;
        RectTransform rectTran  = null;
        // Children are created in the order the dictionary enumerates. That order sets their
        // sibling order, which decides which Image draws on top where rectangles overlap.
        foreach (var pair in dictMainSection)
        {
            strTmp  = pair.Key;
            rectData= pair.Value;
            // Each child is named after its key, for example "3".
            GameObject go = new GameObject(strTmp);
            // SetParent keeps the world position by default, so the resets below set the local
            // state before the final layout is applied.
            go.transform.SetParent(this.transform);
            rectTran = go.AddComponent<RectTransform>();
            rectTran.anchoredPosition = Vector2.zero;
            rectTran.localRotation    = Quaternion.identity;
            rectTran.localScale       = Vector3.one;
            // With the default center anchors, zero offsets collapse the rect to zero size. The
            // lines after the Image set the real position and size relative to the parent's
            // center.
            rectTran.offsetMin        = Vector2.zero;
            rectTran.offsetMax        = Vector2.zero;
            // No sprite is assigned, so each rectangle draws as a plain block of the Image's
            // color.
            UnityEngine.UI.Image image = go.AddComponent<UnityEngine.UI.Image>();

            // anchoredPosition places the pivot relative to the anchor. The default pivot is the
            // center, which matches the center point MyRectData computes.
            rectTran.anchoredPosition = rectData.v2Pos;
            rectTran.sizeDelta = rectData.v2Size;
        }
    }

}
