/*
 * Sets a label's color from a Toggle's current state each time SetMyColor is called.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangeTxtColor : MonoBehaviour
{
    public Text     _txt;
    public Toggle   _toggle;
    public Color    _OnColor;
    public Color _OffColor;

    void Awake()
    {
    }

    public void SetMyColor()
    {
        if (_toggle.isOn)
        {
            _txt.color = _OnColor;
        }
        else
        {
            _txt.color = _OffColor;
        }
    }
}
