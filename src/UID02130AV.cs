/*
 * Builds and renders a web screen for one record that holds an item number, two unit codes and a
 * decimal exchange factor, with a paged data grid beside it. OnInit loads the request status and
 * resolves the logon from the live block. It then configures the fixed fields, the search options,
 * the custom fields, the audit captions and the grid, and registers them all on one Window that
 * shares the Trans context. setValue copies posted field text into the entity, and getValue copies
 * the entity back into the fields and panel keys. Render builds the toolbars, applies the search
 * filter to the grid and renders the window, so it relies on the state that OnInit set up.
 */
using System;
using System.Web;
using System.Collections.Generic;
using Dot.StreamObject;
using Ixlelin.Entity;
using Ixlelin.Framework;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.Util;

namespace Ixlelin.UserPanel
{
	/// <summary>
	/// Interface 序 UID02130A
	/// </summary>
	public class UID02130AV
	{
		/// <summary>
		/// Tag passed to ZZTrace in OnInit and Render, so trace lines from this screen can be told
		/// apart.
		/// </summary>
		private const string ZFILE_NAME = "UID02130AV";
		/// <summary>
		/// Handed to the grid panel as ZZMUKI_EDITION during OnInit.
		/// </summary>
		private const string IXLELIN_EDITION = "MIN";


		/// <summary>
		/// Created in OnInit, which adds every field to it and then adds it to the window; it stays
		/// null until OnInit runs.
		/// </summary>
		private XForm oXForm;
		/// <summary>
		/// Built from DbName in OnInit and handed to the converter, permission check, tab builder,
		/// window, lookup, toolbars and grid, so they all work against one context.
		/// </summary>
		private StreamContext Trans;
		
		/// <summary>
		/// OnInit replaces this initial instance with the panels built by dbTab, and the ZZPanels
		/// setter can swap it again. getValue and Render write keys into whichever instance is
		/// current.
		/// </summary>
		private WebPanels objWebPanels = new WebPanels();
		private XEventArgs objXEventArgs = new XEventArgs();
		private ZZDocsPermission _DocsPermission = new ZZDocsPermission();

		/// <summary>
		/// Public list that Render hands to the window just before rendering, so exceptions added
		/// by a caller before Render reach the output.
		/// </summary>
		public List<LogisticException> Exceptions = new List<LogisticException>();
		
		/// <summary>
		/// Filled from the HTTP context in OnInit. Its "IsPostBack" entry decides whether setValue
		/// applies request overrides, and Render writes the view status back into it and gives it
		/// to the window.
		/// </summary>
		private XStatus _STATUS_DATA = new XStatus();
		/// <summary>
		/// Its Text is the search value, exposed as ZZLookup; Render filters the grid only when
		/// both this and the option text are non-empty.
		/// </summary>
		private WebLookup _WebLookup = new WebLookup();
		/// <summary>
		/// Its Text names the column or columns to search, exposed as ZZWebOption; OnInit fills its
		/// entries.
		/// </summary>
		private WebOption _WebOption = new WebOption();		
		private Window oWindow = new Window();
		private WebBTNS objWebBTNS = new WebBTNS();

		/// <summary>
		/// Grid bound to query code "QID02130A"; set up in OnInit and filtered and processed in
		/// Render.
		/// </summary>
		private WebCellsPanel _WebCellsPanel = new WebCellsPanel();

		//Objects.
		private WebCaption objUOMMKTM_USECURITY_CODE1 = new WebCaption();
		/// <summary>
		/// Audit and security captions are added to the form only when the logon has the
		/// "SECURITY_CODE" access right, but getValue fills their text either way.
		/// </summary>
		private WebCaption objUOMMKTM_USECURITY_CODE2 = new WebCaption();
		private WebCaption objUOMMKTM_USECURITY_CODE3 = new WebCaption();
		private WebCaption objUOMMKTM_USECURITY_CODE4 = new WebCaption();
		private WebCaption objUOMMKTM_USECURITY_CODE5 = new WebCaption();
		private WebCaption objUOMMKTM_USECURITY_CODE6 = new WebCaption();
		private WebCaption objUOMMKTM_UZADD_DATE = new WebCaption();
		private WebCaption objUOMMKTM_UZADD_USER = new WebCaption();
		private WebCaption objUOMMKTM_UZCHG_DATE = new WebCaption();
		private WebCaption objUOMMKTM_UZCHG_USER = new WebCaption();
		private WebCaption objUOMMKTM_USECURITY_RIGHT = new WebCaption();
		private WebCaption objUOMMKTM_USTAGE_CODE = new WebCaption();
		/// <summary>
		/// Hidden box added in every case, whatever the access right.
		/// </summary>
		private WebHideBox objDATA_VFS_UXDIR_CODE = new WebHideBox();
		/// <summary>
		/// Caption added in every case and given the fixed screen code as its text.
		/// </summary>
		private WebCaption objUOMMKTM_XUID_CODE = new WebCaption();

		//CDF.
		private List< AComponent> _ZZCDFElect = new List<AComponent>();
		
		//Attributes.
		private string _ATVT_CODE = "";
		/// <summary>
		/// Key used for captions, permissions, panels, toolbars and the grid; OnInit assigns the
		/// same value again.
		/// </summary>
		private string UID_CODE = "UID02130A";
		private string _DbName = "";

