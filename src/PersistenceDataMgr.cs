/*
 * Generic singleton base that moves values between fields marked with a chosen attribute and a
 * dictionary keyed by Type.FieldName, leaving the storage itself to subclasses. Holders are
 * registered either as instances or as static types. Save only raises a flag; the next LateUpdate
 * reads every registered field into the dictionary and passes it to Import. Load works the other
 * way round: Export supplies the dictionary, and each registered field with a matching key is set
 * from it.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Text;
using Sellaria;

public abstract class PersistenceDataMgr<T> : PersistentSingletonComponent<T> where T : PersistenceDataMgr<T>
{
    public abstract Type GetAttributeType();
    public abstract void Import(Dictionary<string, object> serializedData);
    public abstract Dictionary<string, object> Export();

    /// <summary>
    /// Current key-to-value snapshot. Load replaces it and FlushSave rebuilds it; it must be
    /// non-null before the read and write methods run.
    /// </summary>
    protected Dictionary<string,object> m_serializedData ;
    protected ArrayList m_registeredDataHolder=new ArrayList();
    protected ArrayList m_registeredStaticDataHolder = new ArrayList();
    /// <summary>
    /// Save sets this flag and FlushSave clears it, so several Save calls in one frame produce a
    /// single write.
    /// </summary>
    private bool m_shouldSave;

    public virtual int GetDefaultMultiplicity(Attribute attribute)
    {
        return 0;
    }

    private bool ContainsAttributeField(Type type)
    {
        IEnumerable<FieldInfo> fis = ReflectionUtils.GetAllFieldInfos(type);
        foreach (FieldInfo fi in fis)
        {
            object[] atts = fi.GetCustomAttributes(GetAttributeType(), false);
            if (atts.Length > 0)
            {
                return true;
            }
        }
        return false;
    }

    public List<FieldInfo> GetAttributeFields(Type type)
    {
        List<FieldInfo> fieldInfoList = new List<FieldInfo>();
        IEnumerable<FieldInfo> fis = ReflectionUtils.GetAllFieldInfos(type);
        foreach (FieldInfo fi in fis)
        {
            object[] atts = fi.GetCustomAttributes(GetAttributeType(), false);
            if (atts.Length > 0)
            {
                fieldInfoList.Add(fi);
            }
        }
        return fieldInfoList;
    }

    /// <summary>
    /// Scans the assembly that defines the attribute type for concrete classes with at least one
    /// attributed field, mapping each such type to its full name.
    /// </summary>
    public Hashtable GetType2BaseDir()
    {
        Hashtable type2BaseDir = new Hashtable();

        IEnumerable<Type> objTypes = Assembly.GetAssembly(GetAttributeType()).GetTypes().Where(t => (t.IsClass && !t.IsAbstract));
        foreach (Type objType in objTypes)
        {
            if (ContainsAttributeField(objType))
                type2BaseDir.Add(objType, objType.FullName);
        }
        return type2BaseDir;
    }

    public Dictionary<string,object> GetSerializedData()
    {
        // Loads the data the first time it is requested.
        if (m_serializedData == null)
        {
            Load();
        }
        return m_serializedData;
    }

    public void RegisterDataHolder(object holder)
    {
        m_registeredDataHolder.Add(holder);
    }

    public void RegisterStaticDataHolder(Type holderType)
    {
        m_registeredStaticDataHolder.Add(holderType);
    }

    /// <summary>
    /// The default key is the reflected type's full name, a dot, and the field name, for example
    /// Shop.price. The Write methods build the same form from the owner's type.
    /// </summary>
    public virtual string GetKey(FieldInfo fi)
    {
        return fi.ReflectedType.FullName + "." + fi.Name;
    }

    public virtual string GetAliasKey(FieldInfo fi)
    {
        return GetKey(fi);
    }

    public virtual FieldInfo GetFieldInfo(string key)
    {
        // The key is split on dots: the first part names the type and the second names the field.
        // Null is returned when no attributed field has that name.
        string[] keyComponents = key.Split('.');
        Type objType = Assembly.GetAssembly(this.GetType()).GetType(keyComponents[0]);
        List<FieldInfo> fis = GetAttributeFields(objType);
        for (int i = 0; i < fis.Count; i++) {
            if(fis[i].Name==keyComponents[1])
            {
                return fis[i];
            }
        }
        return null;
    }

    public virtual FieldInfo GetFieldInfoFromAliasKey(string key)
    {
        return GetFieldInfo(key);
    }

    public void ReadSerializedDataFromGame(object registeredObj)
    {
        Type objType = registeredObj.GetType();
        // Static fields are included along with instance fields, so a registered instance also
        // saves the static fields of its type.
        FieldInfo[] fis = objType.GetFields(BindingFlags.Instance|BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic);
        for (int i = 0; i < fis.Length; i++)
        {
            Attribute[] fiAttributes = System.Attribute.GetCustomAttributes(fis[i], GetAttributeType());
            if (fiAttributes.Length>0) {
                string key = GetKey(fis[i]);
                object value = fis[i].GetValue (registeredObj);
                m_serializedData [key] = value; 
            }
        }
    }

    public void ReadSerializedStaticDataFromGame(Type registeredType)
    {
        FieldInfo[] fis = registeredType.GetFields(BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic);
        for (int i = 0; i < fis.Length; i++)
        {
            Attribute[] fiAttributes = Attribute.GetCustomAttributes (fis [i], GetAttributeType());
            if (fiAttributes.Length > 0) {
                string key = GetKey (fis [i]);
                // Static values are read with a null target.
                object value = fis [i].GetValue (null);
                m_serializedData [key] = value; 
            }
        }
    }

    protected void ReadSerializedDataFromGame()
    {
        // Cleared first so the snapshot holds only fields of the holders registered now.
        m_serializedData.Clear();
        for (int i = 0; i < m_registeredDataHolder.Count; i++)
        {
            ReadSerializedDataFromGame(m_registeredDataHolder[i]);
        }
        for (int i = 0; i < m_registeredStaticDataHolder.Count; i++)
        {
            ReadSerializedStaticDataFromGame((Type)m_registeredStaticDataHolder[i]);
        }
    }

    public void Save()
    {
        m_shouldSave = true;
    }

    /// <summary>
    /// Deferring the write to LateUpdate runs it after the frame's Update calls, so changes made
    /// later in the same frame are included.
    /// </summary>
    private void LateUpdate()
    {
        if (m_shouldSave)
        {
            FlushSave();
        }
    }

    private void FlushSave()
    {
        m_shouldSave = false;
        // Fields are read before Import so the storage receives the current game values.
        ReadSerializedDataFromGame();
        Import(m_serializedData);
    }

    protected virtual void SetFieldInfoValue(object owner, object value, FieldInfo fi)
    {
        fi.SetValue(owner, value);
    }

    /// <summary>
    /// Fields with no matching key keep their current value. For each field the key builder is cut
    /// back to the type prefix, so only the field name is appended again.
    /// </summary>
    public void WriteSerializedDataToGame(object owner)
    {
        FieldInfo[] fis = owner.GetType().GetFields(BindingFlags.Instance|BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic);
        StringBuilder keyBuilder = new StringBuilder();
        keyBuilder.Append(owner.GetType().FullName).Append(".");
        int originalLength = keyBuilder.Length;
        for (int i = 0; i < fis.Length; i++)
        {
            Attribute[] fiAttributes = System.Attribute.GetCustomAttributes(fis[i], GetAttributeType());
            if (fiAttributes.Length>0) {
                keyBuilder.Length=originalLength;
                keyBuilder.Append(fis[i].Name);
                string key = keyBuilder.ToString();
                object value;
                if (m_serializedData.TryGetValue(key, out value))
                {
                    SetFieldInfoValue(owner, value, fis[i]);
                }
            }
        }
    }

    public void WriteSerializedStaticDataToGame(Type ownerType)
    {
        FieldInfo[] fis = ownerType.GetFields(BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic);
        StringBuilder keyBuilder =new StringBuilder();
        keyBuilder.Append(ownerType.FullName).Append(".");
        int originalLength = keyBuilder.Length;
        for (int i= 0; i < fis.Length; i++)
        {
            Attribute[] fiAttributes = Attribute.GetCustomAttributes (fis [i], GetAttributeType());
            if (fiAttributes.Length==0) {
                continue;
            }
            keyBuilder.Length=originalLength;
            keyBuilder.Append(fis[i].Name);
            string key = keyBuilder.ToString();
            object value;
            if (m_serializedData.TryGetValue(key, out value))
            {
                // Static fields are set with a null owner.
                SetFieldInfoValue (null, value, fis[i]);
            }
        }
    }

    /// <summary>
    /// An exception from any holder stops the remaining writes and is caught here, so holders after
    /// it keep their current values.
    /// </summary>
    public void WriteSerializedDataToGame()
    {
        try
        {
            for (int i = 0; i < m_registeredDataHolder.Count; ++i)
            {
                WriteSerializedDataToGame(m_registeredDataHolder[i]);
            }
            for (int i = 0; i < m_registeredStaticDataHolder.Count; i++)
            {
                WriteSerializedStaticDataToGame((Type)m_registeredStaticDataHolder[i]);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The data supplied by Export then overwrites the registered fields.
    /// </summary>
    public void Load()
    {
        m_serializedData=Export();
        WriteSerializedDataToGame();
    }
}
