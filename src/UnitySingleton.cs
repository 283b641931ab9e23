/*
 * Keeps a static reference to the most recently awakened component of type T and clears it when
 * that component is destroyed.
 */
using UnityEngine;

/// <summary>
/// 功能：
/// 组件单例基类，Instance 为场景中存活的组件，没有时为 null
/// </summary>
/// <typeparam name="T"></typeparam>
public class UnitySingleton<T> : MonoBehaviour where T : UnitySingleton<T>
{
    private static T instance = null;

    /// <summary>
    /// 当前存活的组件，没有或已销毁时为 null
    /// </summary>
    public static T Instance
    {
        get
        {
            // 已销毁的组件与 null 相等，此时视为没有单例
            if (instance == null)
            {
                instance = null;
                return null;
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Debug.LogWarning(string.Format("{0} 单例已存在：{1}", typeof(T).Name, instance.name));
        }
        // A later Awake replaces an earlier instance after the warning. Subclasses that override
        // Awake must call base.Awake to register.
        instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the reference, so destroying an older duplicate
        // leaves the newer one in place.
        if (instance == this)
        {
            instance = null;
        }
    }
}
