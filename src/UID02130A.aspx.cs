/*
 * Handles page events for one record keyed by ITEM_NO, UOM_CODE and MK_UOM_CODE, passing a
 * UID02130AE entity between UID02130AV, which carries the page values and renders the output, and
 * UID02130AM, which runs Retrieves, Default, Update, AddNew, Delete and UserDefine. OnInit copies
 * DbName, event args, view status and logon id from UID02130AV. Process then opens a writeable
 * StreamContext on that DbName, gives it to UID02130AM, calls Initialize and runs base.Process; it
 * rolls back on an exception and closes the context in every case. Each handler sends the view's
 * entity to UID02130AM and takes the result, status and stage back only on success, while always
 * passing on the returned exception list. Default, Update, AddNew and Delete commit the shared
 * transaction on success, and Render calls getValue before the view renders.
 */
using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.Framework.Business;
using Ixlelin.Framework.UI;
using Ixlelin.Framework.Util;
using Ixlelin.Framework.Web;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Ixlelin.UserPanel
{
    /// <summary>
    /// Keeps one UID02130AV and one UID02130AM per instance, so the entity, panel values and
    /// exceptions set by one step are what the next step reads.
    /// </summary>
    public class UID02130AUI : BaseAction
    {
        private const string ZFILE_NAME = "UID02130AC";						//Debug Flag (Class Name)
        private const string IXLELIN_EDITION = "MIN";

        /// <summary>
        /// Filled by OnRetrieve and OnUserDef before it goes to UID02130AM; for lookups its Data
        /// keys LOOKUP_DATA and LOOKUP_COLUMN_NAME carry the search text and the column or columns
        /// to search.
        /// </summary>
        private XEventArgs _XEventArgs = new XEventArgs();
        private UID02130AM _UID02130AM = new UID02130AM();
        private WebLookup objWebLookup = new WebLookup();
        private WebOption objWebOption = new WebOption();

        /// <summary>
        /// Only the ACTIVETAB branch of OnRetrieve sets VIEW_STATUS on this panel, from the stored
        /// view_status context.
        /// </summary>
        WebCellsPanel oWebWxfPanel = new WebCellsPanel();

        ZZCaptions _Captions = new ZZCaptions();

        private UID02130AV _UID02130AV = new UID02130AV();

        /// <summary>
        /// OnRetrieve
        /// </summary>
        /// <param name="cDefined_Code"></param>
        public override void OnRetrieve(string cDefined_Code)
        {
            _XEventArgs.UDEF_CODE = cDefined_Code;
            // oEntity is the view's current entity, so the branches below overwrite its key fields
            // in place before it is sent to Retrieves.
            UID02130AE oEntity = _UID02130AV.Entity;
            #region CaptionMapping by PostBack data
            // Besides filling the event data, each LOOKUP path saves the search text and the
            // column choice under the UID02130A panel, where the ACTIVETAB branch reads them back.
            if (cDefined_Code == "LOOKUP")
            {
                if (_UID02130AV.ZZWebOption != "")
                {
                    if (_UID02130AV.ZZWebOption != "ZZLOOKUP_ANY_COLUMN")
                    {
                        _XEventArgs.Data["LOOKUP_DATA"] = _UID02130AV.ZZLookup;
                        _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = _UID02130AV.ZZWebOption;
                        _UID02130AV.ZZPanels["UID02130A", "lookup"] = _UID02130AV.ZZLookup;
                        _UID02130AV.ZZPanels["UID02130A", "column"] = _UID02130AV.ZZWebOption;
                    }
                    else
                    {
                        // The any-column option expands to a semicolon-prefixed list of the three
                        // key columns, giving
                        // ";UOMMKTM.ITEM_NO;UOMMKTM.UOM_CODE;UOMMKTM.MK_UOM_CODE", while the panel
                        // stores the option name rather than the list.
                        string sColumnNames = "";							 
                        sColumnNames += ";" + "UOMMKTM.ITEM_NO";
                        sColumnNames += ";" + "UOMMKTM.UOM_CODE";         
                        sColumnNames += ";" + "UOMMKTM.MK_UOM_CODE";     
                        _XEventArgs.Data["LOOKUP_DATA"] = _UID02130AV.ZZLookup;
                        _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = sColumnNames;
                        _UID02130AV.ZZPanels["UID02130A", "lookup"] = _UID02130AV.ZZLookup;
                        _UID02130AV.ZZPanels["UID02130A", "column"] = "ZZLOOKUP_ANY_COLUMN";
                    }
                }
                else
                {
                    // With no column chosen the search falls back to ITEM_NO, but the stored
                    // column stays the empty option, so a later ACTIVETAB restores an empty
                    // choice, not ITEM_NO.
                    _XEventArgs.Data["LOOKUP_DATA"] = _UID02130AV.ZZLookup;
                    _XEventArgs.Data["LOOKUP_COLUMN_NAME"] = "ITEM_NO";		//K01
                    _UID02130AV.ZZPanels["UID02130A", "lookup"] = _UID02130AV.ZZLookup;
                    _UID02130AV.ZZPanels["UID02130A", "column"] = _UID02130AV.ZZWebOption;
                }
            }
            else if (cDefined_Code == "PICKUP")
            {
                // The separators and Base64 flag match the layout PK_DATA builds, so for ITEM_NO
                // A1, UOM_CODE PC and MK_UOM_CODE BX the input is
                // Base64("ITEM_NO=A1")|Base64("UOM_CODE=PC")|Base64("MK_UOM_CODE=BX") and the
                // three keys come back by name.
                Spliter oPKData = new Spliter(_UID02130AV.ZZEventOpts);
                oPKData.Separator = '|';
                oPKData.Separatorb = '=';
                oPKData.DecodeBase64 = true;
                oPKData.Split();
                oEntity.ITEM_NO = oPKData["ITEM_NO"];	//K01
                oEntity.UOM_CODE = oPKData["UOM_CODE"];	//K02
                oEntity.MK_UOM_CODE = oPKData["MK_UOM_CODE"];
            }
            else if (cDefined_Code == "ACTIVETAB")
            {
                // Restores lookup text, column, stage, view status and the three key fields from
                // values kept under the UID02130A panel; the key fields are read from the
                // X-prefixed entries.
                _UID02130AV.ZZLookup = _UID02130AV.ZZPanels["UID02130A", "lookup"];
                _UID02130AV.ZZWebOption = _UID02130AV.ZZPanels["UID02130A", "column"];
                _UID02130AV.ZZEventStage = _UID02130AV.ZZPanels["UID02130A", "stage"];
                oWebWxfPanel.VIEW_STATUS = _UID02130AV.ZZPanels.getVContexts("UID02130A", "view_status");
                oEntity.ITEM_NO = _UID02130AV.ZZPanels["UID02130A", "XITEM_NO"];	//K01
                oEntity.UOM_CODE = _UID02130AV.ZZPanels["UID02130A", "XUOM_CODE"];	//K02
                oEntity.MK_UOM_CODE = _UID02130AV.ZZPanels["UID02130A", "XMK_UOM_CODE"];
            }
            #endregion

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE1 ");

            // Any other code, such as the NEXT sent by OnDelete, skips the branches above, so the
            // view's entity goes to Retrieves as it stands.
            UID02130AE oEntity1 = _UID02130AM.Retrieves(_XEventArgs, oEntity);

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oEntity1.DATA_STATUS_CODE);

            foreach (LogisticException oException in oEntity1.Exceptions)
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oException.Name + " - " + oException.Logistic + " - " + oException.Refx);
            }

            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oEntity1.Exceptions.Count);

            ZZTrace.Debug(ZFILE_NAME, oEntity1.ITEM_NO);
            ZZTrace.Debug(ZFILE_NAME, oEntity1.UOM_CODE);
            ZZTrace.Debug(ZFILE_NAME, oEntity1.MK_UOM_CODE);

            //Update UID02130AV.Entity
            if (cDefined_Code == "LOOKUP")
            {
                // The retrieved entity replaces the view's only when Retrieves marks it Verified;
                // one still at the default Unproven leaves the previous record, status and stage
                // in place, though its exceptions are still passed on below.
                if (oEntity1.DATA_STATUS_CODE == "Verified")
                {
                    _UID02130AV.Entity = oEntity1;
                    _UID02130AV.ZZVIEW_STATUS_CODE = _UID02130AV.ZZEventStatus;
                    _UID02130AV.ZZVIEW_STAGEU_CODE = _UID02130AV.ZZEventStage;
                }
            }
            else
            {
                if (oEntity1.DATA_STATUS_CODE == "Verified")
                {
                    _UID02130AV.Entity = oEntity1;
                    _UID02130AV.ZZVIEW_STATUS_CODE = _UID02130AV.ZZEventStatus;
                    _UID02130AV.ZZVIEW_STAGEU_CODE = _UID02130AV.ZZEventStage;
                }
            }
            // Set on every path, so an empty list from a good retrieve replaces the exceptions
            // left by an earlier step.
            _UID02130AV.Exceptions = oEntity1.Exceptions;
        }

        /// <summary>
        /// OnDefault
        /// </summary>
        public override void OnDefault()
        {
            // Default works on the view's entity; only an empty exception list commits and takes
            // the result into the view, otherwise the view keeps its entity and only receives the
            // exceptions.
            UID02130AE oEntity = _UID02130AM.Default(_UID02130AV.Entity);

            if (oEntity.Exceptions.Count == 0)
            {
				// Commit runs before the view is updated, so if it throws, the catch in Process
				// handles it and the view's entity stays unchanged.
				Trans.Commit();
                _UID02130AV.Entity = oEntity;
                _UID02130AV.ZZVIEW_STATUS_CODE = _UID02130AV.ZZEventStatus;
                _UID02130AV.ZZVIEW_STAGEU_CODE = _UID02130AV.ZZEventStage;
            }

            _UID02130AV.Exceptions = oEntity.Exceptions;
        }

        /// <summary>
        /// OnUpdate
        /// </summary>
        public override void OnUpdate()
        {
            // Same success rule as OnDefault: no exceptions means commit, then copy entity, status
            // and stage into the view.
            UID02130AE oEntity = _UID02130AM.Update(_UID02130AV.Entity);

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oEntity.DATA_STATUS_CODE);

            foreach (LogisticException oException in oEntity.Exceptions)
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oException.Name + " - " + oException.Logistic + " - " + oException.Refx);
            }

            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oEntity.Exceptions.Count);

            if (oEntity.Exceptions.Count == 0)
            {
                Trans.Commit();
                _UID02130AV.Entity = oEntity;
                _UID02130AV.ZZVIEW_STATUS_CODE = _UID02130AV.ZZEventStatus;
                _UID02130AV.ZZVIEW_STAGEU_CODE = _UID02130AV.ZZEventStage;
            }

            _UID02130AV.Exceptions = oEntity.Exceptions;
        }

        /// <summary>
        /// OnAddNew
        /// </summary>
        public override void OnAddNew()
        {
            // Same success rule as OnUpdate, with the record added through AddNew.
            UID02130AE oEntity = _UID02130AM.AddNew(_UID02130AV.Entity);

            ZZTrace.Debug(ZFILE_NAME, "...123456...DATA_STATUS_CODE2 " + oEntity.DATA_STATUS_CODE);

            foreach (LogisticException oException in oEntity.Exceptions)
            {
                ZZTrace.Debug(ZFILE_NAME, "...123456...Exceptions " + oException.Name + " - " + oException.Logistic + " - " + oException.Refx);
            }

            ZZTrace.Debug(ZFILE_NAME, "...123456...Count " + oEntity.Exceptions.Count);

            if (oEntity.Exceptions.Count == 0)
            {
                Trans.Commit();
                _UID02130AV.Entity = oEntity;
                _UID02130AV.ZZVIEW_STATUS_CODE = _UID02130AV.ZZEventStatus;
                _UID02130AV.ZZVIEW_STAGEU_CODE = _UID02130AV.ZZEventStage;
            }

            _UID02130AV.Exceptions = oEntity.Exceptions;

        }

        /// <summary>
        /// OnDelete
        /// </summary>
        public override void OnDelete()
        {
            // After a committed delete the page reloads through OnRetrieve with the NEXT code,
            // using the entity still in the view; that entity is replaced only if Retrieves
            // returns a Verified one.
            UID02130AE oEntity = _UID02130AM.Delete(_UID02130AV.Entity);

            if (oEntity.Exceptions.Count == 0)
            {
                Trans.Commit();
                OnRetrieve("NEXT");
                // Status and stage are set here whether or not the retrieve above produced a
                // Verified entity.
                _UID02130AV.ZZVIEW_STATUS_CODE = _UID02130AV.ZZEventStatus;
                _UID02130AV.ZZVIEW_STAGEU_CODE = _UID02130AV.ZZEventStage;
            }

            // This replaces the list OnRetrieve set, so after a delete only the delete's
            // exceptions remain in the view.
            _UID02130AV.Exceptions = oEntity.Exceptions;

        }

        /// <summary>
        /// OnUserDef
        /// </summary>
        /// <param name="cAction_Code"></param>
		/// <param name="cDefined_Code"></param>
        public override void OnUserDef(string cAction_Code, string cDefined_Code)
        {
            // The action code goes in as Events, the defined code as UDEF_CODE, and the current
            // view status and the sender name UID02130A go with them to UserDefine.
            _XEventArgs.UDEF_CODE = cDefined_Code;
            _XEventArgs.Events = cAction_Code;
            _XEventArgs.STATUS_CODE = _UID02130AV.ZZVIEW_STATUS_CODE;
            _XEventArgs.Sender = "UID02130A";

            UID02130AE oEntity = _UID02130AM.UserDefine(_XEventArgs, _UID02130AV.Entity);

            // This handler issues no Commit; success only copies the result, status and stage into
            // the view.
            if (oEntity.Exceptions.Count == 0)
            {
                _UID02130AV.Entity = oEntity;
                _UID02130AV.ZZVIEW_STATUS_CODE = _UID02130AV.ZZEventStatus;
                _UID02130AV.ZZVIEW_STAGEU_CODE = _UID02130AV.ZZEventStage;

                ZZTrace.Debug(ZFILE_NAME, cAction_Code + "," + cDefined_Code);
            }

            _UID02130AV.Exceptions = oEntity.Exceptions;
        }

        /// <summary>
        /// Process
        /// </summary>
        public override void Process()
        {
            try
            {
                // The context is opened on DbName, which OnInit copied from the view, and is
                // handed to UID02130AM before Initialize so the model and the handlers' Commit
                // calls share one transaction.
                Trans = new StreamContext(DbName);
                Trans.Writeable = true;
                _UID02130AM.Trans = Trans;

                _UID02130AM.ZZLiveBlock = _UID02130AV.ZZLiveBlock;

                _UID02130AM.Initialize();

                // base.Process runs inside the try, so an exception thrown from it reaches the
                // catches below.
                base.Process();

                ZZTrace.Debug(ZFILE_NAME, "Process");
            }
            catch (LogisticException oEx)
            {
                // A LogisticException is added to the view's Exceptions list and logged before
                // rollback; if the rollback fails, that failure is logged as well.
                _UID02130AV.Exceptions.Add(oEx);
                ZZTrace.Error(ZFILE_NAME, oEx);

                try
                {
                    Trans.RollBack();
                }
                catch (Exception oExx)
                {
                    ZZTrace.Error(ZFILE_NAME, oExx);
                }
            }
            catch (Exception oEx)
            {
                // Any other exception is logged but not added to the view's list, and a failure of
                // this rollback is discarded.
                ZZTrace.Error(ZFILE_NAME, oEx);

                try
                {
                    Trans.RollBack();
                }
                catch (Exception)
                {
                }

            }
            finally
            {
                // Close runs on every path, whether the request committed, rolled back or did
                // neither.
                Trans.Close();
                ZZTrace.Debug(ZFILE_NAME, "Finally");
            }
        }

        /// <summary>
        /// OnInit
        /// </summary>
        /// <param name="objHttpContext"></param>
        public override void OnInit(System.Web.HttpContext objHttpContext)
        {
            // The view initialises from the HTTP context first, so the DbName, event args, view
            // status and logon id copied next come from it; Process opens its context on the
            // DbName set here.
            _UID02130AV.OnInit(objHttpContext);

            this.DbName = _UID02130AV.DbName;
            base.ZZEventArgs = _UID02130AV.ZZEventArgs;
            base.ZZVIEW_STATUS_CODE = _UID02130AV.ZZVIEW_STATUS_CODE;

            _UID02130AM.ZZLOGON_ID = _UID02130AV.ZZLOGON_ID;

            _UID02130AV.setValue();

        }

        /// <summary>
        /// Render
        /// </summary>
        /// <param name="objTextWriter"></param>
        public override void Render(System.Web.UI.HtmlTextWriter objTextWriter)
        {
            _UID02130AV.getValue();

            _UID02130AV.Render(objTextWriter);
        }
    }

    /// <summary>
    /// Carries one record between the page and UID02130AM; AttributeMapping ties ITEM_NO, UOM_CODE,
    /// MK_UOM_CODE and UOM_XCHG to UOMMKTM columns and ITEM_NAME01 and ITEM_NAME02 to VARIABLE,
    /// while the status, security and audit fields have no mapping.
    /// </summary>
    public class UID02130AE : EntityObject
    {
        public UID02130AE() { }

        private string _ITEM_NO = "";
        private string _ITEM_NAME01 = "";
        private string _UOM_CODE = "";
        private string _ITEM_NAME02 = "";
        private string _MK_UOM_CODE = "";
        private decimal _UOM_XCHG = 0;

        /// <summary>
        /// A public field created empty with each entity; the handlers judge success by its Count
        /// and hand the list to the view.
        /// </summary>
        public List<LogisticException> Exceptions = new List<LogisticException>();

        private string _DATA_ATVT_CODE = "";
        /// <summary>
        /// Starts as Unproven; OnRetrieve takes a retrieved entity into the view only when this
        /// reads Verified.
        /// </summary>
        private string _DATA_STATUS_CODE = "Unproven";
        private string _ATVT_CODE = "";

        private string _P_DATA = "";
        private Wxf _Wxf = new Wxf();

        #region Attributes

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "ITEM_NO")]
        public string ITEM_NO
        {
            get { return _ITEM_NO; }
            set { _ITEM_NO = value; }
        }

        [AttributeMapping(TableName = "VARIABLE", ColumnName = "ITEM_NAME01")]
        public string ITEM_NAME01
        {
            get { return _ITEM_NAME01; }
            set { _ITEM_NAME01 = value; }
        }

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "UOM_CODE")]
        public string UOM_CODE
        {
            get { return _UOM_CODE; }
            set { _UOM_CODE = value; }
        }

        [AttributeMapping(TableName = "VARIABLE", ColumnName = "ITEM_NAME02")]
        public string ITEM_NAME02
        {
            get { return _ITEM_NAME02; }
            set { _ITEM_NAME02 = value; }
        }

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "MK_UOM_CODE")]
        public string MK_UOM_CODE
        {
            get { return _MK_UOM_CODE; }
            set { _MK_UOM_CODE = value; }
        }

        [AttributeMapping(TableName = "UOMMKTM", ColumnName = "UOM_XCHG")]
        public decimal UOM_XCHG
        {
            get { return _UOM_XCHG; }
            set { _UOM_XCHG = value; }
        }

        public string DATA_STATUS_CODE
        {
            get { return _DATA_STATUS_CODE; }
            set { _DATA_STATUS_CODE = value; }
        }

        public string DATA_ATVT_CODE
        {
            get { return _DATA_ATVT_CODE; }
            set { _DATA_ATVT_CODE = value; }
        }

        public string ATVT_CODE
        {
            get { return _ATVT_CODE; }
            set { _ATVT_CODE = value; }
        }

        public string P_DATA
        {
            get { return _P_DATA; }
            set { _P_DATA = value; }
        }

        public Wxf Wxf
        {
            get { return _Wxf; }
            set { _Wxf = value; }
        }

        /// <summary>
        /// Builds Base64("NAME=value") for each key field and joins them with '|', the layout the
        /// PICKUP branch of OnRetrieve splits back; an empty field still gives a pair, such as
        /// Base64("UOM_CODE=").
        /// </summary>
        public string PK_DATA
        {
            get
            {
                return ZZGeneral.Base64Encoder("ITEM_NO=" + ITEM_NO) + "|"
                    + ZZGeneral.Base64Encoder("UOM_CODE=" + UOM_CODE) + "|"
                    + ZZGeneral.Base64Encoder("MK_UOM_CODE=" + MK_UOM_CODE);
            }
        }

        private string _USECURITY_CODE1 = "";
        private string _USECURITY_CODE2 = "";
        private string _USECURITY_CODE3 = "";
        private string _USECURITY_CODE4 = "";
        private string _USECURITY_CODE5 = "";
        private string _USECURITY_CODE6 = "";
        /// <summary>
        /// USECURITY_RIGHT starts at 50 and the six code fields start empty; no code in this class
        /// changes them beyond the plain setters.
        /// </summary>
        private int _USECURITY_RIGHT = 50;

        public string USECURITY_CODE1
        {
            get { return _USECURITY_CODE1; }
            set { _USECURITY_CODE1 = value; }
        }

        public string USECURITY_CODE2
        {
            get { return _USECURITY_CODE2; }
            set { _USECURITY_CODE2 = value; }
        }

        public string USECURITY_CODE3
        {
            get { return _USECURITY_CODE3; }
            set { _USECURITY_CODE3 = value; }
        }

        public string USECURITY_CODE4
        {
            get { return _USECURITY_CODE4; }
            set { _USECURITY_CODE4 = value; }
        }

        public string USECURITY_CODE5
        {
            get { return _USECURITY_CODE5; }
            set { _USECURITY_CODE5 = value; }
        }

        public string USECURITY_CODE6
        {
            get { return _USECURITY_CODE6; }
            set { _USECURITY_CODE6 = value; }
        }

        public int USECURITY_RIGHT
        {
            get { return _USECURITY_RIGHT; }
            set { _USECURITY_RIGHT = value; }
        }



        /// <summary>
        /// Audit dates and users are kept as strings and start empty.
        /// </summary>
        private string _UZADD_DATE = "";
        private string _UZADD_USER = "";
        private string _UZCHG_DATE = "";
        private string _UZCHG_USER = "";

        public string UZADD_DATE
        {
            get { return _UZADD_DATE; }
            set { _UZADD_DATE = value; }
        }

        public string UZADD_USER
        {
            get { return _UZADD_USER; }
            set { _UZADD_USER = value; }
        }

        public string UZCHG_DATE
        {
            get { return _UZCHG_DATE; }
            set { _UZCHG_DATE = value; }
        }

        public string UZCHG_USER
        {
            get { return _UZCHG_USER; }
            set { _UZCHG_USER = value; }
        }

        #endregion


    }

}
