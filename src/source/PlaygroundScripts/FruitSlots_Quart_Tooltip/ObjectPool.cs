/*
 * Keeps reusable instances of a prefab under one parent, handing out inactive ones and creating
 * more only when none are free. Awake fills the pool, then StartThis runs after a 0.05 delay
 * through OnDelay and hides every item so all start out available.
 */
using ZalmeNo.Base;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class ObjectPool<T> : MonoBehaviourLight where T : MonoBehaviour
{
    public T prefab;
    public int sizeStart;
    public Transform parent;
    private List<T> _items = new List<T>();

    private void Awake()
    {
        Init();
        OnDelay(StartThis, 0.05f);
    }

    protected void Init()
    {
        _items = new List<T>();
        for (int i = 0; i < sizeStart; i++)
        {
            CreateNewItem();
        }
    }

    protected void StartThis()
    {
        _items.ForEach(t => { t.gameObject.SetActive(false); });
    }

    private T CreateNewItem()
    {
        var item = Instantiate(prefab, parent);
        item.gameObject.SetActive(true);
        _items.Add(item);

        return item;
    }

    public T GetItem()
    {
        // Whether an item is in use depends only on whether it is active, so anything that
        // deactivates an item returns it to the pool.
        var item = _items.FirstOrDefault(i => !i.gameObject.activeSelf);

        if (item == null)
        {
            item = CreateNewItem();
        }

        item.gameObject.SetActive(true);

        return item;
    }

    public int CountActive()
    {
        return _items.Count(t => t.gameObject.activeSelf);
    }

    public void ResetPool()
    {
        _items.ForEach(t => { t.gameObject.SetActive(false); });
    }

    public List<T> GetListAll()
    {
        // Returns the pool's own list rather than a copy, so callers that change it change the
        // pool.
        return _items;
    }
}
