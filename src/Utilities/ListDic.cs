namespace Common.Utilities {
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

[Serializable]
public class ListDic<TKey, TValue> : IDictionary<TKey, TValue> {

    /// <summary>
    /// Invariant: listKey[i] and listValue[i] are one entry, and dic holds the same pairs. Every
    /// mutation must touch all three, or the index-based getters drift apart.
    /// </summary>
    private List<TKey> listKey;                 //定义一个装键数据的列表
    private List<TValue> listValue;             //定义一个装值数据的列表
    private Dictionary<TKey, TValue> dic;        //定义一个字典

    /// <summary>
    /// 按索引取键
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public TKey IndexOfKey(int i) {
        return listKey [i];
    }

    /// <summary>
    /// 按索引取值
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public TValue IndexOfValue(int i) {
        return listValue [i];
    }

    /// <summary>
    /// 按索引取键值对
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public KeyValuePair<TKey, TValue> IndexOfKeyValue(int i) {
        return new KeyValuePair<TKey, TValue>(listKey [i], listValue [i]);
    }

    /// <summary>
    /// 定义Dictionary
    /// </summary>
    public ListDic() {
        listKey = new List<TKey>();
        listValue = new List<TValue>();
        dic = new Dictionary<TKey, TValue>();
    }


    /// <summary>
    /// 添加一个键值对
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void Add(TKey key, TValue value) {
        // A key already present is ignored without error, so the first value and position stay.
        if (!dic.ContainsKey(key)) {
            dic.Add(key, value);
            listKey.Add(key);
            listValue.Add(value);
        }
    }

    /// <summary>
    /// 是否包含此key值
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool ContainsKey(TKey key) {

        return dic.ContainsKey(key);
    }


    /// <summary>
    /// 获取所有键的集合
    /// </summary>
    public ICollection<TKey> Keys {
        // Returns the internal list itself, so changing it from outside breaks the three-way sync.
        get { return listKey; }
    }

    /// <summary>
    /// 移除Dictionary中的一个键值对
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool Remove(TKey key) {
        // A linear search; the index is needed to remove the matching slot from both lists.
        int index = listKey.IndexOf(key);
        if (index >= 0) {
            listKey.RemoveAt(index);
            listValue.RemoveAt(index);
            dic.Remove(key);
            return true;
        } else { return false; }

    }

    /// <summary>
    /// 当前Key所对应的值
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool TryGetValue(TKey key, out TValue value) {

        return (dic.TryGetValue(key, out value));
    }

    /// <summary>
    /// 获取所有值的集合
    /// </summary>
    public ICollection<TValue> Values {
        get { return listValue; }
    }

    /// <summary>
    /// 当前索引处的值
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public TValue this [TKey key] {
        get { return dic [key]; }
        set {
            if (dic.ContainsKey(key)) {
                dic [key] = value;
                // The value is replaced at its existing index, so the insertion order is kept.
                listValue [listKey.IndexOf(key)] = value;
            } else {
                Add(key, value);
            }
        }
    }

    /// <summary>
    /// add
    /// </summary>
    /// <param name="item"></param>
    public void Add(KeyValuePair<TKey, TValue> item) {
        // Dictionary.Add runs first, so a duplicate key throws before either list changes. Unlike
        // Add(key, value), this overload does not skip duplicates silently.
        dic.Add(item.Key, item.Value);
        listKey.Add(item.Key);
        listValue.Add(item.Value);
    }

    /// <summary>
    /// 清空
    /// </summary>
    public void Clear() {
        dic.Clear();
        listKey.Clear();
        listValue.Clear();
    }

    /// <summary>
    /// 是否包含
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Contains(KeyValuePair<TKey, TValue> item) {

        if (dic.ContainsKey(item.Key)) {
            return EqualityComparer<TValue>.Default.Equals(item.Value, dic [item.Key]);
        } else { return false; }
    }

    /// <summary>
    /// copy
    /// </summary>
    /// <param name="array"></param>
    /// <param name="arrayIndex"></param>
    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
        // No bounds check: array must have Count free slots from arrayIndex, or an
        // IndexOutOfRangeException is thrown partway through.
        for (int i = 0; i < listKey.Count; i++) {
            array [arrayIndex + i] = new KeyValuePair<TKey, TValue>(listKey [i], listValue [i]);
        }

    }

    /// <summary>
    /// count
    /// </summary>
    public int Count {
        get { return listKey.Count; }
    }

    /// <summary>
    /// 是否允许插入
    /// </summary>
    public bool IsReadOnly {
        get { return false; }
    }

    /// <summary>
    /// remove
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Remove(KeyValuePair<TKey, TValue> item) {
        return Remove(item.Key);
    }

    /// <summary>
    /// 取得枚举
    /// </summary>
    /// <returns></returns>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
        // Yields in insertion order by reading the lists at each step.
        for (int i = 0; i < listKey.Count; i++) {
            yield return new KeyValuePair<TKey, TValue>(listKey [i], listValue [i]);
        }
    }


    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
}