		/// <summary>
		/// Starts as "NONE"; the toolbars in Render take the entity's DATA_STATUS_CODE rather than
		/// this field.
		/// </summary>
		private string _DATA_STATUS_CODE = "NONE";
		private string _LOGON_LANG = "";
		/// <summary>
		/// Live block key taken from the status store; it selects the XLiveManagement entry that
		/// supplies the logon id and, as a fallback, the language.
		/// </summary>
		private string _ZZLiveBlock = "";
		private string _ZZEventOpts = "";
		private string _ZZVIEW_STATUS_CODE = "";
		private string _ZZVIEW_STAGEU_CODE = "";
		private string _ZZEventStatus = "";
		private string _ZZEventStage = "";
		private string _ZZEventArgs = "";
		private string _ZZLOGON_ID = "";

		/// <summary>
		/// Given the live block and Trans in OnInit; it converts between field text and entity
		/// values in both directions.
		/// </summary>
		private XConvert _Convert = new XConvert();
		private ZZCaptions _Captions = new ZZCaptions();
		/// <summary>
		/// Record that setValue fills and getValue reads; the Entity setter can replace it.
		/// </summary>
		private UID02130AE _UID02130AEntity = new UID02130AE();
		
		private WebTextBox objUOMMKTM_ITEM_NO = new WebTextBox();
		/// <summary>
		/// Attached as the ITEM_NO field's browser in OnInit, with its source set to
		/// "PARTBLM.ITEM_NO".
		/// </summary>
		private WebBrowser objUOMMKTM_ITEM_NOBrw = new WebBrowser();
		private WebTextBox objVARIABLE_ITEM_NAME01 = new WebTextBox();
		private WebTextBox objUOMMKTM_UOM_CODE = new WebTextBox();
		private WebTextBox objVARIABLE_ITEM_NAME02 = new WebTextBox();
		private WebTextBox objUOMMKTM_MK_UOM_CODE = new WebTextBox();
		/// <summary>
		/// Attached as the MK_UOM_CODE field's browser in OnInit, with its source set to
		/// "UOMTBLM.UOM_CODE".
		/// </summary>
		private WebBrowser objUOMMKTM_MK_UOM_CODEBrw = new WebBrowser();
		/// <summary>
		/// Configured in OnInit with length 15 and 5 decimal places.
		/// </summary>
		private WebFloatBox objUOMMKTM_UOM_XCHG = new WebFloatBox();


#region ..Operations..

		#region public void setValue() 

		/// <summary>
		/// Operation Model..setValue
		/// </summary>
		public void setValue() 
        {                            
			// Each field's posted text goes into the entity. On a first request (empty
			// "IsPostBack"), a non-empty "lnk_" request value replaces the key field. For example,
			// an empty box plus lnk_UOMMKTM_ITEM_NO=A100 gives ITEM_NO "A100", while on a postback
			// the box text wins.
			_UID02130AEntity.ITEM_NO = _Convert.ToString(objUOMMKTM_ITEM_NO.Text);
			if (_STATUS_DATA["IsPostBack"] == "")
			{ 
				if (ZZGeneral.XRequest("lnk_UOMMKTM_ITEM_NO") != "") _UID02130AEntity.ITEM_NO = ZZGeneral.XRequest("lnk_UOMMKTM_ITEM_NO"); 
			}
			
			// The name fields have no "lnk_" override and always take the field text.
			_UID02130AEntity.ITEM_NAME01 = _Convert.ToString(objVARIABLE_ITEM_NAME01.Text);
			_UID02130AEntity.UOM_CODE = _Convert.ToString(objUOMMKTM_UOM_CODE.Text);
			if (_STATUS_DATA["IsPostBack"] == "")
			{ 
				if (ZZGeneral.XRequest("lnk_UOMMKTM_UOM_CODE") != "") _UID02130AEntity.UOM_CODE = ZZGeneral.XRequest("lnk_UOMMKTM_UOM_CODE"); 
			}
			
			_UID02130AEntity.ITEM_NAME02 = _Convert.ToString(objVARIABLE_ITEM_NAME02.Text);
			_UID02130AEntity.MK_UOM_CODE = _Convert.ToString(objUOMMKTM_MK_UOM_CODE.Text);
			if (_STATUS_DATA["IsPostBack"] == "")
			{ 
				if (ZZGeneral.XRequest("lnk_UOMMKTM_MK_UOM_CODE") != "") _UID02130AEntity.MK_UOM_CODE = ZZGeneral.XRequest("lnk_UOMMKTM_MK_UOM_CODE"); 
			}
			
			// The exchange factor has no request override; its text is converted to decimal
			// through the shared converter.
			_UID02130AEntity.UOM_XCHG = _Convert.ToDecimal(objUOMMKTM_UOM_XCHG.Text);
			
		}

		#endregion

		#region public void getValue() 

