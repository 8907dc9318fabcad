// Stand-in for the framework's web pieces (Ixlelin.Framework.UI, .Web), which can't be had: the
// status data and panels carried over in hidden fields, the fields, form, toolbar, lookup, grid
// and window that write the page, and BaseAction, which dispatches the posted event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Dot.StreamObject;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;

namespace Ixlelin.Framework.UI
{
    /// <summary>The status data, carried over to the next postback; the event fields are posted.</summary>
    public class XStatus : VContexts
    {
        internal static readonly string[] EventFields = { "ZZEventArgs", "ZZEventOpts", "ZZEventStatus", "ZZEventStage" };

        public void OnInit(HttpContext context)
        {
            Values = Parse(context.Request["ZZSTATUS"]).Values;
            foreach (string name in EventFields) this[name] = context.Request[name];
            if (context.Request["ZZLiveBlock"] != null) this["ZZLiveBlock"] = context.Request["ZZLiveBlock"];
        }
    }

    /// <summary>Values by panel and key, carried over like the status data, and the tabs.</summary>
    public class WebPanels : VContexts
    {
        public List<VContexts> Tabs = new List<VContexts>();

        public string this[string panel, string key]
        {
            get { return this[panel + "." + key]; }
            set { this[panel + "." + key] = value; }
        }

        public void setValue(string panel, string key, VContexts value) { this[panel, key] = value.ToString(); }
        public VContexts getVContexts(string panel, string key) { return Parse(this[panel, key]); }
    }

    /// <summary>Offers the values of ACTIVE_FIELD (TABLE.COLUMN) to choose.</summary>
    public class WebBrowser
    {
        public string UGET_CODE = "", Data_Viewer = "", ACTIVE_FIELD = "";

        internal void Render(HtmlTextWriter w, string id, StreamContext trans)
        {
            string[] f = ACTIVE_FIELD.Split('.');
            w.Write("<datalist id=\"" + id + "\">");
            foreach (Dictionary<string, object> r in trans.Rows("SELECT DISTINCT " + StreamContext.Quote(f[1]) + " AS V FROM " + StreamContext.Quote(f[0]) + " ORDER BY 1"))
                w.Write("<option value=\"" + Window.E(Convert.ToString(r["V"])) + "\">");
            w.Write("</datalist>");
        }
    }

    public class AComponent
    {
        public string Name = "", Caption = "", Text = "", STATUS_CODE = "", OnBlurEvents = "", UGET_CODE = "";
        public int Length, Height, Decimal_Point, COLSPAN, ROWSPAN, Index;
        public bool Compulsory, NEW_LINE, NEW_CELL, LINE_REVEAL;
        public WebBrowser Browser;
        protected string InputType = "text";

        /// <summary>Fields that can't be edited still post their value (readonly); a new record
        /// clears the record's fields ("fld"), not the authorised ones ("auth").</summary>
        internal void Render(HtmlTextWriter w, string viewStatus, bool auth, StreamContext trans)
        {
            bool editable = !auth && Window.In(STATUS_CODE, viewStatus);
            if (STATUS_CODE == "HIDDEN")
            {
                w.Write(Window.Hidden(Name, Text));
                return;
            }
            w.Write("<td><label for=\"" + Name + "\"" + (Compulsory ? " class=\"compulsory\">" : ">") + Window.E(Caption) + (Compulsory ? " *" : "")
                + "</label></td><td><input class=\"" + (auth ? "auth" : "fld") + "\" type=\"" + InputType + "\" id=\"" + Name + "\" name=\"" + Name + "\" value=\"" + Window.E(Text) + "\""
                + (Length > 0 ? " maxlength=\"" + Length + "\"" : "") + (editable ? "" : " readonly")
                + (OnBlurEvents != "" ? " onblur=\"" + Window.E(OnBlurEvents) + "\"" : "")
                + (Browser != null && editable ? " list=\"" + Name + "_list\">" : ">"));
            if (Browser != null && editable) Browser.Render(w, Name + "_list", trans);
            w.Write("</td>");
        }
    }

    public class WebTextBox : AComponent { }
    public class WebFloatBox : AComponent { }
    public class WebCaption : AComponent { }
    public class WebDateBox : AComponent { public WebDateBox() { InputType = "date"; } }
    public class WebCheckBox : AComponent { public WebCheckBox() { InputType = "checkbox"; } }
    public class WebHideBox : AComponent { public WebHideBox() { InputType = "hidden"; } }

