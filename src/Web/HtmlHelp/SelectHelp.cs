/*
 * Looks up an item's index by value and fills list controls from a ListDic, with a separate copy
 * of the same loop for HtmlSelect and for the three WebForms list controls. The binding methods
 * use the ListDic key as the item value and its value as the shown text. GetBindSelect builds the
 * same pairs as option markup, choosing the selected option either from the posted form field or
 * from a given value.
 */
using System;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;

using Common.Web.HtmlHelp;
using Common.Utilities;


namespace Common.Web.HtmlHelp
{
	/// <summary>
	/// Select帮助
	/// </summary>
	public class SelectHelp
	{
		/// <summary>
		/// Returns the position of the first item whose Value equals theValue by exact,
		/// case-sensitive string comparison, or -1 when none matches.
		/// </summary>
		public static int GetSelectedIndex(HtmlSelect sel, string theValue)
		{
			int count = sel.Items.Count;
			for (int i = 0; i < count; i++)
			{
				if (sel.Items[i].Value == theValue)
				{
					return i;
				}
			}

			return -1;
		}




		public static int GetSelectedIndex(DropDownList sel, string theValue)
		{
			int count = sel.Items.Count;
			for (int i = 0; i < count; i++)
			{
				if (sel.Items[i].Value == theValue)
				{
					return i;
				}
			}

			return -1;
		}





		public static int GetSelectedIndex(CheckBoxList sel, string theValue)
		{
			int count = sel.Items.Count;
			for (int i = 0; i < count; i++)
			{
				if (sel.Items[i].Value == theValue)
				{
					return i;
				}
			}

			return -1;
		}




		public static int GetSelectedIndex(RadioButtonList sel, string theValue)
		{
			int count = sel.Items.Count;
			for (int i = 0; i < count; i++)
			{
				if (sel.Items[i].Value == theValue)
				{
					return i;
				}
			}

			return -1;
		}


		#region 绑定
		public static void BindSelect<T, K>(HtmlSelect sel, ListDic<T, K> ld)
		{
			ListItem oItem;

			// Existing items are cleared first, so binding replaces rather than appends.
			sel.Items.Clear();

			for (int i = 0; i < ld.Count; ++i)
			{
				// ListItem takes text first and value second, so the ListDic value is what the
				// user sees and the key is what gets submitted.
				oItem = new ListItem(ld.IndexOfValue(i).ToString(), ld.IndexOfKey(i).ToString());
				sel.Items.Add(oItem);
			}
		}



		public static void BindSelect<T, K>(DropDownList sel, ListDic<T, K> ld)
		{
			ListItem oItem;

			sel.Items.Clear();

			for (int i = 0; i < ld.Count; ++i)
			{
				oItem = new ListItem(ld.IndexOfValue(i).ToString(), ld.IndexOfKey(i).ToString());
				sel.Items.Add(oItem);
			}
		}


		public static void BindSelect<T, K>(CheckBoxList sel, ListDic<T, K> ld)
		{
			ListItem oItem;

			sel.Items.Clear();

			for (int i = 0; i < ld.Count; ++i)
			{
				oItem = new ListItem(ld.IndexOfValue(i).ToString(), ld.IndexOfKey(i).ToString());
				sel.Items.Add(oItem);
			}
		}



		public static void BindSelect<T, K>(RadioButtonList sel, ListDic<T, K> ld)
		{
			ListItem oItem;

			sel.Items.Clear();

			for (int i = 0; i < ld.Count; ++i)
			{
				oItem = new ListItem(ld.IndexOfValue(i).ToString(), ld.IndexOfKey(i).ToString());
				sel.Items.Add(oItem);
			}
		}
		#endregion


		#region 使用JS绑定



		/// <summary>
		/// 使用html Select Radio之类表单元素自定义标签做属性
		/// </summary>
		/// <param name="formStr">元素ID</param>
		public static string GetBindSelect<T, K>(ListDic<T, K> ld, string formStr)
		{
			// Needs a current HTTP request; without one, context is null and the loop throws on
			// its first pass.
			HttpContext context = HttpContext.Current;
			StringBuilder str = new StringBuilder("");

			for (int i = 0; i < ld.Count; ++i)
			{
				// If the field was not posted, no option is selected. Otherwise the trimmed posted
				// value is compared with each key's text, so a posted " 3 " selects the option
				// whose key prints as "3".
				if (context.Request.Form[formStr] == null)
				{
					str.Append(string.Format("<option value='{0}'>{1}</option>", ld.IndexOfKey(i).ToString(), ld.IndexOfValue(i).ToString()));
				}
				else
				{
					if (context.Request.Form[formStr].Trim() == ld.IndexOfKey(i).ToString())
					{
						str.Append(string.Format("<option value='{0}' selected>{1}</option>", ld.IndexOfKey(i).ToString(), ld.IndexOfValue(i).ToString()));
					}
					else
					{
						str.Append(string.Format("<option value='{0}'>{1}</option>", ld.IndexOfKey(i).ToString(), ld.IndexOfValue(i).ToString()));
					}
				}
			}

			return str.ToString();
		}



		/// <summary>
		/// 使用html Select Radio之类表单元素自定义标签做属性
		/// </summary>
		public static string GetBindSelect<T, K>(string selectValue, ListDic<T, K> ld)
		{
			StringBuilder str = new StringBuilder("");

			for (int i = 0; i < ld.Count; ++i)
			{
				// The comparison is exact and untrimmed, unlike the form-based overload; if
				// several keys print the same text, each of those options is marked selected.
				if (selectValue != ld.IndexOfKey(i).ToString())
				{
					str.Append(string.Format("<option value='{0}'>{1}</option>", ld.IndexOfKey(i).ToString(), ld.IndexOfValue(i).ToString()));
				}
				else
				{
					str.Append(string.Format("<option value='{0}' selected>{1}</option>", ld.IndexOfKey(i).ToString(), ld.IndexOfValue(i).ToString()));
				}
			}

			return str.ToString();
		}
		#endregion JS绑定
	}
}