		/// <summary>
		/// Operation Model..getValue
		/// </summary>
		/// <note>
		/// for InItialize the XInitLayout
		/// </note>
		public void getValue()
		{			
			// The key values also go into the panel under XITEM_NO, XUOM_CODE and XMK_UOM_CODE, as
			// well as into their text fields below.
			objWebPanels["UID02130A", "XITEM_NO"] = _Convert.ToString(_UID02130AEntity.ITEM_NO);
			objWebPanels["UID02130A", "XUOM_CODE"] = _Convert.ToString(_UID02130AEntity.UOM_CODE);
			objWebPanels["UID02130A", "XMK_UOM_CODE"] = _Convert.ToString(_UID02130AEntity.MK_UOM_CODE);            
			objUOMMKTM_ITEM_NO.Text = _Convert.ToString(_UID02130AEntity.ITEM_NO);
			objVARIABLE_ITEM_NAME01.Text = _Convert.ToString(_UID02130AEntity.ITEM_NAME01);
			objUOMMKTM_UOM_CODE.Text = _Convert.ToString(_UID02130AEntity.UOM_CODE);
			objVARIABLE_ITEM_NAME02.Text = _Convert.ToString(_UID02130AEntity.ITEM_NAME02);
			objUOMMKTM_MK_UOM_CODE.Text = _Convert.ToString(_UID02130AEntity.MK_UOM_CODE);
			objUOMMKTM_UOM_XCHG.Text = _Convert.ToString(_UID02130AEntity.UOM_XCHG);
			// Audit values are assigned without the converter; USECURITY_RIGHT is turned into text
			// with ToString.
			objUOMMKTM_USECURITY_CODE1.Text = _UID02130AEntity.USECURITY_CODE1;
			objUOMMKTM_USECURITY_CODE2.Text = _UID02130AEntity.USECURITY_CODE2;
			objUOMMKTM_USECURITY_CODE3.Text = _UID02130AEntity.USECURITY_CODE3;
			objUOMMKTM_USECURITY_CODE4.Text = _UID02130AEntity.USECURITY_CODE4;
			objUOMMKTM_USECURITY_CODE5.Text = _UID02130AEntity.USECURITY_CODE5;
			objUOMMKTM_USECURITY_CODE6.Text = _UID02130AEntity.USECURITY_CODE6;
			objUOMMKTM_USECURITY_RIGHT.Text = _UID02130AEntity.USECURITY_RIGHT.ToString();
			objUOMMKTM_UZADD_DATE.Text = _UID02130AEntity.UZADD_DATE;
			objUOMMKTM_UZADD_USER.Text = _UID02130AEntity.UZADD_USER;
			objUOMMKTM_UZCHG_DATE.Text = _UID02130AEntity.UZCHG_DATE;
			objUOMMKTM_UZCHG_USER.Text = _UID02130AEntity.UZCHG_USER;

		}

		#endregion

		#region public void OnInit(HttpContext objHttpContext) 