    public class XForm
    {
        public string UID_CODE = "", DbName = "";
        internal List<AComponent> Objects = new List<AComponent>();
        private List<AComponent> _Auth = new List<AComponent>();
        internal List<VContexts> Depends = new List<VContexts>();

        public void AddObject(AComponent component) { Objects.Add(component); }

        /// <summary>Shown read-only, after the fields.</summary>
        public void AuthObject(AComponent component) { _Auth.Add(component); }

        public void AddXDepend(List<VContexts> depends) { Depends = depends; }

        internal IEnumerable<AComponent> All { get { return Objects.OrderBy(c => c.Index).Concat(_Auth); } }

        internal void Render(HtmlTextWriter w, string viewStatus, StreamContext trans)
        {
            w.Write("<table class=\"form\"><tr>");
            bool first = true;
            foreach (AComponent c in All)
            {
                if (c.NEW_LINE && !first && c.STATUS_CODE != "HIDDEN") w.Write("</tr><tr>");
                first = false;
                c.Render(w, viewStatus, _Auth.Contains(c), trans);
            }
            w.Write("</tr></table>");
        }
    }

    public class WebOption
    {
        public string Name = "", STATUS_CODE = "", VIEW_STATUS_CODE = "", VIEW_STAGEU_CODE = "", Text = "";
        private List<KeyValuePair<string, string>> _Options = new List<KeyValuePair<string, string>>();

        public void Add(string value, string caption) { _Options.Add(new KeyValuePair<string, string>(value, caption)); }

        /// <summary>The posted choice, the first shown as chosen when empty; HIDDEN keeps it out of sight.</summary>
        internal void Render(HtmlTextWriter w)
        {
            string chosen = Text != "" ? Text : _Options.Select(o => o.Key).FirstOrDefault() ?? "";
            if (STATUS_CODE == "HIDDEN")
            {
                w.Write(Window.Hidden(Name, chosen));
                return;
            }
            w.Write("<select name=\"" + Name + "\">");
            foreach (KeyValuePair<string, string> o in _Options)
                w.Write("<option value=\"" + Window.E(o.Key) + "\"" + (o.Key == chosen ? " selected>" : ">") + Window.E(o.Value) + "</option>");
            w.Write("</select>");
        }
    }

    public class WebLookup
    {
        public string Name = "Txt_Quick_Value", Text = "", UGET_CODE = "", DbName = "";
        public StreamContext Trans;
        public WebOption XWebOption = new WebOption();

        internal void Render(HtmlTextWriter w)
        {
            w.Write("<div class=\"lookup\">");
            XWebOption.Render(w);
            w.Write("<input name=\"" + Name + "\" value=\"" + Window.E(Text) + "\"><input type=\"button\" value=\"?\" onclick=\"post('RETRIEVE;LOOKUP','VIEW')\"></div>");
        }
    }

    /// <summary>Buttons, each a row of the buttons table.</summary>
    public class WebBTNS
    {
        public List<VContexts> Buttons = new List<VContexts>();
    }

    /// <summary>The grid of a stored query, a page at a time; choosing a row posts PICKUP.</summary>
    public class WebCellsPanel
    {
        public string ZZMUKI_EDITION = "", Name = "", UID_CODE = "", USQL_CODE = "", STATUS_CODE = "", DbName = "",
            VIEW_STATUS_CODE = "", VIEW_STAGEU_CODE = "", ZZEventArgs = "", Pointer_Value = "";
        public bool IsRender, WxfLook_Up;
        public int PageSize = 15;
        public StreamContext Trans;
        /// <summary>PAGE: the page shown.</summary>
        public VContexts VIEW_STATUS = new VContexts();
        private List<string[]> _Clauses = new List<string[]>();
        private Wxf _Wxf = new Wxf();
        private bool _More;

        public void OnInit(HttpContext context)
        {
            if (context.Request[Name + "_PAGE"] != null) VIEW_STATUS["PAGE"] = context.Request[Name + "_PAGE"];
        }

        public void AddXWhereClause(string mode, string columns, string text) { _Clauses.Add(new[] { mode, columns, text }); }

        private int Page { get { return Math.Max(1, VIEW_STATUS.getInteger("PAGE")); } }

