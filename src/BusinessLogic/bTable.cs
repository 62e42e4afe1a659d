/*
 * Maps model classes to SQL Server tables and reads or writes their rows. A derived b* class
 * passes database, table and key to the protected constructor. One static instance of that class
 * per closed generic type supplies Table and Key to every static method. Reads go through Select,
 * which always filters on yhid and turns each row into a T with ModelMap.ToModel. Writes build
 * literal SQL text from the model's public fields with ModelMap.Literal and run it through
 * DbHelper.ExecuteSql.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using eroStandComm;
using JDBGeneral;

namespace BusinessLogic
{
    /// <summary>
    /// 模型与表的对应：各 b* 类在构造函数中给出库、表和主键，取数与生成 SQL 的方法都写在这里
    /// </summary>
    public abstract class bTable<TSelf, T> where TSelf : bTable<TSelf, T>, new() where T : class, new()
    {
        /// <summary>
        /// Created once when the closed type is first used. TSelf's parameterless constructor must
        /// call the base constructor, because every static method reads Table and Key from this
        /// instance.
        /// </summary>
        private static readonly TSelf Map = new TSelf();
        protected readonly string Table, Key;

        protected bTable(string database, string table, string key)
        {
            // Three-part name: database db and table sj_et_hyjc give db.dbo.sj_et_hyjc.
            Table = database + ".dbo." + table;
            Key = key;
        }

        /// <summary>
        /// 按主键取一条，没有时为 null
        /// </summary>
        public static T GetModel(string yhid, string id)
        {
            return Select(yhid, " and " + Map.Key + "=@id", DbHelper.Parameter("@id", id)).FirstOrDefault();
        }

        /// <summary>
        /// 按条件取多条，strWhere 以 and 开头，可带 order by
        /// </summary>
        public static List<T> GetModelFilter(string yhid, string strWhere)
        {
            // strWhere is appended as raw text right after yhid=@yhid, so it has to continue that
            // clause, e.g. "and zt=1 order by cjrq". An empty string returns all rows for the
            // yhid.
            return Select(yhid, " " + strWhere);
        }

        protected static List<T> Select(string yhid, string where, params DbParameter[] parameters)
        {
            // The caller's parameters come first and @yhid is added last, so the where fragment
            // can refer to @yhid as well.
            DataSet ds = DbHelper.Query("select * from " + Map.Table + " where yhid=@yhid" + where,
                parameters.Concat(new[] { DbHelper.Parameter("@yhid", yhid) }).ToArray());
            return ds.Tables[0].Rows.Cast<DataRow>().Select(ModelMap.ToModel<T>).ToList();
        }

        public static string AddSql(T model)
        {
            var fields = ModelMap.Fields(typeof(T));
            return "insert into " + Map.Table + " (" + string.Join(",", fields.Select(f => f.Name)) + ") values ("
                + string.Join(",", fields.Select(f => ModelMap.Literal(f, model))) + ")";
        }

        public static string UpdateSql(T model)
        {
            var fields = ModelMap.Fields(typeof(T));
            // Every field but the key is set, and the statement filters on the key column alone,
            // not on yhid.
            return "update " + Map.Table + " set " + string.Join(",", fields.Where(f => f.Name != Map.Key).Select(f => f.Name + "=" + ModelMap.Literal(f, model)))
                + " where " + Map.Key + "=" + KeyLiteral(model);
        }

        /// <summary>
        /// 有则更新，无则新增
        /// </summary>
        public static string InsertUpdateSqlForValue(T model)
        {
            var fields = ModelMap.Fields(typeof(T));
            // One batch of two statements: the update changes a row that has the key, then the
            // insert adds the values only when no such row exists.
            return UpdateSql(model) + "; insert into " + Map.Table + " (" + string.Join(",", fields.Select(f => f.Name)) + ") select "
                + string.Join(",", fields.Select(f => ModelMap.Literal(f, model)))
                + " where not exists (select 1 from " + Map.Table + " where " + Map.Key + "=" + KeyLiteral(model) + ")";
        }

        public static bool Add(T model)
        {
            return DbHelper.ExecuteSql(AddSql(model)) > 0;
        }

        public static bool Update(T model)
        {
            return DbHelper.ExecuteSql(UpdateSql(model)) > 0;
        }

        protected static string KeyLiteral(T model)
        {
            // GetField matches public fields by exact name. If Key names no such field it returns
            // null, and Literal then throws.
            return ModelMap.Literal(typeof(T).GetField(Map.Key), model);
        }
    }

    /// <summary>
    /// 数据行与模型字段的转换：库中空值读为空串或保留模型的"无值"标记，标记值写为空值
    /// </summary>
    public static class ModelMap
    {
        public static FieldInfo[] Fields(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance);
        }

        public static T ToModel<T>(DataRow row) where T : new()
        {
            T model = new T();
            foreach (FieldInfo f in Fields(typeof(T)))
            {
                if (!row.Table.Columns.Contains(f.Name)) continue;
                object value = row[f.Name];
                Type type = Nullable.GetUnderlyingType(f.FieldType) ?? f.FieldType;
                // Conversion uses invariant culture and throws on values that don't fit, e.g. 300
                // read into a byte field raises OverflowException. A database null gives "" to
                // strings and leaves other fields at their initial value.
                if (!(value is DBNull)) f.SetValue(model, Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                else if (type == typeof(string)) f.SetValue(model, "");
            }
            return model;
        }

        /// <summary>
        /// 字段值写成 SQL 常量：文本加引号，日期为 ISO 格式，标记值与 null 为空值
        /// </summary>
        public static string Literal(FieldInfo f, object model)
        {
            object value = f.GetValue(model);
            Type type = Nullable.GetUnderlyingType(f.FieldType) ?? f.FieldType;
            // A field with no value, such as an empty byte?, or one equal to its type's NoValue
            // marker becomes SQL null. Strings get a bare null; other types get a typed cast such
            // as cast(null as tinyint).
            if (value == null || Equals(value, NoValue(type)))
            {
                return type == typeof(string) ? "null" : "cast(null as " + SqlType(type) + ")";
            }
            // Single quotes are doubled, so it's becomes N'it''s'. An empty string is written as
            // N'', not null, so a null column read back as "" returns as N''.
            if (value is string) return "N'" + ((string)value).Replace("'", "''") + "'";
            if (value is DateTime) return "cast('" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "' as datetime)";
            if (value is bool) return (bool)value ? "1" : "0";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object NoValue(Type type)
        {
            // Literal compares with Equals, so a marker only matches a field value of the same
            // boxed type.
            if (type == typeof(byte)) return DefaultValue.DefaultValueForByte;
            if (type == typeof(decimal)) return DefaultValue.DefaultValueForDecimal;
            if (type == typeof(int)) return DefaultValue.DefaultValueForInt;
            if (type == typeof(short)) return DefaultValue.DefaultValueForInt16;
            if (type == typeof(DateTime)) return DefaultValue.DefaultValueForNullDate;
            return null;
        }

        private static string SqlType(Type type)
        {
            if (type == typeof(DateTime)) return "datetime";
            if (type == typeof(decimal)) return "decimal(18,4)";
            if (type == typeof(bool)) return "bit";
            if (type == typeof(byte)) return "tinyint";
            if (type == typeof(short)) return "smallint";
            if (type == typeof(long)) return "bigint";
            if (type == typeof(double)) return "float";
            return "int";
        }
    }
}