		/// <summary>
		/// Operation Model..OnInit
		/// </summary>
		/// <param name="objHttpContext">
		///  HttpContext
		/// </param>
		public void OnInit(HttpContext objHttpContext)
		{
			// Sets the screen code and database name first, because the status store, Trans and
			// every later setup step depend on them.
			UID_CODE = "UID02130A";
			DbName = ZZGeneral.DbName();
			
			// The store must be loaded from the context before the entries below are read; it also
			// records this screen's code and query code.
			_STATUS_DATA.OnInit(objHttpContext);
			_STATUS_DATA["ZZXUID_CODE"] = UID_CODE;
			_STATUS_DATA["ZZUSQL_CODE"] = "QID02130A";

			ZZEventOpts = _STATUS_DATA["ZZEventOpts"];
			ZZLiveBlock = _STATUS_DATA["ZZLiveBlock"];
			LOGON_LANG = _STATUS_DATA["LOGON_LANG"];
			ZZEventStatus = _STATUS_DATA["ZZEventStatus"];
			ZZEventStage = _STATUS_DATA["ZZEventStage"];
			ZZEventArgs = _STATUS_DATA["ZZEventArgs"];
			ZZVIEW_STATUS_CODE = _STATUS_DATA["ZZVIEW_STATUS_CODE"];
			ZZVIEW_STAGEU_CODE = _STATUS_DATA["ZZVIEW_STAGEU_CODE"];
			// Trans is created only after DbName is known, and every component configured below
			// receives it.
			Trans = new StreamContext(DbName);
			ZZTrace.Debug(ZFILE_NAME, "...123456...---" + ZZLiveBlock);
			
			XLiveManagement _LiveManager = XLiveManagement.getInstance();			
			_LiveManager.DbName = DbName;

			// The language from the status store takes priority; the live block value is used only
			// when the store has none.
			ZZLOGON_ID = _LiveManager[ZZLiveBlock].getValue("LOGON_ID");
			if (LOGON_LANG == "") LOGON_LANG = _LiveManager[ZZLiveBlock].getValue("LOGON_LANG");

			_Convert.ZZLiveBlock = ZZLiveBlock;
			_Convert.Trans = Trans;
			_Captions.DbName = DbName;
			_DocsPermission.Trans = Trans;

			// dbTab builds the panels for this screen, and they replace objWebPanels before being
			// added to the window.
			dbTab _dbTab = new dbTab();
			_dbTab.UID_CODE = UID_CODE;
			_dbTab.Trans = Trans;
			_dbTab.Create();
			objWebPanels = _dbTab.Panels;
			oWindow.AddPanels(objWebPanels);
			oWindow.Trans = Trans;
			oWindow.ZZLiveBlock = ZZLiveBlock;
 			oWindow.LOGON_LANG = LOGON_LANG;
 
			ZZSetting _ZZSetting = new ZZSetting();
			_ZZSetting.Trans = Trans; 

			//Initing Lookup field.
			// Lookup field title.
			// begin
			_Captions.LoadCaption();

			// Search options start with status "VIEW".
			_WebOption.Name = "Txt_Quick_Field";
			_WebOption.STATUS_CODE = "VIEW";
			_WebOption.VIEW_STATUS_CODE = "VIEW";

			//
			// the option can be browsed by a column not defined in lookup.
			// 
			Boolean _ZZLOOKUP_ANY_COLUMN = _ZZSetting.getBoolean("ZZLOOKUP_ANY_COLUMN", "YES");
			// When the "ZZLOOKUP_ANY_COLUMN" setting is true (default "YES"), an "any column"
			// entry is added and the option status and stage both become "HIDDEN".
			if (_ZZLOOKUP_ANY_COLUMN)
			{
				_WebOption.Add("ZZLOOKUP_ANY_COLUMN", _Captions.Caption(UID_CODE, "lbl_ZZLOOKUP_ANY_COLUMN"));
				_WebOption.STATUS_CODE = "HIDDEN";
				_WebOption.VIEW_STAGEU_CODE = "HIDDEN";
			}

			// These three column names match the list Render builds for an "any column" search.
			_WebOption.Add("UOMMKTM.ITEM_NO", _Captions.Caption(UID_CODE, "lbl_ITEM_NO"));
_WebOption.Add("UOMMKTM.UOM_CODE", _Captions.Caption(UID_CODE, "lbl_UOM_CODE"));
_WebOption.Add("UOMMKTM.MK_UOM_CODE", _Captions.Caption(UID_CODE, "lbl_MK_UOM_CODE"));

			// The lookup reads from "QDD02130A" and carries the option list; it is registered on
			// the window.
			_WebLookup.UGET_CODE="QDD02130A";
			_WebLookup.Trans = Trans;
			_WebLookup.DbName = DbName;
			_WebLookup.XWebOption = _WebOption;
			oWindow.AddLookUp(_WebLookup);
			// end

			XOption oXOption = new XOption();
			oXOption.UID_CODE = UID_CODE;
			oXOption.Trans = Trans;

			XDepend oXDepend = new XDepend();
			oXDepend.UID_CODE = UID_CODE;
			oXDepend.Trans = Trans;
			
			ZZCDF oZZCDF = new ZZCDF();
			oZZCDF.UID_CODE = UID_CODE;
			oZZCDF.Trans = Trans;
			
			oXForm = new XForm();			
			oXForm.UID_CODE = UID_CODE;
            oXForm.DbName = DbName;
			
			// Fixed fields are laid out by Index, from 102000 to 107000, and NEW_LINE starts a new
			// row, so each key field shares a row with the field after it. ITEM_NO and MK_UOM_CODE
			// are compulsory with status "ADDNEW", and UOM_XCHG is compulsory with status
			// "ADDNEW,UPDATE".
			objUOMMKTM_ITEM_NO.Name = "Txt_UOMMKTM_ITEM_NO";
			objUOMMKTM_ITEM_NO.OnBlurEvents = "";
			objUOMMKTM_ITEM_NO.Length = 18;
			objUOMMKTM_ITEM_NO.Height = 0;
			objUOMMKTM_ITEM_NO.Decimal_Point = 0;
			objUOMMKTM_ITEM_NO.STATUS_CODE = "ADDNEW";
			objUOMMKTM_ITEM_NO.Compulsory = true;
			objUOMMKTM_ITEM_NO.Caption = _Captions.Caption(UID_CODE, "lbl_ITEM_NO");
			objUOMMKTM_ITEM_NO.COLSPAN = 1;
			objUOMMKTM_ITEM_NO.ROWSPAN = 1;
			objUOMMKTM_ITEM_NO.Index = 102000;
			objUOMMKTM_ITEM_NO.NEW_LINE = true;
			objUOMMKTM_ITEM_NO.NEW_CELL = true;
			objUOMMKTM_ITEM_NO.LINE_REVEAL = false;
			oXForm.AddObject(objUOMMKTM_ITEM_NO);
			// The field gets a browser on "UGET0163A" whose active field is "PARTBLM.ITEM_NO".
			objUOMMKTM_ITEM_NO.Browser = objUOMMKTM_ITEM_NOBrw;
			objUOMMKTM_ITEM_NOBrw.UGET_CODE = "UGET0163A";
			objUOMMKTM_ITEM_NOBrw.Data_Viewer = "";
			objUOMMKTM_ITEM_NOBrw.ACTIVE_FIELD = "PARTBLM.ITEM_NO";
			objUOMMKTM_ITEM_NO.OnBlurEvents = "RefreshData('UGET0163A','XREF','Txt_UOMMKTM_ITEM_NO');";
			objUOMMKTM_ITEM_NO.OnBlurEvents = "RefreshData('UGET0164A','VIEW','Txt_UOMMKTM_ITEM_NO');";
			objUOMMKTM_ITEM_NO.UGET_CODE = "UGET0163A";
			objVARIABLE_ITEM_NAME01.Name = "Txt_VARIABLE_ITEM_NAME01";
			objVARIABLE_ITEM_NAME01.OnBlurEvents = "";
			objVARIABLE_ITEM_NAME01.Length = 40;
			objVARIABLE_ITEM_NAME01.Height = 0;
			objVARIABLE_ITEM_NAME01.Decimal_Point = 0;
			objVARIABLE_ITEM_NAME01.STATUS_CODE = "";
			objVARIABLE_ITEM_NAME01.Compulsory = false;
			objVARIABLE_ITEM_NAME01.Caption = _Captions.Caption(UID_CODE, "lbl_ITEM_NAME01");
			objVARIABLE_ITEM_NAME01.COLSPAN = 1;
			objVARIABLE_ITEM_NAME01.ROWSPAN = 1;
			objVARIABLE_ITEM_NAME01.Index = 103000;
			objVARIABLE_ITEM_NAME01.NEW_LINE = false;
			objVARIABLE_ITEM_NAME01.NEW_CELL = true;
			objVARIABLE_ITEM_NAME01.LINE_REVEAL = false;
			oXForm.AddObject(objVARIABLE_ITEM_NAME01);
			objUOMMKTM_UOM_CODE.Name = "Txt_UOMMKTM_UOM_CODE";
			objUOMMKTM_UOM_CODE.OnBlurEvents = "";
			objUOMMKTM_UOM_CODE.Length = 6;
			objUOMMKTM_UOM_CODE.Height = 0;
			objUOMMKTM_UOM_CODE.Decimal_Point = 0;
			objUOMMKTM_UOM_CODE.STATUS_CODE = "";
			objUOMMKTM_UOM_CODE.Compulsory = false;
			objUOMMKTM_UOM_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_UOM_CODE");
			objUOMMKTM_UOM_CODE.COLSPAN = 1;
			objUOMMKTM_UOM_CODE.ROWSPAN = 1;
			objUOMMKTM_UOM_CODE.Index = 104000;
			objUOMMKTM_UOM_CODE.NEW_LINE = true;
			objUOMMKTM_UOM_CODE.NEW_CELL = true;
			objUOMMKTM_UOM_CODE.LINE_REVEAL = false;
			oXForm.AddObject(objUOMMKTM_UOM_CODE);
			objVARIABLE_ITEM_NAME02.Name = "Txt_VARIABLE_ITEM_NAME02";
			objVARIABLE_ITEM_NAME02.OnBlurEvents = "";
			objVARIABLE_ITEM_NAME02.Length = 40;
			objVARIABLE_ITEM_NAME02.Height = 0;
			objVARIABLE_ITEM_NAME02.Decimal_Point = 0;
			objVARIABLE_ITEM_NAME02.STATUS_CODE = "";
			objVARIABLE_ITEM_NAME02.Compulsory = false;
			objVARIABLE_ITEM_NAME02.Caption = _Captions.Caption(UID_CODE, "lbl_ITEM_NAME02");
			objVARIABLE_ITEM_NAME02.COLSPAN = 1;
			objVARIABLE_ITEM_NAME02.ROWSPAN = 1;
			objVARIABLE_ITEM_NAME02.Index = 105000;
			objVARIABLE_ITEM_NAME02.NEW_LINE = false;
			objVARIABLE_ITEM_NAME02.NEW_CELL = true;
			objVARIABLE_ITEM_NAME02.LINE_REVEAL = false;
			oXForm.AddObject(objVARIABLE_ITEM_NAME02);
			objUOMMKTM_MK_UOM_CODE.Name = "Txt_UOMMKTM_MK_UOM_CODE";
			objUOMMKTM_MK_UOM_CODE.OnBlurEvents = "";
			objUOMMKTM_MK_UOM_CODE.Length = 6;
			objUOMMKTM_MK_UOM_CODE.Height = 0;
			objUOMMKTM_MK_UOM_CODE.Decimal_Point = 0;
			objUOMMKTM_MK_UOM_CODE.STATUS_CODE = "ADDNEW";
			objUOMMKTM_MK_UOM_CODE.Compulsory = true;
			objUOMMKTM_MK_UOM_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_MK_UOM_CODE");
			objUOMMKTM_MK_UOM_CODE.COLSPAN = 1;
			objUOMMKTM_MK_UOM_CODE.ROWSPAN = 1;
			objUOMMKTM_MK_UOM_CODE.Index = 106000;
			objUOMMKTM_MK_UOM_CODE.NEW_LINE = true;
			objUOMMKTM_MK_UOM_CODE.NEW_CELL = true;
			objUOMMKTM_MK_UOM_CODE.LINE_REVEAL = false;
			oXForm.AddObject(objUOMMKTM_MK_UOM_CODE);
			// The field gets a browser on "UOM_CODE" whose active field is "UOMTBLM.UOM_CODE", and
			// its blur handler refreshes from that same source.
			objUOMMKTM_MK_UOM_CODE.Browser = objUOMMKTM_MK_UOM_CODEBrw;
			objUOMMKTM_MK_UOM_CODEBrw.UGET_CODE = "UOM_CODE";
			objUOMMKTM_MK_UOM_CODEBrw.Data_Viewer = "";
			objUOMMKTM_MK_UOM_CODEBrw.ACTIVE_FIELD = "UOMTBLM.UOM_CODE";
			objUOMMKTM_MK_UOM_CODE.OnBlurEvents = "RefreshData('UOM_CODE','XREF','Txt_UOMMKTM_MK_UOM_CODE');";
			objUOMMKTM_MK_UOM_CODE.UGET_CODE = "UOM_CODE";
			objUOMMKTM_UOM_XCHG.Name = "Txt_UOMMKTM_UOM_XCHG";
			objUOMMKTM_UOM_XCHG.OnBlurEvents = "";
			objUOMMKTM_UOM_XCHG.Length = 15;
			objUOMMKTM_UOM_XCHG.Height = 0;
			objUOMMKTM_UOM_XCHG.Decimal_Point = 5;
			objUOMMKTM_UOM_XCHG.STATUS_CODE = "ADDNEW,UPDATE";
			objUOMMKTM_UOM_XCHG.Compulsory = true;
			objUOMMKTM_UOM_XCHG.Caption = _Captions.Caption(UID_CODE, "lbl_UOM_XCHG");
			objUOMMKTM_UOM_XCHG.COLSPAN = 1;
			objUOMMKTM_UOM_XCHG.ROWSPAN = 1;
			objUOMMKTM_UOM_XCHG.Index = 107000;
			objUOMMKTM_UOM_XCHG.NEW_LINE = false;
			objUOMMKTM_UOM_XCHG.NEW_CELL = true;
			objUOMMKTM_UOM_XCHG.LINE_REVEAL = false;
			oXForm.AddObject(objUOMMKTM_UOM_XCHG);
            // Each custom field row becomes a component chosen by CDF_TP_CODE: "D" gives a date
            // box, "L" a check box, "N" a float box and any other code a text box. For example,
            // code "COLOR" with type "X" gives a WebTextBox named "Txt_CDF_COLOR".
            oZZCDF.Process();
            foreach (VContexts _context in oZZCDF.ZZCDFS)
            {
                AComponent _AComponent;
                if (_context.getValue("CDF_TP_CODE") == "D")
                {
                    _AComponent = new WebDateBox();
                }
                else if (_context.getValue("CDF_TP_CODE") == "L")
                {
                    _AComponent = new WebCheckBox();
                }
                else if (_context.getValue("CDF_TP_CODE") == "N")
                {
                    _AComponent = new WebFloatBox();
                }
                else
                {
                    _AComponent = new WebTextBox();
                }

                _AComponent.Name = "Txt_CDF_" + _context.getValue("CDF_CODE");
                _AComponent.Length = _context.getInteger("CDF_LENGTH");
                _AComponent.Height = 1;
                _AComponent.Decimal_Point = _context.getInteger("DECIMAL_POINT");
                _AComponent.STATUS_CODE = _context.getValue("STATUS_CODE");
                // A field is compulsory exactly when its column is not nullable.
                _AComponent.Compulsory = !_context.getBoolean("COLUMN_NULLABLE");
                // A caption comes from LABEL_ID when one is set, and otherwise from CDF_NAME01.
                if (_context.getValue("LABEL_ID") != "")
                {
                    _AComponent.Caption = _Captions.Caption(UID_CODE, _context.getValue("LABEL_ID"));
                }
                else
                {
                    _AComponent.Caption = _context.getValue("CDF_NAME01");
                }
                _AComponent.COLSPAN = 1;
                _AComponent.ROWSPAN = 1;
                // ORDINAL becomes the Index, which places each custom field among the fixed
                // fields' 102000 to 107000 positions.
                _AComponent.Index = _context.getInteger("ORDINAL");
                _AComponent.NEW_LINE = true;
                _AComponent.NEW_CELL = true;
                _AComponent.LINE_REVEAL = false;
                // Each component is both kept in _ZZCDFElect and added to the form.
                _ZZCDFElect.Add(_AComponent);
                oXForm.AddObject(_AComponent);
            }

			// These captions are added through AuthObject, and only for a logon that has the
			// "SECURITY_CODE" right; NEW_LINE is set on every other caption, so they appear in
			// pairs.
			if (_DocsPermission.AccessRight(UID_CODE , ZZLOGON_ID , "SECURITY_CODE"))
			{
				objUOMMKTM_USECURITY_CODE1.NEW_LINE = true;
				objUOMMKTM_USECURITY_CODE1.Name = "Txt_UOMMKTM_USECURITY_CODE1";
				objUOMMKTM_USECURITY_CODE1.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE1");
				oXForm.AuthObject(objUOMMKTM_USECURITY_CODE1);
				objUOMMKTM_USECURITY_CODE2.Name = "Txt_UOMMKTM_USECURITY_CODE2";
				objUOMMKTM_USECURITY_CODE2.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE2");
				oXForm.AuthObject(objUOMMKTM_USECURITY_CODE2);
				objUOMMKTM_USECURITY_CODE3.NEW_LINE = true;
				objUOMMKTM_USECURITY_CODE3.Name = "Txt_UOMMKTM_USECURITY_CODE3";
				objUOMMKTM_USECURITY_CODE3.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE3");
				oXForm.AuthObject(objUOMMKTM_USECURITY_CODE3);
				objUOMMKTM_USECURITY_CODE4.Name = "Txt_UOMMKTM_USECURITY_CODE4";
				objUOMMKTM_USECURITY_CODE4.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE4");
				oXForm.AuthObject(objUOMMKTM_USECURITY_CODE4);
				objUOMMKTM_USECURITY_CODE5.NEW_LINE = true;
				objUOMMKTM_USECURITY_CODE5.Name = "Txt_UOMMKTM_USECURITY_CODE5";
				objUOMMKTM_USECURITY_CODE5.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE5");
				oXForm.AuthObject(objUOMMKTM_USECURITY_CODE5);
				objUOMMKTM_USECURITY_CODE6.Name = "Txt_UOMMKTM_USECURITY_CODE6";
				objUOMMKTM_USECURITY_CODE6.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_CODE6");
				oXForm.AuthObject(objUOMMKTM_USECURITY_CODE6);
				objUOMMKTM_USECURITY_RIGHT.NEW_LINE = true;
				objUOMMKTM_USECURITY_RIGHT.Name = "Txt_UOMMKTM_USECURITY_RIGHT";
				objUOMMKTM_USECURITY_RIGHT.Caption = _Captions.Caption(UID_CODE, "lbl_USECURITY_RIGHT");
				oXForm.AuthObject(objUOMMKTM_USECURITY_RIGHT);
				objUOMMKTM_USTAGE_CODE.NEW_LINE = false;
				objUOMMKTM_USTAGE_CODE.Name = "Txt_UOMMKTM_USTAGE_CODE";
				objUOMMKTM_USTAGE_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_USTAGE_CODE");
				oXForm.AuthObject(objUOMMKTM_USTAGE_CODE);
				objUOMMKTM_UZADD_DATE.NEW_LINE = true;
				objUOMMKTM_UZADD_DATE.Name = "Txt_UOMMKTM_UZADD_DATE";
				objUOMMKTM_UZADD_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_DATE");
				oXForm.AuthObject(objUOMMKTM_UZADD_DATE);
				objUOMMKTM_UZADD_USER.Name = "Txt_UOMMKTM_UZADD_USER";
				objUOMMKTM_UZADD_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZADD_USER");
				oXForm.AuthObject(objUOMMKTM_UZADD_USER);
				objUOMMKTM_UZCHG_DATE.NEW_LINE = true;
				objUOMMKTM_UZCHG_DATE.Name = "Txt_UOMMKTM_UZCHG_DATE";
				objUOMMKTM_UZCHG_DATE.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_DATE");
				oXForm.AuthObject(objUOMMKTM_UZCHG_DATE);
				objUOMMKTM_UZCHG_USER.Name = "Txt_UOMMKTM_UZCHG_USER";
				objUOMMKTM_UZCHG_USER.Caption = _Captions.Caption(UID_CODE, "lbl_UZCHG_USER");
				oXForm.AuthObject(objUOMMKTM_UZCHG_USER);
			}
			// Index 102002 places this hidden box right after ITEM_NO at 102000.
			objDATA_VFS_UXDIR_CODE.Name = "Txt_DATA_VFS_UXDIR_CODE";
			objDATA_VFS_UXDIR_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_UXDIR_CODE");
			objDATA_VFS_UXDIR_CODE.NEW_CELL = true;
			objDATA_VFS_UXDIR_CODE.NEW_LINE = true;
			objDATA_VFS_UXDIR_CODE.Index = 102002;
			objDATA_VFS_UXDIR_CODE.STATUS_CODE = "HIDDEN";
			oXForm.AddObject(objDATA_VFS_UXDIR_CODE);
			objUOMMKTM_XUID_CODE.NEW_LINE = true;
			objUOMMKTM_XUID_CODE.Name = "Txt_UOMMKTM_XUID_CODE";			
			objUOMMKTM_XUID_CODE.Caption = _Captions.Caption(UID_CODE, "lbl_XUID_CODE");
			objUOMMKTM_XUID_CODE.Text = "UID02130A";
			oXForm.AuthObject(objUOMMKTM_XUID_CODE);
            
			// Dependencies are processed and attached after all fields exist on the form.
			oXDepend.Process();
			oXForm.AddXDepend(oXDepend.Depends);

			// The form goes into the window only after all of its fields are added.
			oWindow.AddWebForm(oXForm);
			
			//WxfPanel.
			_WebCellsPanel.ZZMUKI_EDITION = IXLELIN_EDITION;
			// The grid uses the same query code that was stored as "ZZUSQL_CODE", starts in "VIEW"
			// status and shows 15 rows per page.
			_WebCellsPanel.Name = "Wxf";
			_WebCellsPanel.UID_CODE = UID_CODE;
			_WebCellsPanel.USQL_CODE = "QID02130A";
            _WebCellsPanel.STATUS_CODE = "VIEW";
			_WebCellsPanel.IsRender = true;
			_WebCellsPanel.DbName = DbName;
			_WebCellsPanel.PageSize = 15;
			
			// The grid is initialised before WxfLook_Up is set and before it is added to the
			// window.
			_WebCellsPanel.OnInit(objHttpContext);
			
			//support lookup button in Web Data Grid.
			_WebCellsPanel.WxfLook_Up = true;
			
			if (_WebCellsPanel.USQL_CODE != "") oWindow.AddWxfPanel(_WebCellsPanel);

			oWindow.DbName = DbName;
			// The window is initialised last, once its panels, lookup, form and grid are all in
			// place.
			oWindow.OnInit(objHttpContext);
			
		}
		
