using System;
using UnityEngine;

/// <summary>
/// Singleton base for classes that hold a Java object read from a static field of the Java
/// class ClassFullName. The subclass sets ClassFullName in init() and reads its field there.
/// </summary>
public class CCCallJavaInstance<T> where T : CCCallJavaInstance<T>, new() {
    private static T instance;
    private static readonly object lockObj = new object();

    private AndroidJavaObject javaInstance;

    protected string ClassFullName;

    public static T Instance {
        get {
            lock (lockObj) {
                if (instance == null) {
                    // Set before init so that init may use Instance without creating another.
                    instance = new T();
                    instance.init();
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// The Java object read by InitJavaStaictInstance; null before that or when it failed.
    /// </summary>
    public AndroidJavaObject JavaInstance {
        get { return javaInstance; }
    }

    protected virtual void init() {
        Debug.LogWarning(typeof(T).Name + " holds no Java object: init() is not overridden");
    }

    protected void InitJavaStaictInstance(string fieldName) {
        try {
            AndroidJavaClass javaClass = new AndroidJavaClass(ClassFullName);
            javaInstance = javaClass.GetStatic<AndroidJavaObject>(fieldName);
        }
        catch (Exception e) {
            javaInstance = null;
            Debug.LogError("read " + ClassFullName + "." + fieldName + " failed: " + e.Message);
        }
    }
}
