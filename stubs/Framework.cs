// Stand-in for the framework's core, utility and business pieces (Ixlelin.Framework, .Util,
// .Business), which can't be had: only the members that the screen calls, each working over the
// framework's tables in stubs/framework.sql.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using Dot.StreamObject;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework
{
    public class LogisticException : Exception
    {
        public string Name, Logistic, Refx;

        public LogisticException(string name, string logistic, string refx) : base(name + " " + logistic + " " + refx)
        {
            Name = name;
            Logistic = logistic;
            Refx = refx;
        }
    }

    /// <summary>A bag of named values; a missing name reads as "".</summary>
    public class VContexts
    {
        internal Dictionary<string, string> Values = new Dictionary<string, string>();

        public VContexts() { }

        internal VContexts(Dictionary<string, object> row)
        {
            foreach (KeyValuePair<string, object> v in row) this[v.Key] = Convert.ToString(v.Value, CultureInfo.InvariantCulture);
        }

        public string this[string name]
        {
            get { string v; return Values.TryGetValue(name, out v) ? v : ""; }
            set { Values[name] = value ?? ""; }
        }

        public int Count { get { return Values.Count; } }
        public string getValue(string name) { return this[name]; }
        public int getInteger(string name) { int i; int.TryParse(this[name], out i); return i; }
        public bool getBoolean(string name) { return this[name] == "YES"; }

        /// <summary>The values as Base64 pairs, the PK_DATA format that Spliter reads back.</summary>
        public override string ToString()
        {
            return string.Join("|", Values.Select(v => ZZGeneral.Base64Encoder(v.Key + "=" + v.Value)));
        }

        internal static VContexts Parse(string text)
        {
            Spliter s = new Spliter(text ?? "");
            s.Separator = '|';
            s.Separatorb = '=';
            s.DecodeBase64 = true;
            s.Split();
            return s;
        }
    }

    public class XEventArgs
    {
        public string UDEF_CODE = "", Events = "", STATUS_CODE = "", Sender = "";
        /// <summary>0: no limit.</summary>
        public int Top;
        public VContexts Data = new VContexts();
    }

    /// <summary>Rows of named values, each with its key PK_DATA.</summary>
    public class Wxf
    {
        public List<AttributeMapping> Columns = new List<AttributeMapping>();
        public List<VContexts> Rows = new List<VContexts>();
        private VContexts _Row;

        public void XDeclareStart() { Columns.Clear(); Rows.Clear(); }
        public void XDeclare(AttributeMapping column) { Columns.Add(column); }
        public void XDeclareFinal() { }
        public void AddNew() { _Row = new VContexts(); }
        public void Update() { Rows.Add(_Row); }

        public object this[string name]
        {
            get { return _Row[name]; }
            set { _Row[name] = Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        public string PK_DATA
        {
            get { return _Row["PK_DATA"]; }
            set { _Row["PK_DATA"] = value; }
        }
    }

    internal static class Contexts
    {
        /// <summary>The rows of a query as VContexts.</summary>
        internal static List<VContexts> Query(this StreamContext trans, string sql, params object[] values)
        {
            return trans.Rows(sql, values).Select(r => new VContexts(r)).ToList();
        }

        /// <summary>The same on a context of its own, closed after.</summary>
        internal static List<VContexts> Query(string dbName, string sql, params object[] values)
        {
            StreamContext trans = new StreamContext(dbName);
            try { return trans.Query(sql, values); }
            finally { trans.Close(); }
        }
    }
}

namespace Ixlelin.Framework.Util
{
    public static class Util
    {
        public static bool IsNullOrEmpty(string value) { return string.IsNullOrEmpty(value); }
        public static bool IsNullOrEmpty(decimal value) { return value == 0; }
    }

    public static class ZZTrace
    {
        public static bool IXLELIN_DEBUG_LOG;

        public static void Debug(string file, string message)
        {
            if (IXLELIN_DEBUG_LOG) Console.Error.WriteLine(file + " " + message);
        }

        public static void Error(string file, object error) { Console.Error.WriteLine(file + " " + error); }
    }

    public static class ZZGeneral
    {
        public static string Base64Encoder(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)); }

        /// <summary>The request's value, or "".</summary>
        public static string XRequest(string name) { return HttpContext.Current?.Request[name] ?? ""; }

        public static string DbName() { return ConfigurationManager.AppSettings["DbName"]; }
    }

    /// <summary>Reads name-value pairs, such as PK_DATA, back.</summary>
    public class Spliter : VContexts
    {
        private string _Text;
        public char Separator = ';', Separatorb = '=';
        public bool DecodeBase64;

        public Spliter(string text) { _Text = text; }

        public void Split()
        {
            foreach (string pair in _Text.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                string p = DecodeBase64 ? Encoding.UTF8.GetString(Convert.FromBase64String(pair)) : pair;
                int i = p.IndexOf(Separatorb);
                if (i >= 0) this[p.Substring(0, i)] = p.Substring(i + 1);
            }
        }
    }

    public class XConvert : Ixlelin.Framework.Business.BLogic
    {
        public string ToString(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture) ?? ""; }

        /// <summary>0 when not a number.</summary>
        public decimal ToDecimal(string value)
        {
            decimal d;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>"" for an unset date.</summary>
        public string ToDateTimeString(DateTime value)
        {
            return value == DateTime.MinValue ? "" : value.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}

namespace Ixlelin.Framework.Business
{
    public class BLogic
    {
        public StreamContext Trans;
        public string ZZLiveBlock = "", ZZLOGON_ID = "", UID_CODE = "";
    }

    public class ZZHDKeyLib : BLogic { }

    public class XOption : BLogic { }

    public class ZZSetting : BLogic
    {
        /// <summary>The user's value, else the value for all users, else the default; "YES" is true.</summary>
        public bool getBoolean(string code, string defaultValue)
        {
            List<VContexts> rows = Trans.Query("SELECT SETTING_VALUE FROM ZZSETTING WHERE SETTING_CODE = @0 AND LOGON_ID IN (@1, '') ORDER BY LOGON_ID DESC", code, ZZLOGON_ID);
            return (rows.Count > 0 ? rows[0]["SETTING_VALUE"] : defaultValue) == "YES";
        }
    }

    public class ZZDefault : BLogic
    {
        private string Default(string column)
        {
            return Trans.Query("SELECT DEFAULT_VALUE FROM ZZDEFAULT WHERE UID_CODE = @0 AND COLUMN_NAME = @1", UID_CODE, column)
                .Select(r => r["DEFAULT_VALUE"]).FirstOrDefault();
        }

        /// <summary>The current value when set, else this screen's default for the column.</summary>
        public string getDefault(string column, string current) { return current != "" ? current : Default(column) ?? current; }

        public decimal getDefault(string column, decimal current)
        {
            string d = current != 0 ? null : Default(column);
            return d == null ? current : new XConvert().ToDecimal(d);
        }
    }

    public class ZZDocsPermission : BLogic
    {
        public bool AccessRight(string uid, string logonId, string right)
        {
            return Trans.Query("SELECT 1 FROM ZZDOCSRIGHT WHERE UID_CODE = @0 AND LOGON_ID = @1 AND RIGHT_CODE = @2", uid, logonId, right).Count > 0;
        }
    }

    /// <summary>Row security: the user's codes and right for a table.</summary>
    public class ZZDataPermission : BLogic
    {
        public string TABLE_NAME = "";
        public VContexts ACCESS_AUTH = new VContexts();

        public void DataAccessRight()
        {
            ACCESS_AUTH = Trans.Query("SELECT * FROM ZZDATARIGHT WHERE LOGON_ID = @0 AND TABLE_NAME = @1", ZZLOGON_ID, TABLE_NAME)
                .FirstOrDefault() ?? new VContexts();
        }

        /// <summary>For each code that the user has: rows of that code or of none.</summary>
        public void AccessCondition(Condition condition)
        {
            for (int n = 1; n <= 6; n++)
            {
                string code = ACCESS_AUTH.getValue("SECURITY_CODE" + n);
                if (code != "") condition.AddTerm("COALESCE(ZSECURITY_CODE" + n + ", '') IN (?, '')", code);
            }
        }

        /// <summary>As AccessCondition, and rows not above the user's right.</summary>
        public void UpdateCondition(Condition condition)
        {
            AccessCondition(condition);
            condition.AddTerm("ZSECURITY_RIGHT <= ?", ACCESS_AUTH.getInteger("SECURITY_RIGHT"));
        }

        public void DeleteCondition(Condition condition) { UpdateCondition(condition); }
    }

    public class ZZCOLUMN : BLogic
    {
        public bool PK_COLUMN_BIT;

        public void getDefault(string table, string column) { PK_COLUMN_BIT = Trans.KeyColumns(table).Contains(column); }
    }

    /// <summary>Loads a stored query, its SQL and its columns.</summary>
    public class ZZSQLStatement : BLogic
    {
        public int Restrict;
        public ZZQLite oZZQLite;

        public void Process(string code)
        {
            VContexts q = Trans.Query("SELECT * FROM ZZUSQL WHERE USQL_CODE = @0", code).First();
            oZZQLite = new ZZQLite();
            oZZQLite.Trans = Trans;
            oZZQLite.Restrict = Restrict;
            oZZQLite.Sql = q["SQL_TEXT"];
            oZZQLite.Order = q["ORDER_TEXT"];
            oZZQLite.AttributeMappings = Trans.Query("SELECT * FROM ZZUSQLCOL WHERE USQL_CODE = @0 ORDER BY ORDINAL", code)
                .Select(c => new AttributeMapping { Name = c["COLUMN_NAME"], TableName = c["TABLE_NAME"], ColumnName = c["COLUMN_NAME"] }).ToList();
        }
    }

    public class ZZQLite
    {
        internal StreamContext Trans;
        internal string Sql, Order;
        internal int Restrict;
        private List<string> _Where = new List<string>();
        public List<AttributeMapping> AttributeMappings;
        public string SQLStatement = "";

        /// <summary>Mode "" filters one column, "ZZLOOKUP_ANY_COLUMN" any of the ';'-separated
        /// columns, on containing the text; a column that is not the query's adds nothing.</summary>
        public void AddXWhereClause(string mode, string columns, string text)
        {
            if (columns == "" || text == "") return;
            List<string> found = (mode == "ZZLOOKUP_ANY_COLUMN" ? columns.Split(';') : new[] { columns })
                .SelectMany(c => AttributeMappings.Where(a => c == a.ColumnName || c == a.TableName + "." + a.ColumnName).Take(1))
                .Select(a => StreamContext.Quote(a.TableName + "." + a.ColumnName)).ToList();
            if (found.Count == 0) return;
            string p = "@w" + Trans.Parameters.Count;
            Trans.Parameters[p] = StreamContext.Like(text);
            _Where.Add("(" + string.Join(" OR ", found.Select(c => c + " LIKE " + p + " ESCAPE '\\'")) + ")");
        }

        public void Make()
        {
            SQLStatement = Sql + (_Where.Count > 0 ? " WHERE " + string.Join(" AND ", _Where) : "")
                + (Order != "" ? " ORDER BY " + Order : "") + (Restrict > 0 ? " LIMIT " + Restrict : "");
        }
    }

    /// <summary>Sign-on stand-in: the sessions of the sessions table, by live block.</summary>
    public class XLiveManagement
    {
        private static readonly XLiveManagement _Instance = new XLiveManagement();
        public string DbName = "";

        public static XLiveManagement getInstance() { return _Instance; }

        public VContexts this[string liveBlock]
        {
            get { return Contexts.Query(DbName, "SELECT * FROM ZZSESSION WHERE LIVE_BLOCK = @0", liveBlock).FirstOrDefault() ?? new VContexts(); }
        }
    }

    public class ZZCaptions
    {
        public string DbName = "";
        private List<VContexts> _Captions = new List<VContexts>();

        public void LoadCaption() { _Captions = Contexts.Query(DbName, "SELECT * FROM ZZCAPTION"); }

        /// <summary>The label id when there is no caption.</summary>
        public string Caption(string uid, string labelId)
        {
            return _Captions.Where(c => c["UID_CODE"] == uid && c["LABEL_ID"] == labelId).Select(c => c["CAPTION"]).FirstOrDefault() ?? labelId;
        }
    }

    /// <summary>The screen's custom fields.</summary>
    public class ZZCDF : BLogic
    {
        public List<VContexts> ZZCDFS = new List<VContexts>();

        public void Process() { ZZCDFS = Trans.Query("SELECT * FROM ZZCDF WHERE UID_CODE = @0 ORDER BY ORDINAL", UID_CODE); }
    }

    /// <summary>The screen's field dependencies: FIELD_NAME depends on DEPEND_NAME.</summary>
    public class XDepend : BLogic
    {
        public List<VContexts> Depends = new List<VContexts>();

        public void Process() { Depends = Trans.Query("SELECT * FROM ZZDEPEND WHERE UID_CODE = @0", UID_CODE); }
    }

    /// <summary>Buttons of the ';'-separated sets, of the class when one is given.</summary>
    public class ZZBTNS : BLogic
    {
        public string BTNS_CODE = "", BTN_CLASS_CODE = "", DATA_STATUS_CODE = "", VIEW_STAGEU_CODE = "";
        public Ixlelin.Framework.UI.WebBTNS XWebBTNS = new Ixlelin.Framework.UI.WebBTNS();

        public void Process()
        {
            foreach (string set in BTNS_CODE.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                XWebBTNS.Buttons.AddRange(Trans.Query("SELECT * FROM ZZBTN WHERE BTNS_CODE = @0 AND @1 IN ('', BTN_CLASS_CODE) ORDER BY ORDINAL", set, BTN_CLASS_CODE)
                    .Where(b => !b.getBoolean("NEED_VERIFIED") || DATA_STATUS_CODE == "Verified"));
        }
    }

    public class dbToolbar : ZZBTNS { }

    /// <summary>Builds the panels from the screen's tabs and the posted panel values.</summary>
    public class dbTab : BLogic
    {
        public Ixlelin.Framework.UI.WebPanels Panels;

        public void Create()
        {
            Panels = new Ixlelin.Framework.UI.WebPanels();
            Panels.Values = VContexts.Parse(ZZGeneral.XRequest("ZZPANELS")).Values;
            Panels.Tabs = Trans.Query("SELECT * FROM ZZTAB WHERE UID_CODE = @0 ORDER BY ORDINAL", UID_CODE);
        }
    }
}