		#endregion
		
		#region public void Render(HtmlTextWriter objTextWriter) 

		/// <summary>
		/// Operation Model..Render
		/// </summary>
		/// <param name="objTextWriter">
		///  HtmlTextWriter
		/// </param>
		public void Render(System.Web.UI.HtmlTextWriter objTextWriter)
		{
			// The grid's view status and the current stage go into the panel before the toolbars
			// are built.
			objWebPanels.setValue("UID02130A", "view_status", _WebCellsPanel.VIEW_STATUS);
			objWebPanels["UID02130A", "stage"] = ZZVIEW_STAGEU_CODE;

			// Three toolbars are built, a basic set, the function buttons and the print buttons,
			// each from the entity's DATA_STATUS_CODE. They are added to the window in that order.
			dbToolbar oToolbar = new dbToolbar();
			
			oToolbar.BTNS_CODE ="BASIC;";			
			oToolbar.UID_CODE =  UID_CODE;
			oToolbar.Trans = Trans;
			oToolbar.DATA_STATUS_CODE = _UID02130AEntity.DATA_STATUS_CODE;
			oToolbar.Process();
			objWebBTNS = oToolbar.XWebBTNS;
			
			ZZBTNS oZZBTNSVFS = new ZZBTNS();
			oZZBTNSVFS.BTNS_CODE = "UID02130A_FUNS;Basic_VFS";
			oZZBTNSVFS.UID_CODE = UID_CODE;
			oZZBTNSVFS.BTN_CLASS_CODE = "FUNS";
			oZZBTNSVFS.Trans = Trans;
			oZZBTNSVFS.DATA_STATUS_CODE = _UID02130AEntity.DATA_STATUS_CODE;
			oZZBTNSVFS.Process();
          
			ZZBTNS oZZBTNS=new ZZBTNS();
			oZZBTNS.BTNS_CODE = "ADVANCE;UID02130A";
			oZZBTNS.UID_CODE =  UID_CODE;
			oZZBTNS.BTN_CLASS_CODE = "PRINT";
			oZZBTNS.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
			oZZBTNS.Trans = Trans;
			oZZBTNS.DATA_STATUS_CODE = _UID02130AEntity.DATA_STATUS_CODE;
			oZZBTNS.Process();
			
			oWindow.AddToolBar(objWebBTNS);
			oWindow.AddToolBar(oZZBTNSVFS.XWebBTNS);
			oWindow.AddToolBar(oZZBTNS.XWebBTNS);
			
            //New created item editon..
			objUOMMKTM_USTAGE_CODE.Text = ZZVIEW_STAGEU_CODE;
            
			// The view status and stage are written back to the status store, where the next
			// request's OnInit reads them.
			_STATUS_DATA["ZZVIEW_STATUS_CODE"] = ZZVIEW_STATUS_CODE;
			_STATUS_DATA["ZZVIEW_STAGEU_CODE"] = ZZVIEW_STAGEU_CODE;
			
			oWindow.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
			oWindow.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
			
			_WebCellsPanel.Trans = Trans;
			_WebCellsPanel.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
			_WebCellsPanel.VIEW_STAGEU_CODE = ZZVIEW_STAGEU_CODE;
			_WebCellsPanel.ZZEventArgs = ZZEventArgs;
			// The grid is pointed at the entity's PK_DATA.
			_WebCellsPanel.Pointer_Value = _UID02130AEntity.PK_DATA;
			
			//assign the search option lookup to the panel.
			if (_WebCellsPanel.USQL_CODE != "")
			{
				// Filtering needs both the option and the lookup text. An option containing ";" is
				// passed as-is as an any-column list, "ZZLOOKUP_ANY_COLUMN" expands to the three
				// columns below, and anything else is one column. For example, option
				// "UOMMKTM.UOM_CODE" with lookup "KG" gives AddXWhereClause("",
				// "UOMMKTM.UOM_CODE", "KG").
				if (_WebOption.Text != "" && _WebLookup.Text != "")
				{
					
					// The list begins with ";", giving
					// ";UOMMKTM.ITEM_NO;UOMMKTM.UOM_CODE;UOMMKTM.MK_UOM_CODE".
					string _XOption = "";
_XOption += ";UOMMKTM.ITEM_NO";
_XOption += ";UOMMKTM.UOM_CODE";
_XOption += ";UOMMKTM.MK_UOM_CODE";

					// Logs the option text at error level on every filtered render.
					ZZTrace.Error(ZFILE_NAME, "lookup_xxxxxx" + _WebOption.Text);
					if (_WebOption.Text.IndexOf(";") >= 0)
					{
						_WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", _WebOption.Text, _WebLookup.Text);
					}
					else if (_WebOption.Text == "ZZLOOKUP_ANY_COLUMN")
					{
						_WebCellsPanel.AddXWhereClause("ZZLOOKUP_ANY_COLUMN", _XOption, _WebLookup.Text);
					}
					else
					{
						_WebCellsPanel.AddXWhereClause("", _WebOption.Text, _WebLookup.Text);
					}
				}
			}
			
			// The grid is processed only after its view state, pointer and filter are all set.
			_WebCellsPanel.Process();

			// The window gets the status store, Trans and exception list right before it renders.
			oWindow.WindowsStatus = _STATUS_DATA;
			oWindow.UID_CODE = "UID02130A";
			oWindow.Template = "";
			oWindow.Trans = Trans;
			oWindow.Exceptions = Exceptions;

			oWindow.Render(objTextWriter);
		}
		
