/*
 * Sets up the Java base with class UnityPlayer and its static member currentActivity.
 */
using UnityEngine;

public class SDKAndroidInstance:CCCallJavaInstance<SDKAndroidInstance>
{
   protected override void init()
   {
       ClassFullName = "com.unity3d.player.UnityPlayer";
       InitJavaStaictInstance("currentActivity");
   }
}
