/*
 * Drives the page end to end through one simulated request at a time. Open turns a query string
 * into the current HttpContext, then runs OnInit, Process and Render, and keeps the HTML in _Page.
 * Post scrapes every input from the last page, sets the event and any changed fields, and opens
 * again. State carries between requests only through rendered fields, as with a real form post.
 * The other helpers read single values, the view status, toolbar buttons, grid rows and exceptions
 * back out of that HTML with regular expressions.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Ixlelin.UserPanel;
using Xunit;

namespace Security.Tests
{
    /// <summary>The page's jobs, driven through the controller as the start page drives it.</summary>
    public class ScreenTests
    {
        /// <summary>
        /// Holds the last rendered HTML. It starts empty, so a Post before any Open would send only
        /// the fields it is given.
        /// </summary>
        private string _Page = "";

        public ScreenTests() { Db.Create(); }

        /// <summary>One request; the query string carries what the page posts.</summary>
        private void Open(string query)
        {
            // The response writes to a throwaway writer. The page is taken from Render instead.
            HttpContext.Current = new HttpContext(new HttpRequest("UID02130A.aspx", "http://localhost/UID02130A.aspx", query), new HttpResponse(new StringWriter()));
            UID02130AUI ui = new UID02130AUI();
            ui.OnInit(HttpContext.Current);
            ui.Process();
            StringWriter page = new StringWriter();
            ui.Render(new HtmlTextWriter(page));
            _Page = page.ToString();
        }

        /// <summary>Posts the page's fields back, as its script does, with an event and changed fields.</summary>
        private void Post(string args, string status, params string[] fields)
        {
            // Needs each input to carry name before value in double quotes. Inputs without a value
            // are skipped, and a repeated name makes ToDictionary throw.
            var values = Regex.Matches(_Page, "<input[^>]* name=\"([^\"]*)\" value=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
            values["ZZEventArgs"] = args;
            values["ZZEventStatus"] = status;
            // Fields come as name, value pairs, so an even count is required.
            for (int i = 0; i < fields.Length; i += 2) values[fields[i]] = fields[i + 1];
            // Only values are URL-encoded, so names must already be safe in a query string.
            Open(string.Join("&", values.Select(v => v.Key + "=" + HttpUtility.UrlEncode(v.Value))));
        }

        private string Field(string name)
        {
            // The name goes into the pattern unescaped, which works for the letter-and-underscore
            // names used here. Gives null when the field is not rendered at all.
            Match m = Regex.Match(_Page, "name=\"" + name + "\" value=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        private string ViewStatus { get { return Regex.Match(_Page, "var vs='([^']*)'").Groups[1].Value; } }
        /// <summary>
        /// Without Singleline, '.' stops at a newline, so the toolbar must render on one line.
        /// </summary>
        private string Buttons { get { return string.Join(",", Regex.Matches(Regex.Match(_Page, "class=\"toolbar\">(.*?)</div>").Value, "value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value)); } }
        /// <summary>
        /// Counts rows by their pickup event text, one per row.
        /// </summary>
        private int GridRows { get { return Regex.Matches(_Page, "RETRIEVE;PICKUP").Count; } }
        /// <summary>
        /// Gives "" when the page has no exception list.
        /// </summary>
        private string Exceptions { get { return Regex.Match(_Page, "<ul class=\"exceptions\">(.*?)</ul>").Groups[1].Value; } }

        [Fact]
        public void Open_ShowsCaptionsFieldsCustomFieldSecurityToolbarAndGrid()
        {
            // Adds a custom field and two buttons, which must then show up after the standard
            // toolbar.
            Db.Exec("INSERT INTO ZZCDF (UID_CODE, CDF_CODE, CDF_TP_CODE, CDF_LENGTH, CDF_NAME01, ORDINAL) VALUES ('UID02130A', 'COLOR', 'C', 10, 'Colour', 108000);"
                + "INSERT INTO ZZBTN (BTNS_CODE, ORDINAL, BTN_CLASS_CODE, CAPTION, EVENT_ARGS, EVENT_STATUS, VIEW_STATUS) VALUES"
                + " ('UID02130A_FUNS', 1, 'FUNS', 'Label', 'PRINT;LABEL', 'VIEW', 'VIEW'), ('ADVANCE', 1, 'PRINT', 'Print', 'PRINT;LIST', 'VIEW', 'VIEW')");
            Open("ZZLiveBlock=DEMO");
            Assert.Equal(new[] { "A001", "Bolt", "100" }, new[] { Field("Txt_UOMMKTM_ITEM_NO"), Field("Txt_VARIABLE_ITEM_NAME01"), Field("Txt_UOMMKTM_UOM_XCHG") });
            Assert.Contains(">Market unit *</label>", _Page);
            Assert.Contains(">Colour</label>", _Page);
            Assert.Equal("", Field("Txt_CDF_COLOR"));
            Assert.Equal("TW", Field("Txt_UOMMKTM_USECURITY_CODE1"));
            Assert.Equal("First,Prev,Next,Last,Add,Edit,Delete,Label,Print", Buttons);
            Assert.Equal(3, GridRows);
            // Without the SECURITY_CODE right, the security field is not rendered at all, so Field
            // returns null.
            Db.Exec("DELETE FROM ZZDOCSRIGHT WHERE RIGHT_CODE = 'SECURITY_CODE'");
            Open("ZZLiveBlock=DEMO");
            Assert.Null(Field("Txt_UOMMKTM_USECURITY_CODE1"));
        }

        [Fact]
        public void Open_LnkKeysOpenThatRecord()
        {
            // lnk_ keys in the query string open that record instead of the first.
            Open("ZZLiveBlock=DEMO&lnk_UOMMKTM_ITEM_NO=B001&lnk_UOMMKTM_MK_UOM_CODE=BOX");
            Assert.Equal(new[] { "B001", "KG", "Washer" }, new[] { Field("Txt_UOMMKTM_ITEM_NO"), Field("Txt_UOMMKTM_UOM_CODE"), Field("Txt_VARIABLE_ITEM_NAME01") });
        }

        [Fact]
        public void Next_ShowsTheNextRecord()
        {
            Open("ZZLiveBlock=DEMO");
            Post("RETRIEVE;NEXT", "VIEW");
            Assert.Equal("A002", Field("Txt_UOMMKTM_ITEM_NO"));
            Assert.Equal("VIEW", ViewStatus);
        }

        [Fact]
        public void Lookup_FiltersTheRecordAndTheGrid()
        {
            Open("ZZLiveBlock=DEMO");
            Post("RETRIEVE;LOOKUP", "VIEW", "Txt_Quick_Value", "CTN");
            Assert.Equal("A002", Field("Txt_UOMMKTM_ITEM_NO"));
            Assert.Equal(1, GridRows);
        }

        [Fact]
        public void Grid_ShowsAPageAtATime()
        {
            // Cross-joins the unit table with itself to add one item per pair of units. The
            // asserts expect 19 rows in all: 15 on page one and 4 on page two, so 16 are added.
            Db.Exec("INSERT INTO UOMMKTM (ITEM_NO, UOM_CODE, MK_UOM_CODE) SELECT 'C' || a.UOM_CODE || b.UOM_CODE, 'PCS', 'BOX' FROM UOMTBLM a, UOMTBLM b");
            Open("ZZLiveBlock=DEMO");
            Assert.Equal(15, GridRows);
            Assert.Contains("page('Wxf',2)", _Page);
            Post("RETRIEVE;", "VIEW", "Wxf_PAGE", "2");
            // Paging the grid leaves the shown record on A001.
            Assert.Equal(new[] { "A001", "2" }, new[] { Field("Txt_UOMMKTM_ITEM_NO"), Field("Wxf_PAGE") });
            Assert.Equal(4, GridRows);
            Assert.DoesNotContain("page('Wxf',3)", _Page);
        }

        [Fact]
        public void Pickup_ShowsAndMarksTheChosenRow()
        {
            Open("ZZLiveBlock=DEMO");
            // Takes the last row's key, B001 in ascending order, and posts it as the event option.
            string key = Regex.Matches(_Page, "PICKUP','VIEW','([^']*)'").Cast<Match>().Last().Groups[1].Value;
            Post("RETRIEVE;PICKUP", "VIEW", "ZZEventOpts", key);
            Assert.Equal("B001", Field("Txt_UOMMKTM_ITEM_NO"));
            Assert.Contains("B001", Regex.Match(_Page, "<tr class=\"marked\".*?</tr>").Value);
        }

        [Fact]
        public void ActiveTab_RestoresTheRecordAndTheSearch()
        {
            Open("ZZLiveBlock=DEMO");
            Post("RETRIEVE;LOOKUP", "VIEW", "Txt_Quick_Value", "CTN");
            // The posted item B001 and blank search are overridden: the tab restores the last
            // lookup's record and value.
            Post("RETRIEVE;ACTIVETAB", "VIEW", "Txt_Quick_Value", "", "Txt_UOMMKTM_ITEM_NO", "B001");
            Assert.Equal(new[] { "A002", "CTN" }, new[] { Field("Txt_UOMMKTM_ITEM_NO"), Field("Txt_Quick_Value") });
            Assert.Equal(1, GridRows);
            // With no column chosen, the search falls back to the item, and the choice stays empty.
            Post("RETRIEVE;LOOKUP", "VIEW", "Txt_Quick_Field", "", "Txt_Quick_Value", "B001");
            Post("RETRIEVE;ACTIVETAB", "VIEW", "Txt_Quick_Value", "");
            Assert.Equal(new[] { "B001", "B001", "ZZLOOKUP_ANY_COLUMN" }, new[] { Field("Txt_UOMMKTM_ITEM_NO"), Field("Txt_Quick_Value"), Field("Txt_Quick_Field") });
        }

        [Fact]
        public void Add_FillsTheItemThenSaves()
        {
            Open("ZZLiveBlock=DEMO");
            // Clearing the unit fields lets DEFAULT fill them from item A002, and add mode leaves
            // only Save and Cancel.
            Post("DEFAULT;", "ADDNEW", "Txt_UOMMKTM_ITEM_NO", "A002", "Txt_UOMMKTM_UOM_CODE", "", "Txt_UOMMKTM_MK_UOM_CODE", "", "Txt_UOMMKTM_UOM_XCHG", "");
            Assert.Equal(new[] { "Nut", "PCS", "1" }, new[] { Field("Txt_VARIABLE_ITEM_NAME01"), Field("Txt_UOMMKTM_UOM_CODE"), Field("Txt_UOMMKTM_UOM_XCHG") });
            Assert.Equal("Save,Cancel", Buttons);
            Post("SAVE;", "VIEW", "Txt_UOMMKTM_MK_UOM_CODE", "BOX");
            Assert.Equal("", Exceptions);
            Assert.Equal(new[] { "VIEW", "ADMIN" }, new[] { ViewStatus, Field("Txt_UOMMKTM_UZADD_USER") });
            // The new A002/BOX row makes the grid four rows.
            Assert.Equal(4, GridRows);
        }

        [Fact]
        public void Save_ShowsTheRefusal()
        {
            Open("ZZLiveBlock=DEMO");
            // Only the market unit is left blank, since DEFAULT fills the unit and factor. The
            // refusal therefore names that field by its caption and keeps the page in ADDNEW.
            Post("DEFAULT;", "ADDNEW", "Txt_UOMMKTM_ITEM_NO", "A002", "Txt_UOMMKTM_MK_UOM_CODE", "");
            Post("SAVE;", "VIEW");
            Assert.Equal("<li>Market unit: DataMiss </li>", Exceptions);
            Assert.Equal("ADDNEW", ViewStatus);
        }

        [Fact]
        public void Edit_SavesTheFactor()
        {
            Open("ZZLiveBlock=DEMO");
            Post("RETRIEVE;", "UPDATE");
            Assert.Equal("UPDATE", ViewStatus);
            Post("SAVE;", "VIEW", "Txt_UOMMKTM_UOM_XCHG", "9.5");
            Assert.Equal(new[] { "VIEW", "9.5", "ADMIN" }, new[] { ViewStatus, Field("Txt_UOMMKTM_UOM_XCHG"), Field("Txt_UOMMKTM_UZCHG_USER") });
        }

        [Fact]
        public void Delete_ShowsTheNextRecord()
        {
            Open("ZZLiveBlock=DEMO");
            // Deleting A001 moves to A002 and leaves two grid rows.
            Post("DELETE;", "VIEW");
            Assert.Equal("A002", Field("Txt_UOMMKTM_ITEM_NO"));
            Assert.Equal(2, GridRows);
        }

        [Fact]
        public void Cancel_LeavesTheEdit()
        {
            Open("ZZLiveBlock=DEMO&lnk_UOMMKTM_ITEM_NO=B001");
            Post("RETRIEVE;", "UPDATE");
            Post("RETRIEVE;CANCEL", "VIEW");
            // After cancel, the page is back in VIEW showing A001.
            Assert.Equal(new[] { "VIEW", "A001" }, new[] { ViewStatus, Field("Txt_UOMMKTM_ITEM_NO") });
        }

        [Fact]
        public void UserDefinedAction_ReachesOnUserDef()
        {
            Open("ZZLiveBlock=DEMO");
            Post("RETRIEVE;", "UPDATE");
            // A user-defined event raised from edit mode returns to VIEW on the same record
            // without exceptions.
            Post("PRINT;LABEL", "VIEW");
            Assert.Equal(new[] { "VIEW", "A001", "" }, new[] { ViewStatus, Field("Txt_UOMMKTM_ITEM_NO"), Exceptions });
        }

        [Fact]
        public void Open_RefusesASessionWithNoUser()
        {
            Open("ZZLiveBlock=NONE");
            Assert.Contains("NotAccessRight", Exceptions);
            // With no user for the live block, access is refused and no record is shown.
            Assert.Equal("", Field("Txt_UOMMKTM_ITEM_NO"));
        }
    }
}
