// Stand-in for the data layer Dot.StreamObject, which can't be had: entities mapped to tables by
// AttributeMapping, criteria and raw queries, over SQLite through Mono.Data.Sqlite. Every value
// goes to SQL as a parameter; table and column names are quoted as identifiers.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace Dot.StreamObject
{
    /// <summary>Maps a property to a table column; also describes a column of a stored query.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AttributeMapping : Attribute
    {
        public string Name = "";
        public string TableName { get; set; }
        public string ColumnName { get; set; }
    }

    public class EntityObject
    {
        /// <summary>The object holds a row read from the database.</summary>
        public bool Verified;
    }

    public class Condition
    {
        internal List<KeyValuePair<string, object>> Terms = new List<KeyValuePair<string, object>>();
        private List<Condition> Children = new List<Condition>();

        /// <summary>Adds an ANDed term: sql with one '?' standing for the value.</summary>
        internal void AddTerm(string sql, object value) { Terms.Add(new KeyValuePair<string, object>(sql, value)); }

        public void Equals(string column, object value) { AddTerm(StreamContext.Quote(column) + " = ?", value); }
        public void GreaterThan(string column, object value) { AddTerm(StreamContext.Quote(column) + " > ?", value); }
        public void LessThan(string column, object value) { AddTerm(StreamContext.Quote(column) + " < ?", value); }

        /// <summary>The column contains the text; an empty column adds nothing.</summary>
        public void Expression(string column, string text)
        {
            if (column == "") return;
            AddTerm(StreamContext.Quote(column) + " LIKE ? ESCAPE '\\'", StreamContext.Like(text));
        }

        /// <summary>A child: the children of a condition form one ORed group.</summary>
        public Condition NewCondition()
        {
            Condition c = new Condition();
            Children.Add(c);
            return c;
        }

        internal string ToSql(SqliteCommand cmd)
        {
            List<string> parts = Terms.Select(t => t.Key.Replace("?", cmd.AddValue(t.Value))).ToList();
            List<string> group = Children.Select(c => c.ToSql(cmd)).Where(s => s != "").ToList();
            if (group.Count > 0) parts.Add("(" + string.Join(" OR ", group) + ")");
            return parts.Count == 0 ? "" : "(" + string.Join(" AND ", parts) + ")";
        }
    }

    public class CriteriaRetrieve
    {
        public int Top;
        internal Type EntityType;
        internal Condition Root = new Condition();
        internal List<string> Orders = new List<string>();

        public CriteriaRetrieve(Type type) { EntityType = type; }

        public Condition NewCondition() { return Root; }

        public void OrderBy(string column, bool ascending)
        {
            Orders.Add(StreamContext.Quote(column) + (ascending ? " ASC" : " DESC"));
        }
    }

    internal static class CommandExtensions
    {
        /// <summary>Adds a parameter and gives its name.</summary>
        internal static string AddValue(this SqliteCommand cmd, object value)
        {
            string name = "@p" + cmd.Parameters.Count;
            cmd.Parameters.AddWithValue(name, value is DateTime d ? (d == DateTime.MinValue ? null : d.ToString("yyyy-MM-dd HH:mm:ss")) : value);
            return name;
        }
    }

    public class StreamContext
    {
        private SqliteConnection _Connection;
        private SqliteTransaction _Transaction;
        private bool _Writeable;
        private readonly string _ConnectionString;
        /// <summary>Values for the next QueryRows, named as the SQL names them.</summary>
        internal Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public StreamContext(string dbName)
        {
            string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            _ConnectionString = ConfigurationManager.ConnectionStrings[dbName].ConnectionString
                .Replace("|DataDirectory|", dir.TrimEnd('/', '\\') + "/");
        }

        /// <summary>True begins a transaction.</summary>
        public bool Writeable
        {
            get { return _Writeable; }
            set { _Writeable = value; if (value && _Transaction == null) _Transaction = Connection.BeginTransaction(); }
        }

        private SqliteConnection Connection
        {
            get
            {
                if (_Connection == null)
                {
                    _Connection = new SqliteConnection(_ConnectionString);
                    _Connection.Open();
                }
                return _Connection;
            }
        }

        public void Commit() { _Transaction?.Commit(); _Transaction = null; }
        public void RollBack() { _Transaction?.Rollback(); _Transaction = null; }

        public void Close()
        {
            RollBack();
            _Connection?.Dispose();
            _Connection = null;
        }

        internal static string Quote(string name)
        {
            return string.Join(".", name.Split('.').Select(p => "\"" + p.Replace("\"", "\"\"") + "\""));
        }

        /// <summary>The LIKE pattern of a text contained, escaped by '\'.</summary>
        internal static string Like(string text)
        {
            return "%" + text.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
        }

        internal SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand cmd = Connection.CreateCommand();
            cmd.Transaction = _Transaction;
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@" + i, values[i]);
            cmd.CommandText = sql;
            return cmd;
        }

        /// <summary>The rows of a query as name-value lists.</summary>
        internal List<Dictionary<string, object>> Rows(string sql, params object[] values)
        {
            using (SqliteCommand cmd = Command(sql, values)) return Rows(cmd);
        }

        private static List<Dictionary<string, object>> Rows(SqliteCommand cmd)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            using (SqliteDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    rows.Add(Enumerable.Range(0, r.FieldCount).ToDictionary(r.GetName, i => r.IsDBNull(i) ? null : r.GetValue(i)));
            return rows;
        }

        /// <summary>The columns of a table's primary key.</summary>
        internal List<string> KeyColumns(string table)
        {
            return Rows("SELECT name FROM pragma_table_info(@0) WHERE pk > 0 ORDER BY pk", table)
                .Select(r => (string)r["name"]).ToList();
        }

        private static List<PropertyInfo> Mapped(Type type, out string table)
        {
            List<PropertyInfo> props = type.GetProperties().Where(p => p.GetCustomAttribute<AttributeMapping>() != null).ToList();
            table = props[0].GetCustomAttribute<AttributeMapping>().TableName;
            return props;
        }

        private static string Column(PropertyInfo p) { return p.GetCustomAttribute<AttributeMapping>().ColumnName; }

        private static void Fill(EntityObject entity, Dictionary<string, object> row, List<PropertyInfo> props)
        {
            foreach (PropertyInfo p in props)
            {
                object v = row[Column(p)];
                if (p.PropertyType == typeof(DateTime))
                    v = v == null ? DateTime.MinValue : DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture);
                else if (v == null)
                    v = p.PropertyType == typeof(string) ? "" : Activator.CreateInstance(p.PropertyType);
                p.SetValue(entity, Convert.ChangeType(v, p.PropertyType, CultureInfo.InvariantCulture));
            }
            entity.Verified = true;
        }

        private List<EntityObject> Retrieve(CriteriaRetrieve criteria)
        {
            string table;
            List<PropertyInfo> props = Mapped(criteria.EntityType, out table);
            using (SqliteCommand cmd = Command(""))
            {
                string where = criteria.Root.ToSql(cmd);
                cmd.CommandText = "SELECT " + string.Join(", ", props.Select(p => Quote(Column(p)))) + " FROM " + Quote(table)
                    + (where == "" ? "" : " WHERE " + where)
                    + (criteria.Orders.Count == 0 ? "" : " ORDER BY " + string.Join(", ", criteria.Orders))
                    + (criteria.Top > 0 ? " LIMIT " + criteria.Top : "");
                return Rows(cmd).Select(row =>
                {
                    EntityObject e = (EntityObject)Activator.CreateInstance(criteria.EntityType);
                    Fill(e, row, props);
                    return e;
                }).ToList();
            }
        }

        public List<EntityObject> RetrieveEntitys(CriteriaRetrieve criteria) { return Retrieve(criteria); }

        public List<T> RetrieveEntitys<T>(CriteriaRetrieve criteria) where T : EntityObject { return Retrieve(criteria).Cast<T>().ToList(); }

        /// <summary>The first row, or null.</summary>
        public EntityObject RetrieveEntity(CriteriaRetrieve criteria)
        {
            criteria.Top = 1;
            return Retrieve(criteria).FirstOrDefault();
        }

        /// <summary>Reads the entity by its key; Verified says if it was found.</summary>
        public EntityObject RetrieveEntity(EntityObject entity)
        {
            CriteriaRetrieve criteria = ByKey(entity);
            EntityObject found = RetrieveEntity(criteria);
            entity.Verified = found != null;
            if (found != null) foreach (PropertyInfo p in Mapped(entity.GetType(), out _)) p.SetValue(entity, p.GetValue(found));
            return entity;
        }

        private CriteriaRetrieve ByKey(EntityObject entity)
        {
            string table;
            List<PropertyInfo> props = Mapped(entity.GetType(), out table);
            CriteriaRetrieve criteria = new CriteriaRetrieve(entity.GetType());
            foreach (string key in KeyColumns(table))
                criteria.Root.Equals(key, props.First(p => Column(p) == key).GetValue(entity));
            return criteria;
        }

        /// <summary>Updates by key when Verified, else inserts.</summary>
        public void SaveChanges(EntityObject entity)
        {
            string table;
            List<PropertyInfo> props = Mapped(entity.GetType(), out table);
            using (SqliteCommand cmd = Command(""))
            {
                if (entity.Verified)
                {
                    string sets = string.Join(", ", props.Select(p => Quote(Column(p)) + " = " + cmd.AddValue(p.GetValue(entity))));
                    cmd.CommandText = "UPDATE " + Quote(table) + " SET " + sets + " WHERE " + ByKey(entity).Root.ToSql(cmd);
                }
                else
                {
                    string values = string.Join(", ", props.Select(p => cmd.AddValue(p.GetValue(entity))));
                    cmd.CommandText = "INSERT INTO " + Quote(table) + " (" + string.Join(", ", props.Select(p => Quote(Column(p)))) + ") VALUES (" + values + ")";
                }
                cmd.ExecuteNonQuery();
            }
            entity.Verified = true;
        }

        public void DeleteEntity(EntityObject entity)
        {
            string table;
            Mapped(entity.GetType(), out table);
            using (SqliteCommand cmd = Command(""))
            {
                cmd.CommandText = "DELETE FROM " + Quote(table) + " WHERE " + ByKey(entity).Root.ToSql(cmd);
                cmd.ExecuteNonQuery();
            }
            entity.Verified = false;
        }
    }

    /// <summary>Rows of a raw query, read one at a time.</summary>
    public class QueryRows
    {
        private StreamContext _Trans;
        private List<object[]> _Rows;
        private int _Index;

        public string CommandText = "";
        /// <summary>At most this many rows; 0: all.</summary>
        public int Top;

        public QueryRows(StreamContext trans) { _Trans = trans; }

        public void Open()
        {
            SqliteCommand cmd = _Trans.Command(CommandText);
            foreach (KeyValuePair<string, object> p in _Trans.Parameters) cmd.Parameters.AddWithValue(p.Key, p.Value);
            _Trans.Parameters.Clear();
            _Rows = new List<object[]>();
            using (cmd)
            using (SqliteDataReader r = cmd.ExecuteReader())
                while (r.Read() && (Top == 0 || _Rows.Count < Top))
                    _Rows.Add(Enumerable.Range(0, r.FieldCount).Select(i => r.IsDBNull(i) ? null : r.GetValue(i)).ToArray());
            _Index = 0;
        }

        public bool EOF { get { return _Index >= _Rows.Count; } }
        public object this[int i] { get { return _Rows[_Index][i]; } }
        public void MoveNext() { _Index++; }
        public void Close() { _Rows = null; }
    }
}