		#endregion

#endregion

		/// <summary>
		/// Interface Model..UID02130AE
		/// </summary>
		public UID02130AE Entity
		{
			// Returns the current entity instance itself.
			get
			{
			   return _UID02130AEntity;
			}
			
			set
			{
				// Replaces the entity that setValue, getValue and Render use.
				_UID02130AEntity = value;
			}
		}
		
		public string ZZLookup
		{
			// Reads and writes the lookup's Text directly, which is the search value Render
			// applies to the grid.
			get { return _WebLookup.Text; }
			set { _WebLookup.Text = value ; }
		}

		public string ZZWebOption
		{
			get
			{
				// Reads and writes the option's Text directly, which selects the column or columns
				// Render filters on.
				return _WebOption.Text;
			}
			set
			{
				_WebOption.Text = value;
			}
		}

		public WebPanels ZZPanels
		{
			get
			{
				// Returns the panels currently in use, which after OnInit are the ones built by
				// dbTab.
				return objWebPanels;
			}
			set
			{
				objWebPanels = value;
			}
		}

		public string DbName
		{
			get { return _DbName; }
			// OnInit overwrites any value set here with ZZGeneral.DbName().
			set { _DbName = value; }
		}

		public string ZZLiveBlock
		{
			get { return _ZZLiveBlock; }
			// OnInit overwrites this with the status store's "ZZLiveBlock" entry.
			set { _ZZLiveBlock = value; }
		}

