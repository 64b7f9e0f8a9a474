/*
 * Base class for persistence managers whose data lives in a PersistenceDataHolder asset. The asset
 * is loaded from Resources under the name the subclass supplies. Import hands a dictionary to the
 * holder and has it rebuild its key-value defs, and Export returns a copy of the holder's data.
 * SetFieldInfoValue converts each raw value to the field's type before storing it. Conversion
 * covers enums, comma- or dot-decimal numbers, strings, nested lists into multidimensional arrays,
 * List<T> and ArrayList, and otherwise Convert.ChangeType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public abstract class PersistenceScriptableObjectMgr<T> : PersistenceDataMgr<T> where T : PersistenceScriptableObjectMgr<T> {
	[SerializeField]
	protected PersistenceDataHolder m_persistenceDataHolder;

	protected abstract string GetScriptableObjectName();

	/// <summary>
	/// An inspector-assigned holder takes precedence, and Resources.Load runs only while the field
	/// is null.
	/// </summary>
	protected PersistenceDataHolder GetScriptableObject()
	{
		if (m_persistenceDataHolder == null)
		{
			m_persistenceDataHolder = Resources.Load<PersistenceDataHolder>(GetScriptableObjectName());
		}
		return m_persistenceDataHolder;
	}

	/// <summary>
	/// Converts one scalar element. Null yields null, and so does an empty string for any
	/// non-string target, while a string target keeps the empty string.
	/// </summary>
	protected object GetConvertedValue(object value, Type type)
	{
		if (value == null || (type != typeof(string) && value.ToString() == string.Empty)) {
			return null;
		}

		string text = value.ToString();
		object result = null;
		if (type.IsEnum) {
			result = Enum.Parse(type, text);
		}
		else if (type == typeof(float)) {
			result = float.Parse(text.Replace(",", "."), CultureInfo.InvariantCulture);
		}
		else if (type == typeof(double)) {
			result = double.Parse(text.Replace(",", "."), CultureInfo.InvariantCulture);
		}
		else if (type == typeof(int)) {
			// Integers are cut at the first comma or dot rather than rounded, so "12,7" becomes 12
			// and "-3.9" becomes -3.
			int separatorIdx = text.IndexOfAny(new char[]{
				',',
				'.'
			});
			if (separatorIdx != -1)
			{
				text = text.Substring(0, separatorIdx);
			}
			result = int.Parse(text);
		}
		else if (type == typeof(string)) {
			result = text;
		}
		else {
			try {
				result = Convert.ChangeType(value, type);
			}
			catch (FormatException ex) {
				throw ex;
			}
		}
		return result;
	}

	/// <summary>
	/// Advances the index tuple like an odometer, from dimensionIdx leftward, and zeroes every
	/// later index. It returns the dimension it incremented, or -1 when all indices are exhausted.
	/// For example, lengths {2,3}, indices {0,2} and dimensionIdx 0 give {1,0} and return 0.
	/// </summary>
	private int IncrementArrayDimensionIdxs(int[] arrayDimensionIdxs, int[] arrayDimensionLengths, int dimensionIdx)
	{
		while (dimensionIdx >= 0) {
			if (arrayDimensionIdxs[dimensionIdx] < arrayDimensionLengths[dimensionIdx] - 1) {
				arrayDimensionIdxs[dimensionIdx]++;
				for (int i = dimensionIdx + 1; i < arrayDimensionLengths.Length; i++) {
					arrayDimensionIdxs[i] = 0;
				}
				return dimensionIdx;
			}
			else {
				dimensionIdx--;
			}
		}
		return -1;
	}
	
	protected object GetConvertedValue(object owner, object value, FieldInfo fi)
	{
		string text = value == null ? null : value.ToString();
		object result = null;
		Type fieldType = fi.FieldType;
		if (fieldType.IsEnum) {
			result = Enum.Parse(fieldType, text);
		}
		else if (fieldType == typeof(float)) {
			result = float.Parse(text.Replace(",", "."), CultureInfo.InvariantCulture);
		}
		else if (fieldType == typeof(double)) {
			result = double.Parse(text.Replace(",", "."), CultureInfo.InvariantCulture);
		}
		else if (fieldType == typeof(int)) {
			int separatorIdx = text.IndexOfAny(new char[]{
				',',
				'.'
			});
			if (separatorIdx != -1)
			{
				text = text.Substring(0, separatorIdx);
			}
			result = int.Parse(text);
		}
		else if (fieldType == typeof(string)) {
			result = text;
		}
		else if (fieldType.IsArray) {
			if (value == null) {
				result = null;
			}
			else {
				IList sourceList = (IList)value;
				ArrayList dimensionLengthList = new ArrayList();
				IList currentList = sourceList;
				// Each dimension's length is taken from the first element at that level only, so
				// [[1,2,3],[4,5,6]] gives lengths {2,3}.
				while (currentList.Count > 0) {
					dimensionLengthList.Add(currentList.Count);
					object firstItem = currentList[0];
					if (!(firstItem is IList)) {
						break;
					}
					currentList = (IList)firstItem;
				}
				// An empty source produces no lengths, so zeros are padded up to the field's rank
				// to create an empty array of that rank.
				if (sourceList.Count == 0) {
					while (dimensionLengthList.Count < fieldType.GetArrayRank()) {
						dimensionLengthList.Add(0);
					}
				}
				int[] dimensionLengths = new int[dimensionLengthList.Count];
				Array.Copy(dimensionLengthList.ToArray(), dimensionLengths, dimensionLengthList.Count);
				
				Type elementType = fieldType.GetElementType();
				int[] currentIdxs = new int[dimensionLengthList.Count];
				Array resultArray = Array.CreateInstance(elementType, dimensionLengths);
				fi.SetValue(owner, resultArray);
				
				int dimensionCount = dimensionLengths.Length;
				int lastDimensionLength = dimensionLengths[dimensionCount - 1];
				ArrayList listStack = new ArrayList();
				listStack.Add(sourceList);
				// Walks the nested lists depth-first, keeping a stack of the lists along
				// currentIdxs. Once the stack is as deep as the rank, the top list is one row of
				// the last dimension, and it is converted element by element.
				while (listStack.Count > 0) {
					ArrayList topList = (ArrayList)listStack[listStack.Count - 1];
					if (topList.Count == 0) {
						listStack.RemoveAt(listStack.Count - 1);
						continue;
					}
					if (listStack.Count < dimensionCount) {
						listStack.Add(topList[currentIdxs[listStack.Count - 1]]);
						continue;
					}
					for (int i = 0; i < lastDimensionLength; i++) {
						resultArray.SetValue(GetConvertedValue(topList[i], elementType), currentIdxs);
						currentIdxs[dimensionCount - 1]++;
					}
					int incrementedDimension = IncrementArrayDimensionIdxs(currentIdxs, dimensionLengths, dimensionCount - 2);
					// Pops back to the level of the dimension just incremented, so the next pass
					// descends into the next sibling list. A return of -1, which is immediate for
					// one-dimensional arrays, empties the stack and ends the loop.
					while (incrementedDimension < listStack.Count - 1) {
						listStack.RemoveAt(listStack.Count - 1);
					}
				}
				result = resultArray;
			}
		}
		else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)) {
			if (value == null) {
				result = null;
			}
			else {
				// The owner's existing list is cleared and reused, and a new List<itemType> is
				// created only when the field is null. Items go through the scalar overload.
				IList resultList = (IList)fi.GetValue(owner);
				Type itemType = fieldType.GetGenericArguments()[0];
				if (resultList == null) {
					Type listDefinition = typeof(List<>);
					Type listType = listDefinition.MakeGenericType(new Type[]{
						itemType
					});
					resultList = (IList)Activator.CreateInstance(listType);
				} else {
					resultList.Clear();
				}
				IList sourceItems = (IList)value;
				for (int j = 0; j < sourceItems.Count; j++) {
					resultList.Add(GetConvertedValue(sourceItems[j], itemType));
				}
				result = resultList;
			}
		}
		else if (fieldType == typeof(ArrayList)) {
			if (value == null) {
				result = null;
			}
			else {
				// ArrayList items are copied without conversion, into either a new list or the
				// owner's cleared existing one.
				IList resultArrayList = (IList)fi.GetValue(owner);
				if (resultArrayList == null) {
					resultArrayList = new ArrayList((IList)value);
				}
				else {
					resultArrayList.Clear();
					IList sourceValues = (IList)value;
					for (int k = 0; k < sourceValues.Count; k++) {
						resultArrayList.Add(sourceValues[k]);
					}
				}
				result = resultArrayList;
			}
		}
		else {
			try {
				result = Convert.ChangeType(value, fieldType);
			}
			catch (FormatException ex) {
				throw ex;
			}
		}
		return result;
	}

	protected override void SetFieldInfoValue(object owner, object value, FieldInfo fi)
	{
		object convertedValue = this.GetConvertedValue(owner, value, fi);
		base.SetFieldInfoValue(owner, convertedValue, fi);
	}

	public override void Import(Dictionary<string, object> serializedData)
	{
		GetScriptableObject().SetPersistenceData(serializedData);
		GetScriptableObject().ToKeyValueDefs();
	}

	public override Dictionary<string, object> Export()
	{
		return new Dictionary<string, object>(GetScriptableObject().GetPersistenceData());
	}
}
