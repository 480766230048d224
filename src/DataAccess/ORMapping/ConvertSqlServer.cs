/*
 * Turns condition objects into SQL Server text fragments with @-named placeholders and gathers the
 * matching values so they can be put on a command later. Values reach one of two stores.
 * UnitSqlParam_ToString adds a SqlParameter straight to the instance's own _Cmd, while field
 * comparisons and AddIDbDataParameter queue name, value and direction in ldParams until
 * SetCommandParameters copies them onto a given command. GetCommand returns that same _Cmd every
 * time, so its parameters build up over the instance's life. GetNewMapping passes this instance to
 * the MappingSql it creates.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Common.DataAccess.ORMapping
{
    public class ConvertSqlServer : IConvert
    {
        private SqlCommand _Cmd = new SqlCommand();
        private Common.Utilities.ListDic<string, Param> ldParams = new Common.Utilities.ListDic<string, Param>();
        public Mapping GetNewMapping()
        {
            return new MappingSql(this);
        }


        public string UnitSqlParam_ToString(UnitSqlParam unitSqlParam)
        {
            // This value goes straight onto _Cmd, not into ldParams, so SetCommandParameters does
            // not see it. The returned placeholder is the name with an @ prefix.
            _Cmd.Parameters.Add(new SqlParameter(unitSqlParam.ParamName, unitSqlParam.ParamValue));
            return "@" + unitSqlParam.ParamName;
        }

        public string UnitSqlFieldOperValue_ToString(UnitSqlFieldOperValue unitSqlFieldOperValue)
        {
            // The value is queued before the operator is examined, so every branch, including the
            // fallback at the end, has its parameter ready.
            ldParams.Add(unitSqlFieldOperValue.ParamName, new Param(unitSqlFieldOperValue.FieldValue, ParameterDirection.Input));

            if (unitSqlFieldOperValue.Oper == OperType.Equals)
            {
                return unitSqlFieldOperValue.FieldName + " = @" + unitSqlFieldOperValue.ParamName;
            }
            else if (unitSqlFieldOperValue.Oper == OperType.GreaterOrEquals)
            {
                return unitSqlFieldOperValue.FieldName + " >= @" + unitSqlFieldOperValue.ParamName;
            }
            else if (unitSqlFieldOperValue.Oper == OperType.GreaterThan)
            {
                return unitSqlFieldOperValue.FieldName + " > @" + unitSqlFieldOperValue.ParamName;
            }
            else if (unitSqlFieldOperValue.Oper == OperType.LeftLike)
            {
                // LeftLike puts the wildcard only in front, so the field must end with the value.
                // With @p = 'son', 'Jackson' matches and 'Sonny' does not.
                return unitSqlFieldOperValue.FieldName + " like '%' + @" + unitSqlFieldOperValue.ParamName;
            }
            else if (unitSqlFieldOperValue.Oper == OperType.LessOrEquals)
            {
                return unitSqlFieldOperValue.FieldName + "<= @" + unitSqlFieldOperValue.ParamName;
            }
            else if (unitSqlFieldOperValue.Oper == OperType.LessThan)
            {
                return unitSqlFieldOperValue.FieldName + "< @" + unitSqlFieldOperValue.ParamName;
            }
            else if (unitSqlFieldOperValue.Oper == OperType.Like)
            {
                // Like wraps the value in wildcards on both sides, so any field that contains the
                // value anywhere matches.
                return unitSqlFieldOperValue.FieldName + " like '%' + @" + unitSqlFieldOperValue.ParamName + " + '%'";
            }
            else if (unitSqlFieldOperValue.Oper == OperType.NotEquals)
            {
                return unitSqlFieldOperValue.FieldName + "<> @" + unitSqlFieldOperValue.ParamName;
            }
            else if (unitSqlFieldOperValue.Oper == OperType.NotLike)
            {
                // NotLike appends the wildcard only, so it keeps rows whose field does not start
                // with the value.
                return unitSqlFieldOperValue.FieldName + " not like @" + unitSqlFieldOperValue.ParamName + " + '%'";
            }
            else if (unitSqlFieldOperValue.Oper == OperType.RightLike)
            {
                // RightLike appends the wildcard, so the field must start with the value. With @p
                // = 'Jack', 'Jackson' matches and 'Ajack' does not.
                return unitSqlFieldOperValue.FieldName + " like @" + unitSqlFieldOperValue.ParamName + " + '%'";
            }

            // Any operator value not handled above falls back to an equality test against the
            // queued parameter.
            return unitSqlFieldOperValue.FieldName + "= @" + unitSqlFieldOperValue.ParamName;
        }

        public IDbCommand GetCommand()
        {
            return _Cmd;
        }

        public IDbDataAdapter GetDataAdapter()
        {
            return new SqlDataAdapter();
        }


        public void AddIDbDataParameter(string paramName, object fieldValue)
        {
            this.AddIDbDataParameter(paramName, fieldValue, ParameterDirection.Input);
        }

        public void AddIDbDataParameter(string paramName, object fieldValue, ParameterDirection paramDirection)
        {
            ldParams.Add(paramName, new Param(fieldValue, paramDirection));
        }

        /// <summary>
        /// Copies the queued values onto Cmd in the order they were queued. If the command already
        /// has a parameter with the same name, its value and direction are updated in place instead
        /// of adding a second one; otherwise a new parameter is added. The command must be a
        /// SqlCommand: the update path casts to SqlParameter, and the add path uses 'as
        /// SqlCommand', which gives null for any other type.
        /// </summary>
        public void SetCommandParameters(IDbCommand Cmd)
        {
            for (int i = 0; i < ldParams.Count; i++)
            {
                string paramName = ldParams.IndexOfKey(i);
                object fieldValue = ldParams.IndexOfValue(i).ObjectValue;
                ParameterDirection paramDirection = ldParams.IndexOfValue(i).ParamDirection;

                if (Cmd.Parameters.Contains(paramName))
                {
                    SqlParameter sp = (SqlParameter)Cmd.Parameters[paramName];
                    sp.Value = fieldValue;
                    sp.Direction = paramDirection;
                }
                else
                {
                    (Cmd as SqlCommand).Parameters.AddWithValue(paramName, fieldValue).Direction = paramDirection;
                }
            }
        }

        /// <summary>
        /// Immutable pair of a value and its parameter direction, kept in ldParams until
        /// SetCommandParameters applies it to a command.
        /// </summary>
        internal class Param
        {
            private object _ObjectValue;
            public object ObjectValue { get { return _ObjectValue; } }

            private ParameterDirection _ParamDirection;
            public ParameterDirection ParamDirection { get { return _ParamDirection; } }

            public Param(object value, ParameterDirection direction)
            {
                _ObjectValue = value;
                _ParamDirection = direction;
            }
        }
    }
}