		public string ZZLOGON_ID
		{
			get { return _ZZLOGON_ID; }
			// OnInit overwrites this with the live block's "LOGON_ID".
			set { _ZZLOGON_ID = value; }
		}

		public string ZZEventOpts
		{
			get { return _ZZEventOpts; }
			set { _ZZEventOpts = value; }
		}

		public string ZZVIEW_STATUS_CODE
		{
			get { return _ZZVIEW_STATUS_CODE; }
			set { _ZZVIEW_STATUS_CODE = value; }
		}

		public string ZZVIEW_STAGEU_CODE
		{
			// Render writes this stage into the panel, the audit stage caption, the status store,
			// the window and the grid.
			get { return _ZZVIEW_STAGEU_CODE; }
			set { _ZZVIEW_STAGEU_CODE = value; }
		}

		public string ZZEventStatus
		{
			get { return _ZZEventStatus; }
			set { _ZZEventStatus = value; }
		}

		public string ZZEventStage
		{
			get { return _ZZEventStage; }
			set { _ZZEventStage = value; }
		}

		public string ZZEventArgs
		{
			get { return _ZZEventArgs; }
			set { _ZZEventArgs = value; }
		}

		public string LOGON_LANG
		{
			get { return _LOGON_LANG; }
			// Once OnInit has run, holds the status store's language, or the live block's when the
			// store has none.
			set { _LOGON_LANG = value; }
		}


		public string ATVT_CODE
		{
			get { return _ATVT_CODE; }
			set { _ATVT_CODE = value; }
		}

		public string DATA_STATUS_CODE
		{
			get { return _DATA_STATUS_CODE; }
			// Reads and writes only this property's own field.
			set { _DATA_STATUS_CODE = value; }
		}

	}

}