        public void Process()
        {
            ZZSQLStatement statement = new ZZSQLStatement();
            statement.Trans = Trans;
            statement.UID_CODE = UID_CODE;
            statement.Restrict = Page * PageSize + 1;
            statement.Process(USQL_CODE);
            ZZQLite q = statement.oZZQLite;
            foreach (string[] c in _Clauses) q.AddXWhereClause(c[0], c[1], c[2]);
            q.Make();
            QueryRows rows = new QueryRows(Trans);
            rows.CommandText = q.SQLStatement;
            rows.Open();
            ZZCOLUMN column = new ZZCOLUMN();
            column.Trans = Trans;
            List<AttributeMapping> keys = q.AttributeMappings.Where(a => { column.getDefault(a.TableName, a.ColumnName); return column.PK_COLUMN_BIT; }).ToList();
            _Wxf.XDeclareStart();
            q.AttributeMappings.ForEach(_Wxf.XDeclare);
            for (int n = 0; !rows.EOF; n++, rows.MoveNext())
            {
                if (n < (Page - 1) * PageSize) continue;
                _Wxf.AddNew();
                for (int i = 0; i < q.AttributeMappings.Count; i++) _Wxf[q.AttributeMappings[i].Name] = rows[i];
                _Wxf.PK_DATA = string.Join("|", keys.Select(k => ZZGeneral.Base64Encoder(k.ColumnName + "=" + _Wxf[k.Name])));
                _Wxf.Update();
            }
            rows.Close();
            _More = _Wxf.Rows.Count > PageSize;
            if (_More) _Wxf.Rows.RemoveAt(PageSize);
        }

        internal void Render(HtmlTextWriter w, ZZCaptions captions)
        {
            w.Write(Window.Hidden(Name + "_PAGE", Page.ToString()) + "<table class=\"grid\"><tr>");
            foreach (AttributeMapping a in _Wxf.Columns) w.Write("<th>" + Window.E(captions.Caption(UID_CODE, "lbl_" + a.Name)) + "</th>");
            foreach (VContexts r in _Wxf.Rows)
            {
                w.Write("</tr><tr" + (r["PK_DATA"] == Pointer_Value ? " class=\"marked\"" : "") + " onclick=\"post('RETRIEVE;PICKUP','VIEW','" + Window.E(r["PK_DATA"]) + "')\">");
                foreach (AttributeMapping a in _Wxf.Columns) w.Write("<td>" + Window.E(r[a.Name]) + "</td>");
            }
            w.Write("</tr></table>");
            if (Page > 1) w.Write("<input type=\"button\" value=\"&lt;\" onclick=\"page('" + Name + "'," + (Page - 1) + ")\">");
            if (_More) w.Write("<input type=\"button\" value=\"&gt;\" onclick=\"page('" + Name + "'," + (Page + 1) + ")\">");
        }
    }

    /// <summary>Collects the parts of a screen, loads the posted values and writes the page.</summary>
    public class Window
    {
        public StreamContext Trans;
        public string ZZLiveBlock = "", LOGON_LANG = "", DbName = "", VIEW_STATUS_CODE = "", VIEW_STAGEU_CODE = "", UID_CODE = "", Template = "";
        public XStatus WindowsStatus = new XStatus();
        public List<LogisticException> Exceptions = new List<LogisticException>();
        private WebPanels _Panels = new WebPanels();
        private WebLookup _Lookup;
        private List<XForm> _Forms = new List<XForm>();
        private List<WebCellsPanel> _Grids = new List<WebCellsPanel>();
        private List<WebBTNS> _ToolBars = new List<WebBTNS>();

        // post: the event, the view status it asks for and its option; a new record starts empty.
        // RefreshData posts DEFAULT, keeping the view status, while a record is being edited.
        private const string Script = @"
function post(a,s,o){var f=document.forms[0];if(s=='ADDNEW'&&vs!='ADDNEW')f.querySelectorAll('.fld').forEach(function(e){e.value='';});
f.ZZEventArgs.value=a;f.ZZEventStatus.value=s;f.ZZEventOpts.value=o||'';f.submit();return false;}
function RefreshData(uget,mode,field){if(vs=='ADDNEW'||vs=='UPDATE')post('DEFAULT',vs);}
function page(n,p){document.forms[0][n+'_PAGE'].value=p;post('RETRIEVE;','VIEW');}";

        internal static string E(string s) { return HttpUtility.HtmlAttributeEncode(s ?? ""); }
        internal static string Hidden(string name, string value) { return "<input type=\"hidden\" name=\"" + name + "\" value=\"" + E(value) + "\">"; }

        /// <summary>The list of statuses holds the view status ("" is VIEW).</summary>
        internal static bool In(string statuses, string status)
        {
            return statuses.Split(',', ';').Contains(status == "" ? "VIEW" : status);
        }

