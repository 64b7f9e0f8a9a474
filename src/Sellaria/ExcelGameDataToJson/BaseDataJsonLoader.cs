using System;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace Sellaria.ExcelGameDataToJson
{
	// Loads the game data JSON (exported from the workbook) from Resources into its container type and hands it to the callback.
	public class BaseDataJsonLoader
	{
		public delegate void ImportNewDataCallback(BaseDataContainer dataContainer);

		private static string s_resourcePath;
		private static SerializationBinder s_binder;
		private static Type s_containerType;
		private static ImportNewDataCallback s_callback;

		public static void Init(string fileName, SerializationBinder binder, Type containerType, string folder, ImportNewDataCallback callback)
		{
			s_resourcePath = (folder == null ? "" : folder + "/") + Path.GetFileNameWithoutExtension(fileName);
			s_binder = binder;
			s_containerType = containerType;
			s_callback = callback;
		}

		public static void Import()
		{
			TextAsset json = Resources.Load<TextAsset>(s_resourcePath);
			JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, Binder = s_binder };
			BaseDataContainer data = (BaseDataContainer)JsonConvert.DeserializeObject(json.text, s_containerType, settings);
			s_callback(data);
		}
	}
}
