using System;
using System.Collections;

namespace Common.StrHelp
{
	/// <summary>
	/// 数组常用方法
	/// </summary>
	public class ArrayOper
	{
		/// <summary>
		/// 获得匹配列表
		/// </summary>
		public string[] GetWordList(string prefixText, int count, string[] autoCompleteWordList)
		{
			// null gives null and no match gives an empty array; the caller's array is left sorted
			// in place, case-insensitively.
			if (autoCompleteWordList == null)
			{
				return null;
			}

			// Array.BinarySearch() requires sorted input to work correctly
			Array.Sort(autoCompleteWordList, new CaseInsensitiveComparer());

			// Obtain the index of the element that starts with or equals prefixText.
			// if prefixText is not in the list return bitwise complement of index of the next element that
			// does not precede prefixText
			int index = Array.BinarySearch(autoCompleteWordList, prefixText, new CaseInsensitiveComparer());

			// Unless BinarySearch finds a complete match it will not return an positive index value
			if (index < 0)
			{
				// The complement is the insertion point; e.g. "ab" in {"a","abc"} returns -2, so
				// index 1.
				index = ~index;
			}

			// Equal words may stand on either side of the one found; start at the first of them.
			while (index > 0 && new CaseInsensitiveComparer().Compare(autoCompleteWordList[index - 1], prefixText) == 0)
			{
				index--;
			}

			int matchingWordsCount = 0;

			// Stops at count words, the array end, or the first word without the prefix; a count
			// of 0 or less gives none.
			for (; matchingWordsCount < count && (index + matchingWordsCount) < autoCompleteWordList.Length; ++matchingWordsCount)
			{
				if (!autoCompleteWordList[index + matchingWordsCount].StartsWith(prefixText,
						StringComparison.CurrentCultureIgnoreCase))
				{
					break;
				}
			}

			string[] returnValue = new String[matchingWordsCount];

			if (matchingWordsCount > 0)
			{
				Array.Copy(autoCompleteWordList, index, returnValue, 0, matchingWordsCount);
			}

			return returnValue;
		}
	}
}