        public void AddPanels(WebPanels panels) { _Panels = panels; }
        public void AddLookUp(WebLookup lookup) { _Lookup = lookup; }
        public void AddWebForm(XForm form) { _Forms.Add(form); }
        public void AddWxfPanel(WebCellsPanel grid) { _Grids.Add(grid); }
        public void AddToolBar(WebBTNS toolbar) { _ToolBars.Add(toolbar); }

        public void OnInit(HttpContext context)
        {
            foreach (AComponent c in _Forms.SelectMany(f => f.All))
                if (context.Request[c.Name] != null) c.Text = context.Request[c.Name];
            if (_Lookup == null) return;
            _Lookup.Text = context.Request[_Lookup.Name] ?? "";
            _Lookup.XWebOption.Text = context.Request[_Lookup.XWebOption.Name] ?? "";
        }

        public void Render(HtmlTextWriter w)
        {
            WindowsStatus["IsPostBack"] = "YES";
            w.Write("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + UID_CODE + "</title><script>var vs='" + E(VIEW_STATUS_CODE) + "';" + Script
                + "</script></head><body><form method=\"post\" action=\"?ZZLiveBlock=" + HttpUtility.UrlEncode(ZZLiveBlock) + "\">"
                + Hidden("ZZSTATUS", WindowsStatus.ToString()) + Hidden("ZZPANELS", _Panels.ToString())
                + string.Concat(XStatus.EventFields.Select(n => Hidden(n, ""))) + "<div class=\"tabs\">");
            foreach (VContexts t in _Panels.Tabs)
                w.Write("<a href=\"#\" onclick=\"return post('RETRIEVE;ACTIVETAB','VIEW')\">" + E(t["CAPTION"]) + "</a>");
            w.Write("</div><div class=\"toolbar\">");
            foreach (VContexts b in _ToolBars.SelectMany(t => t.Buttons).Where(b => In(b["VIEW_STATUS"], VIEW_STATUS_CODE)))
                w.Write("<input type=\"button\" value=\"" + E(b["CAPTION"]) + "\" onclick=\"post('" + E(b["EVENT_ARGS"]) + "','" + E(b["EVENT_STATUS"]) + "')\">");
            w.Write("</div>");
            _Lookup?.Render(w);
            ZZCaptions captions = new ZZCaptions();
            captions.DbName = DbName;
            captions.LoadCaption();
            if (Exceptions.Count > 0)
            {
                w.Write("<ul class=\"exceptions\">");
                foreach (LogisticException x in Exceptions)
                    w.Write("<li>" + E(captions.Caption(UID_CODE, "lbl_" + x.Name)) + ": " + E(x.Logistic) + " " + E(x.Refx) + "</li>");
                w.Write("</ul>");
            }
            foreach (XForm f in _Forms) f.Render(w, VIEW_STATUS_CODE, Trans);
            foreach (WebCellsPanel g in _Grids.Where(g => In(g.STATUS_CODE, VIEW_STATUS_CODE))) g.Render(w, captions);
            w.Write("</form></body></html>");
        }
    }
}

namespace Ixlelin.Framework.Web
{
    /// <summary>A screen's controller: Process dispatches the posted event "ACTION;CODE".</summary>
    public abstract class BaseAction
    {
        public StreamContext Trans;
        public string DbName = "", ZZEventArgs = "", ZZVIEW_STATUS_CODE = "";

        public virtual void OnInit(HttpContext context) { }
        public virtual void Render(HtmlTextWriter writer) { }
        public virtual void OnRetrieve(string code) { }
        public virtual void OnDefault() { }
        public virtual void OnAddNew() { }
        public virtual void OnUpdate() { }
        public virtual void OnDelete() { }
        public virtual void OnUserDef(string action, string code) { }

        public virtual void Process()
        {
            string[] e = (ZZEventArgs + ";").Split(';');
            switch (e[0])
            {
                case "":
                case "RETRIEVE": OnRetrieve(e[1]); break;
                case "DEFAULT": OnDefault(); break;
                case "SAVE":
                    if (ZZVIEW_STATUS_CODE == "ADDNEW") OnAddNew();
                    else if (ZZVIEW_STATUS_CODE == "UPDATE") OnUpdate();
                    break;
                case "DELETE": OnDelete(); break;
                default: OnUserDef(e[0], e[1]); break;
            }
        }
    }
}
