using UnityEngine;

public class AutoCanvas : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // When the screen is wider than about 16:9 (1.78), the canvas matches by height. This runs
        // only once, at Start.
        float ratio = (float)Screen.width/(float)Screen.height;
        //1624/768
        if(ratio>1.78f)
        {
            this.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 1f;
        }        
    }

    // Update is called once per frame
    void Update () {

    }
}
