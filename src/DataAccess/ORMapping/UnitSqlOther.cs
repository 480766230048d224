/*
 * Wraps a fixed SQL fragment and returns it unchanged as its SQL part.
 */
namespace Common.DataAccess.ORMapping
{
	public class UnitSqlOther : IUnitSql
	{
		private string _str;


		public UnitSqlOther(string str)
		{
			_str = str;
		}

		#region IUnitSql 成员

		public string ToSqlPart()
		{
			return _str;
		}

		#endregion
	}
}
