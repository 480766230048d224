/*
 * One part of a partial class: an empty public constructor and a static StringDictionary, sl,
 * shared by every instance.
 */
namespace Common.StrHelp {
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text;

/// <summary>
///gbpinyin 的摘要说明
/// </summary>
public partial class GBpinyin
{
	public GBpinyin()
	{
		
	}
	private static StringDictionary sl=new StringDictionary();
}
}
