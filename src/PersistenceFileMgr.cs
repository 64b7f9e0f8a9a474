/*
 * Stores the serialized dictionary in a file, using BinaryFormatter, at a path chosen by the
 * subclass. Import writes the file and Export reads it back.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.Collections.Generic;

public abstract class PersistenceFileMgr<T>: PersistenceDataMgr<T> where T : PersistenceFileMgr<T>
{
    protected abstract string GetPersistenceFilePath();

    public override void Import(Dictionary<string,object> serializedData)
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // File.Create replaces any existing file, so every save rewrites the whole file.
        FileStream fileStream = File.Create(GetPersistenceFilePath());
        binaryFormatter.Serialize(fileStream, serializedData);
        fileStream.Close();
    }

    public override Dictionary<string,object> Export()
    {
        Dictionary<string,object> ret = null;
        // A missing file, or a file that cannot be read as the expected dictionary, yields an
        // empty dictionary; an unreadable file is deleted first.
        if (File.Exists(GetPersistenceFilePath()))
        {
            FileStream fileStream = File.Open(GetPersistenceFilePath(), FileMode.Open);
            try
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                ret = (Dictionary<string,object>)binaryFormatter.Deserialize(fileStream);
                fileStream.Close();
                return ret;
            }
            catch (Exception)
            {
                fileStream.Close();
                File.Delete(GetPersistenceFilePath());
            }
        }
        ret = new Dictionary<string,object>();
        return ret;
    }

}
