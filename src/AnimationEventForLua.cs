/*
 * Forwards animation events on this object to the Lua function eventfromCS, passing the playing
 * clip's name, the event's string parameter and the object's Animation component.
 */
using LuaFramework;
using UnityEngine;

public class AnimationEventForLua : MonoBehaviour
{
    LuaManager luaMgr;
    Animation ani;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void onEvent(AnimationEvent anievent)
    {
        // Both lookups wait until the first event and are then cached in the fields for later
        // events.
        if (null == luaMgr)
        {
            luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
        }

        if (null == ani)
        {
            ani = this.gameObject.GetComponent<Animation>();
        }


        string animationName = anievent.animationState.clip.name;
        luaMgr.CallFunction("eventfromCS", animationName, anievent.stringParameter, ani);
    }
}
