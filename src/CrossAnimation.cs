using UnityEngine;

/// <summary>
/// Buttons and keys each cross-fade into a clip on myAni; QueueMode.PlayNow starts it at once
/// rather than after the current clip ends.
/// </summary>
public class CrossAnimation: MonoBehaviour {
    public Animation myAni;
    Quaternion tlo = new Quaternion();
    Vector3 bpos = Vector3.zero;
    void Start() {}

    void OnGUI()
    {
	    if (GUI.Button(new Rect(0, 10, 100, 30), "move90"))  
            myAni.CrossFadeQueued("Daiqiu90",0.5f,QueueMode.PlayNow);
        if (GUI.Button(new Rect(0, 60, 100, 30), "DuanChuan"))  
            myAni.CrossFadeQueued("IdleToChangChuan_-45", 0.5f, QueueMode.PlayNow);  
        // Input.GetKeyDown holds for the whole frame while OnGUI runs once for each event, so the
        // keys are read in the frame's repaint alone.
        if (Event.current.type != EventType.Repaint)
            return;
        if (Input.GetKeyDown(KeyCode.W))
            myAni.CrossFadeQueued("Pao_DaiQiu_R_JiaoBei", 0.5f, QueueMode.PlayNow);
        if (Input.GetKeyDown(KeyCode.E))
            myAni.CrossFadeQueued("PaoDaiQiu-Idle", 0.5f, QueueMode.PlayNow);
        if (Input.GetKeyDown(KeyCode.R))
            myAni.CrossFadeQueued("duanchuan45", 0.5f, QueueMode.PlayNow);
    // T plays the same clip as the DuanChuan button but fades in 0.3 seconds instead of 0.5.
    if (Input.GetKeyDown(KeyCode.T))
        myAni.CrossFadeQueued("IdleToChangChuan_-45", 0.3f, QueueMode.PlayNow);
    }
}
