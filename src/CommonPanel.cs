/*
 * A Unity component that exposes the last-awakened instance through a static accessor and lets
 * callers detach its children or set the depth of its UIPanel.
 */
using UnityEngine;  

public class CommonPanel : MonoBehaviour {

    //-------------
    //-- 静态变量 --
    //-------------

    static CommonPanel _instance = null;               // 实例

    /// <summary>
    /// 类实例
    /// </summary>
    public static CommonPanel Instance {
        // Null until some instance has run Awake.
        get { return _instance; }
    }

    //-------------
    //-- 公共函数 --
    //-------------

    /// <summary>
    /// 清理
    /// </summary>
    public void Clear() {
        // Children are unparented, not destroyed.
        transform.DetachChildren();
    }

    /// <summary>
    /// 设置深度
    /// </summary>
    public void SetDepth(int depth) {
        // Requires a UIPanel on the same GameObject.
        GetComponent<UIPanel>().depth = depth;
    }

    //---------------------
    //-- MonoBehaviour函数 --
    //---------------------

    void Awake () {
        // With several panels, the last one awakened replaces the earlier ones.
        _instance = this;
    }

   
    /// <summary>
    /// 释放资源
    /// </summary>
    void Destroy() {
        Clear();
        _instance = null;
    }
}
