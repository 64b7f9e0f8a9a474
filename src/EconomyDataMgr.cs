/*
 * Maps economy data between externally supplied keys and fields marked with the Export attribute.
 * Init registers each type that has exported fields: as an instance holder if a singleton instance
 * is found, otherwise as a static holder. It then builds an alias-to-key table. Load uses that
 * table to rename incoming entries to internal Type.Field keys and writes them into the fields. An
 * Export id lets a field be addressed as Type.id instead of Type.FieldName.
 */
using UnityEngine;
using Sellaria;
using System.Collections.Generic;
using System.Reflection;
using System;
using System.Collections;

/// <summary>
/// Marks a field for persistence by this manager. A non-empty id replaces the field name in the
/// field's alias key, and GetDefaultMultiplicity returns the stored multiplicity.
/// </summary>
public class Export : Attribute
{
    public string m_id;
    public int m_defaultMultiplicity=0;

    public Export(string id)
    {
        this.m_id = id;
    }

    public Export(string id, int defaultMultiplicity):this(id)
    {
        this.m_defaultMultiplicity = defaultMultiplicity;
    }
}


public class EconomyDataMgr : PersistenceScriptableObjectMgr<EconomyDataMgr>
{
    /// <summary>
    /// Separates a key from a list index in multi-value entries; for example, "Type.id:2" is the
    /// third element.
    /// </summary>
    public const string ALIAS_KEY_MULTIVALUE_INDEX = ":";

    public override Type GetAttributeType()
    {
        return typeof(Export);
    }

    public override int GetDefaultMultiplicity(Attribute attribute)
    {
        if (attribute.GetType () != GetAttributeType ()) {
            return base.GetDefaultMultiplicity (attribute);
        }
        return ((Export)attribute).m_defaultMultiplicity;
    }

    protected override string GetScriptableObjectName()
    {
        return EconomyDataMgr.c_economyDataHolderName;
    }

    public override string GetAliasKey(FieldInfo fi)
    {
        Export exportAttribute=(Export)System.Attribute.GetCustomAttribute(fi, GetAttributeType());
        // Example: a field price on type Shop marked Export("cost") gets the alias Shop.cost; with
        // an empty id the alias falls back to Shop.price.
        return string.IsNullOrEmpty(exportAttribute.m_id) ? base.GetAliasKey(fi) : fi.ReflectedType.FullName + "." + exportAttribute.m_id;
    }

    public override FieldInfo GetFieldInfoFromAliasKey(string aliasKey)
    {
        // Only the text before the first dot is used as the type name. Each exported field of that
        // type is then matched against the full alias.
        string[] keyComponents = aliasKey.Split('.');
        Type objType = Assembly.GetAssembly(this.GetType()).GetType(keyComponents[0]);
        List<FieldInfo> fis = GetAttributeFields(objType);
        for (int i = 0; i < fis.Count; i++)
        {
            if (aliasKey == GetAliasKey(fis[i]))
            {
                return fis[i];
            }
        }
        return base.GetFieldInfoFromAliasKey(aliasKey);
    }

    public delegate void SetupFinishedHandler();

    private const string c_economyDataHolderName = "EconomyDataHolder";
    /// <summary>
    /// Maps each alias key to its internal Type.FieldName key. FillFieldAliasKey2Key builds it
    /// during Init.
    /// </summary>
    private Hashtable m_fieldAliasKey2Key;

    private string GetKeyFromAlias(string aliasKey)
    {
        // Returns null for an unknown alias, which is how Load drops such entries.
        return (m_fieldAliasKey2Key.ContainsKey (aliasKey)) ? (string)m_fieldAliasKey2Key[aliasKey] : null;
    }

    private void FillFieldAliasKey2Key()
    {
        m_fieldAliasKey2Key = new Hashtable();
        Hashtable type2BaseDir = GetType2BaseDir();
        foreach (Type t in type2BaseDir.Keys)
        {
            List<FieldInfo> fis = GetAttributeFields(t);
            for (int i = 0; i < fis.Count; i++)
            {
                FieldInfo fi= fis[i];
                m_fieldAliasKey2Key[GetAliasKey(fi)]=GetKey(fi);
            }
        }
    }

    /// <summary>
    /// Replaces all serialized data. Entries whose key is not a known alias are skipped, so the
    /// fields they would have set keep their current values. Init must run first, because it
    /// creates both the alias table and the dictionary.
    /// </summary>
    public void Load(Dictionary<string,object> sourceData)
    {
        m_serializedData.Clear();
        foreach(string key in sourceData.Keys)
        {
            string mappedKey = GetKeyFromAlias(key);
            if (mappedKey != null)
            {
                m_serializedData[mappedKey]=sourceData[key];
            }
        }
        WriteSerializedDataToGame();
    }

    public void Init()
    {
        // Types with a singleton instance become instance holders and all remaining types become
        // static holders, so each type is registered only once.
        ICollection staticDataHolderTypes = GetType2BaseDir().Keys;
        ArrayList registeredObjs = ReflectionUtils.TryGetSingletonInstances(staticDataHolderTypes);
        for (int i = 0; i < registeredObjs.Count; i++)
        {
            RegisterDataHolder(registeredObjs[i]);
        }
        ArrayList registeredStaticObjs = new ArrayList(staticDataHolderTypes);
        for (int i = 0; i < registeredObjs.Count; i++)
        {
            registeredStaticObjs.Remove(registeredObjs[i].GetType());
        }
        for (int i = 0; i < registeredStaticObjs.Count; i++)
        {
            RegisterStaticDataHolder((Type)registeredStaticObjs[i]);
        }
        FillFieldAliasKey2Key();
        m_serializedData = new Dictionary<string, object>();
    }

}
