/*
 * Abstract base for UI screens that are given data and take part in page navigation. Subclasses
 * report the data type they accept and implement Init, DataBind and Hide. They get pooled prefabs
 * through the UIPool set with SetPool, and ask for a page change by raising UIRequestsNavigation.
 * Tasks and coroutines go through threadScheduler. Unity's StartCoroutine, StopAllCoroutines and
 * StopCoroutine(IEnumerator) are hidden behind versions that throw, so coroutine work in
 * subclasses goes through the scheduler instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ContentEngine.Services.Navigation;
using FullInspector;
using UnityEngine;
using PELVENIX.Async;

public abstract class UI : BaseBehavior
{
    public delegate void UINavigationRequestDelegate(UI sender, NavigationPage targetPage);
    public event UINavigationRequestDelegate UIRequestsNavigation;

    [ShowInInspector]
    public string RendererName { get; set; }

    [HideInInspector]
    public string ID;

    /// <summary>
    /// This must be assigned before any schedule, cancel or coroutine helper is called, since they
    /// use it without a null check.
    /// </summary>
    [HideInInspector] public ISingleThreadScheduler threadScheduler;

    /// <summary>
    /// Set through SetPool, and the GetPrefab and ReturnPrefab helpers need it to be set first.
    /// </summary>
    private UIPool _pool;
    #region Abstracts

    public abstract Type GetDataType();

    public abstract void Init();

    public abstract IEnumerator DataBind(object data, bool animated);

    public abstract IEnumerator Hide(bool animated);

    #endregion

    protected virtual void Start()
    {
        {
            // If the first child is named "temp" and has a Text, that label is moved up by its own
            // height times this object's sibling index and shows this object's name; for example,
            // a height of 20 and an index of 3 shift both offsets up by 60.
            if (transform.childCount > 0)
            {
                var child = transform.GetChild(0).gameObject;
                if (child.name == "temp")
                {
                    var childText = child.GetComponent<UnityEngine.UI.Text>();
                    if (childText != null)
                    {
                        var childRect = (RectTransform)childText.transform;
                        var height = childRect.offsetMax.y - childRect.offsetMin.y;
                        childRect.offsetMin = new Vector2(childRect.offsetMin.x, childRect.offsetMin.y + transform.GetSiblingIndex() * height);
                        childRect.offsetMax = new Vector2(childRect.offsetMax.x, childRect.offsetMax.y + transform.GetSiblingIndex() * height);
                        childText.text = gameObject.name;
                    }
                }
            }
        }

    }

    public void SetPool(UIPool pool)
    {
        this._pool = pool;
    }

    protected T GetPrefab<T>(string prefabPath) where T : MonoBehaviour
    {
        bool isNew;
        // The pool's isNew flag is thrown away, so callers cannot tell whether they got a reused
        // object or a new one.
        return _pool.Get<T>(prefabPath, out isNew);
    }

    protected GameObject GetPrefab(string prefabPath)
    {
        bool isNew;
        return _pool.Get(prefabPath, out isNew);
    }

    protected void ReturnPrefab<T>(string prefabPath, T obj) where T : MonoBehaviour
    {
        _pool.Put<T>(prefabPath, obj);
    }

    protected void ReturnPrefab(string prefabPath, GameObject obj)
    {
        _pool.Put(prefabPath, obj);
    }

    public void RequestNavigation(NavigationPage targetPage)
    {
        // An event with no subscribers is null, so the request is silently dropped when nothing
        // listens.
        if (UIRequestsNavigation != null)
        {
            UIRequestsNavigation(this, targetPage);
        }
    }

    protected void ScheduleTask(Action newTask, string taskName = null, float delaySeconds = 0f)
    {
        threadScheduler.Schedule(newTask, taskName, delaySeconds);
    }

    protected void CancelTask(string taskName)
    {
        threadScheduler.Cancel(taskName);
    }

    protected V3Coroutine ScheduleCoroutine(IEnumerator enumerator, string coroutineName = null)
    {
        return threadScheduler.ScheduleCoroutine(enumerator, coroutineName);
    }

    protected void StopCoroutine(string coroutineName)
    {
        threadScheduler.StopCoroutine(coroutineName);
    }

    protected void StopCoroutine(V3Coroutine coroutineObject)
    {
        threadScheduler.StopCoroutine(coroutineObject);
    }

    /// <summary>
    /// Because these use new rather than override, the throwing versions apply only to calls made
    /// through a UI-typed reference; a call through a MonoBehaviour reference still reaches Unity's
    /// method.
    /// </summary>
    public new Coroutine StartCoroutine(IEnumerator routine)
    {
        throw new Exception("Please use ScheduleCoroutine() in UI subclasses.");
    }

    public new void StopAllCoroutines()
    {
        throw new Exception("StopAllCoroutines is not supported in UI subclasses. Please explicitly track coroutines and use StopCoroutine() instead.");
    }

    public new void StopCoroutine(IEnumerator routine)
    {
        throw new Exception("Please use a V3Coroutine object to StopCoroutine() in UI subclasses.");
    }
}
