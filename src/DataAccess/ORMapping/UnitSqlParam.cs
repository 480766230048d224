/*
 * Holds one SQL parameter's name and value, and hands the rendering of its SQL text to the
 * IConvert supplied at construction.
 */
using System;

namespace Common.DataAccess.ORMapping
{
	/// <summary>
	/// SQL参数 例如 ?  ? ? ?
	/// 根据不同数据库有所区别
	/// </summary>
	public class UnitSqlParam : IUnitSql
	{
		private string paramName;
		private object paramValue;


		private IConvert _iconvert = null;

		/// <summary>
		/// 构造函数1
		/// </summary>
		public UnitSqlParam(string paramName, object paramValue, IConvert iconvert)
		{
			// The name is lower-cased on entry, so ParamName never keeps the caller's casing; a
			// null name throws here.
			this.paramName = paramName.ToLower();
			this.paramValue = paramValue;

			_iconvert = iconvert;
		}

		#region IUnitSql 成员


		public string ParamName
		{
			get
			{
				return paramName;
			}
		}

		public object ParamValue
		{
			get
			{
				return paramValue;
			}
		}

		public string ToSqlPart()
		{
			return _iconvert.UnitSqlParam_ToString(this);
		}

		#endregion

	}
}
