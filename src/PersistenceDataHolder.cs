/*
 * Keeps persistence data in an asset as a sorted list of string key/value pairs and exposes it as
 * a dictionary. GetPersistenceData builds the dictionary lazily from the list, turning keys of the
 * form name:index into list elements. ToKeyValueDefs flattens the dictionary back into the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PersistenceDataHolder : ScriptableObject
{

    [System.Serializable]
    public class KeyValueDef : System.IComparable<KeyValueDef>
    {
        public string key;
        public string value;

        public int CompareTo(KeyValueDef other)
        {
            return key.CompareTo(other.key);
        }
    }

    [SerializeField]
    private List<KeyValueDef> m_keyValueDefs;

    private Dictionary<string, object> m_persistenceData;

    /// <summary>
    /// Any key containing the separator is treated as multi-value, and the text after its first
    /// occurrence must parse as an int. Example: "Car.hp:2" with value "5" added to an empty target
    /// maps Car.hp to the list null, null, "5", with the missing slots left null.
    /// </summary>
    public static void AddKeyValueEntry(Dictionary<string, object> target, string key, string value)
    {
        if (!key.Contains(EconomyDataMgr.ALIAS_KEY_MULTIVALUE_INDEX))
        {
            target[key] = value;
            return;
        }
        int keyIndexStartPos = key.IndexOf(EconomyDataMgr.ALIAS_KEY_MULTIVALUE_INDEX);
        int index = int.Parse(key.Substring(keyIndexStartPos + 1));
        key = key.Substring(0, keyIndexStartPos);
        object objValue;
        if (!target.TryGetValue(key,out objValue))
        {
            objValue = new ArrayList();
            target[key] = objValue;
        }
        ArrayList myValues = (ArrayList)objValue;
        if (myValues.Count <= index)
        {
            do
            {
                myValues.Add(null);
            } while (myValues.Count <= index);
        }
        myValues[index] = value;
    }

    private Dictionary<string, object> FromKeyValueDefs()
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();
        for (int i = 0; i < m_keyValueDefs.Count; ++i)
        {
            AddKeyValueEntry(ret, m_keyValueDefs[i].key, m_keyValueDefs[i].value);
        }
        return ret;
    }
    public Dictionary<string, object> GetPersistenceData()
    {
        // Built only once; later changes to the list are not seen until SetPersistenceData
        // replaces the cached dictionary.
        if (m_persistenceData == null)
        {
            m_persistenceData = FromKeyValueDefs();
        }
        return m_persistenceData;
    }

    public void ToKeyValueDefs()
    {
        // Does nothing if the dictionary was never loaded or set. Null list elements are skipped,
        // so reloading pads their slots with null again; every other value is stored through
        // ToString.
        if (m_persistenceData == null)
            return;
        m_keyValueDefs = new List<KeyValueDef>();
        foreach (KeyValuePair<string, object> pair in m_persistenceData)
        {
            IList list = pair.Value as IList;
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i] == null)
                        continue;
                    KeyValueDef item = new KeyValueDef();
                    item.key = pair.Key + EconomyDataMgr.ALIAS_KEY_MULTIVALUE_INDEX + i;
                    item.value = list[i].ToString();
                    m_keyValueDefs.Add(item);
                }
                continue;
            }
            KeyValueDef kvd = new KeyValueDef();
            kvd.key = pair.Key;
            kvd.value = pair.Value.ToString();
            m_keyValueDefs.Add(kvd);
        }
        // Sorted by key so the stored list has a stable order.
        m_keyValueDefs.Sort();
    }

    public void SetPersistenceData(Dictionary<string,object> source)
    {
       // Copies the entries into a new dictionary, but list values inside it are still shared with
       // the source.
       m_persistenceData= new Dictionary<string, object>(source);
    }
}
