/*
 * Two data holders: ThreadEvent carries a key with a parameter list, and NotiData carries an event
 * name with one parameter.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 线程事件
/// </summary>
public class ThreadEvent {
    public string Key;
    public List<object> evParams = new List<object>();
}

/// <summary>
/// 事件数据
/// </summary>
public class NotiData {
    public NotiData(string name, object param) {
        evName = name;
        evParam = param;
    }

    public String evName;
    public System.Object evParam;
}
