/*
 * Shows one of two objects and tints an optional label according to a Toggle's state.
 * OnValueChanged does the switch, and Start applies it once, only when the toggle begins on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

///*****************************************
///* 功能：改变背景图片
///*****************************************/

public class ChangeBgImg : MonoBehaviour
{

    public GameObject goOn;

    public GameObject goOff;
    /// <summary>
    /// 状态改变的Toggle
    /// </summary>
    public Toggle toggle;
    /// <summary>
    /// 文字
    /// </summary>
    public Text txt;
    /// <summary>
    /// 选中时的颜色
    /// </summary>
    public Color trueColor;
    /// <summary>
    /// 未选中时的颜色
    /// </summary>
    public Color FalseColor;

    void Start()
    {
        // When the toggle starts off, goOn, goOff and the label keep whatever state the scene
        // gives them until OnValueChanged runs.
        if (toggle.isOn)
        {
            OnValueChanged();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnValueChanged()
    {
        if (toggle.isOn)
        {
            goOn.SetActive(true);
            goOff.SetActive(false);
            // txt may be left unassigned, but goOn and goOff may not.
            if (txt != null)
            {
                txt.color = trueColor;
            }
        }
        else
        {
            goOn.SetActive(false);
            goOff.SetActive(true);
            if (txt != null)
            {
                txt.color = FalseColor;
            }

        }
    }
}
