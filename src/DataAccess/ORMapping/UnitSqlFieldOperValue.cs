namespace Common.DataAccess.ORMapping
{
	/// <summary>
	/// 对象关系映射 sql语句如  tt='helo'
	/// </summary>
	public class UnitSqlFieldOperValue : IUnitSql
	{
		#region 属性
		private string paramName;

		/// <summary>
		/// The name of the Parameter 参数名
		/// </summary>
		public string ParamName
		{
			get { return paramName; }
		}
		private string fieldName;

		public string FieldName
		{
			get { return fieldName; }
		}
		private OperType oper;

		/// <summary>
		/// Enumerated 枚举的
		/// </summary>
		public OperType Oper
		{
			get { return oper; }
		}
		private object fieldValue;

		/// <summary>
		/// the field value 参数的值
		/// </summary>
		public object FieldValue
		{
			get { return fieldValue; }
		}
		private IConvert _iconvert;
		#endregion
		#region 构造函数
		/// <summary>
		/// Holds one field-operator-value condition. paramName names the placeholder and may differ
		/// from fieldName.
		/// </summary>
		public UnitSqlFieldOperValue(string paramName,string fieldName, OperType oper, object fieldValue, IConvert iconvert)
		{
			this.paramName = paramName;
			this.fieldName = fieldName;
			this.oper = oper;
			this.fieldValue = fieldValue;
			_iconvert = iconvert;
		}
		#endregion
		#region IUnitSql 成员
		/// <summary>
		/// 得到部分Sql 如:  aa>@aa
		/// </summary>
		/// <returns></returns>
		public string ToSqlPart()
		{
			// The SQL text comes from the converter, not from this class; this class only carries
			// the values the converter reads.
			return _iconvert.UnitSqlFieldOperValue_ToString(this);
		}

		#endregion
	}
}
