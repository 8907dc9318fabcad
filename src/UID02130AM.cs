/*
 * Maintains records in the UOMMKTM table: each links an item (ITEM_NO) and its own unit (UOM_CODE)
 * to a second unit (MK_UOM_CODE), with an exchange value in UOM_XCHG. Each public operation first
 * checks a document right through _DocsPermission, then narrows its queries with row conditions
 * from _DataPermission, reading and writing through the inherited Trans. Initialize must run
 * before any other call, because it gives the helper objects their transaction, session block and
 * logon id. Errors are never thrown: they are added to the entity's Exceptions list, and callers
 * read that list to see whether the step succeeded. AddNew and Update run Verify first and stop if
 * it added anything; Search, Retrieves and Default are read-only lookups that also fill the item's
 * name fields from PARTBLM.
 */
using System;
using System.Collections.Generic;
using System.Web;

using Dot.StreamObject;
using Ixlelin.Entity;
using Ixlelin.Framework;
using Ixlelin.Framework.Util;
using Ixlelin.Framework.Business;

namespace Ixlelin.UserPanel
{
    /// <summary>
    /// Every method takes the screen entity, changes it in place and returns that same object, so
    /// callers may use either the argument or the return value.
    /// </summary>
    public class UID02130AM : BLogic
    {
        /// <summary>
        /// Used as the source tag on every ZZTrace.Debug call in this class.
        /// </summary>
        private const String ZFILE_NAME = "UID02130AM";
        private const String IXLELIN_EDITION = "MIN";
        //---------------------------------------------------
        private CriteriaRetrieve objRetrieveEntity;
        private List<EntityObject> objEntityContainer;
        private Condition objCondition;
        //---------------------------------------------------
        private ZZDefault objDefault = new ZZDefault();
        /// <summary>
        /// TABLE_NAME on this object is switched between UOMMKTM, PARTBLM and UOMTBLM by the
        /// lookups below; each query sets it before calling AccessCondition, UpdateCondition or
        /// DataAccessRight, so the table seen by those calls is whichever was set last.
        /// </summary>
        private ZZDataPermission _DataPermission = new ZZDataPermission();
        /// <summary>
        /// Checks document-level rights for UID02130A (ACCESS, ADDNEW, UPDATE, DELETE) against the
        /// logon id.
        /// </summary>
        private ZZDocsPermission _DocsPermission = new ZZDocsPermission();
        private ZZSetting _Setting = new ZZSetting();
        private XConvert _Convert = new XConvert();
        //---------------------------------------------------
        public UID02130AM()
        {
            // The defaults helper looks up per-field default values under the document code
            // UID02130A rather than the class name.
            objDefault.UID_CODE = "UID02130A";
        }

        #region SYSTEM & COMMON & DEFAULT

        /// <summary>
        /// Copies the session block, transaction and logon id from the base class into each helper;
        /// calling any other method before this leaves the helpers without a transaction.
        /// </summary>
        public void Initialize()
        {
            // objDefault needs the transaction and logon id so that getDefault in Default can read
            // its stored defaults.
            objDefault.ZZLiveBlock = this.ZZLiveBlock;
            objDefault.Trans = this.Trans;
            objDefault.ZZLOGON_ID = this.ZZLOGON_ID;
            //---------------------------------------------------------
            _Convert.ZZLiveBlock = this.ZZLiveBlock;
            _Convert.Trans = this.Trans;
            //---------------------------------------------------------
            _DataPermission.ZZLiveBlock = this.ZZLiveBlock;
            _DataPermission.Trans = this.Trans;
            // Data rights are first computed for the main table; AddNew sets UOMMKTM again and
            // recomputes them, because Verify leaves TABLE_NAME on another table.
            _DataPermission.TABLE_NAME = "UOMMKTM";
            _DataPermission.ZZLOGON_ID = this.ZZLOGON_ID;
            // Fills _DataPermission.ACCESS_AUTH, which AddNew later reads to stamp security codes
            // on new rows.
            _DataPermission.DataAccessRight();
            //---------------------------------------------------------
            _DocsPermission.ZZLiveBlock = this.ZZLiveBlock;
            _DocsPermission.Trans = this.Trans;
            //--------------------------------------------------------- 
            _Setting.ZZLOGON_ID = this.ZZLOGON_ID;
            _Setting.Trans = this.Trans;
        }

        /// <summary>
        /// Normalises and checks one entity against the item and unit master tables, adding a
        /// LogisticException per problem so that every error is reported in one pass instead of
        /// only the first.
        /// </summary>
        public UID02130AE Verify(UID02130AE _Entity)
        {
            // Trim is called directly on these three fields, so each must be non-null on entry or
            // a NullReferenceException is raised before any check runs.
            _Entity.ITEM_NO = _Entity.ITEM_NO.Trim();
            _Entity.UOM_CODE = _Entity.UOM_CODE.Trim();
            _Entity.MK_UOM_CODE = _Entity.MK_UOM_CODE.Trim();

            // Only ITEM_NO, MK_UOM_CODE and UOM_XCHG are required here; UOM_CODE is checked for
            // blank only by Update and Delete.
            if (Util.IsNullOrEmpty(_Entity.ITEM_NO))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataMiss",
                        "")
                    );
            }

            if (Util.IsNullOrEmpty(_Entity.MK_UOM_CODE))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "MK_UOM_CODE",
                        "DataMiss",
                        "")
                    );
            }

            if (Util.IsNullOrEmpty(_Entity.UOM_XCHG))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "UOM_XCHG",
                        "DataMiss",
                        "")
                    );
            }

            //-------------------------------------------------------------
            if (!Util.IsNullOrEmpty(_Entity.ITEM_NO))
            {
                // Item lookup: at most one PARTBLM row whose ITEM_NO equals the trimmed value,
                // further limited by the caller's data rights on PARTBLM.
                objRetrieveEntity = new CriteriaRetrieve(typeof(PARTBLMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
                // TABLE_NAME must be switched before AccessCondition so that the row restrictions
                // for PARTBLM, not UOMMKTM, are added to this condition.
                _DataPermission.TABLE_NAME = "PARTBLM";
                _DataPermission.AccessCondition(objCondition);

                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                // No row, or a row that is not Verified below, is reported the same way, as
                // DataNotFd carrying the entered code.
                if (objEntityContainer.Count == 0)
                {
                    _Entity.Exceptions.Add(
                        new LogisticException(
                            "ITEM_NO",
                            "DataNotFd",
                            _Entity.ITEM_NO)
                    );
                }
                else
                {
                    PARTBLMEntity objEntity = (PARTBLMEntity)objEntityContainer[0];
                    if (objEntity.Verified)
                    {
                        // Replaces the typed code with the value stored in PARTBLM, so later steps
                        // and the saved row use the key as the master table holds it.
                        _Entity.ITEM_NO = objEntity.ITEM_NO;
                    }
                    else
                    {
                        _Entity.Exceptions.Add(
                            new LogisticException(
                                "ITEM_NO",
                                "DataNotFd",
                                _Entity.ITEM_NO)
                        );
                    }
                }
            }
            // Runs the same item lookup again using the ITEM_NO from the first pass; an item that
            // is not found therefore yields a DataNotFd entry from each pass.
            if (!Util.IsNullOrEmpty(_Entity.ITEM_NO))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(PARTBLMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
                _DataPermission.TABLE_NAME = "PARTBLM";
                _DataPermission.AccessCondition(objCondition);

                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                if (objEntityContainer.Count == 0)
                {
                    _Entity.Exceptions.Add(
                        new LogisticException(
                            "ITEM_NO",
                            "DataNotFd",
                            _Entity.ITEM_NO)
                    );
                }
                else
                {
                    PARTBLMEntity objEntity = (PARTBLMEntity)objEntityContainer[0];
                    if (objEntity.Verified)
                    {
                        _Entity.ITEM_NO = objEntity.ITEM_NO;
                    }
                    else
                    {
                        _Entity.Exceptions.Add(
                            new LogisticException(
                                "ITEM_NO",
                                "DataNotFd",
                                _Entity.ITEM_NO)
                        );
                    }
                }
            }

            // Unit lookup: MK_UOM_CODE must exist as a UOM_CODE in UOMTBLM and pass the data
            // rights on that table.
            if (!Util.IsNullOrEmpty(_Entity.MK_UOM_CODE))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(UOMTBLMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("UOM_CODE", _Entity.MK_UOM_CODE);
                _DataPermission.TABLE_NAME = "UOMTBLM";
                _DataPermission.AccessCondition(objCondition);

                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                if (objEntityContainer.Count == 0)
                {
                    _Entity.Exceptions.Add(
                        new LogisticException(
                            "MK_UOM_CODE",
                            "DataNotFd",
                            _Entity.MK_UOM_CODE)
                    );
                }
                else
                {
                    UOMTBLMEntity objEntity = (UOMTBLMEntity)objEntityContainer[0];
                    if (objEntity.Verified)
                    {
                        // As with the item, the stored unit code replaces the entered one.
                        _Entity.MK_UOM_CODE = objEntity.UOM_CODE;
                    }
                    else
                    {
                        _Entity.Exceptions.Add(
                            new LogisticException(
                                "MK_UOM_CODE",
                                "DataNotFd",
                                _Entity.MK_UOM_CODE)
                        );
                    }
                }
            }
            //-------------------------------------------------------------
            return _Entity;
        }

        /// <summary>
        /// Runs Verify on each element in input order; the returned list holds the same objects,
        /// now updated, and is empty for an empty input.
        /// </summary>
        public List<UID02130AE> Verify(List<UID02130AE> _Entitys)
        {
            List<UID02130AE> _List = new List<UID02130AE>();
            foreach (UID02130AE objEntity in _Entitys)
            {
                _List.Add(Verify(objEntity));
            }
            return _List;
        }

        /// <summary>
        /// Fills blank or initial fields from configured defaults, then, if an item number results,
        /// copies the item's names and base unit from PARTBLM.
        /// </summary>
        public UID02130AE Default(UID02130AE _Entity)
        {
            // getDefault receives the current value as well, so the helper decides between keeping
            // it and replacing it with the stored default.
            _Entity.ITEM_NO = objDefault.getDefault("ITEM_NO", _Entity.ITEM_NO);
            _Entity.ITEM_NAME01 = objDefault.getDefault("ITEM_NAME01", _Entity.ITEM_NAME01);
            _Entity.UOM_CODE = objDefault.getDefault("UOM_CODE", _Entity.UOM_CODE);
            _Entity.ITEM_NAME02 = objDefault.getDefault("ITEM_NAME02", _Entity.ITEM_NAME02);
            _Entity.MK_UOM_CODE = objDefault.getDefault("MK_UOM_CODE", _Entity.MK_UOM_CODE);
            _Entity.UOM_XCHG = objDefault.getDefault("UOM_XCHG", _Entity.UOM_XCHG);
            //-------------------------------------------------------------
            ///料號→品名、規格
            ZZTrace.Debug(ZFILE_NAME, "_Entity.ITEM_NO=" + _Entity.ITEM_NO);
            // Unlike Verify, a missing or unverified item adds no error here; the fields simply
            // keep their defaulted values.
            if (!Util.IsNullOrEmpty(_Entity.ITEM_NO))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(PARTBLMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
                _DataPermission.TABLE_NAME = "PARTBLM";
                _DataPermission.AccessCondition(objCondition);

                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                ZZTrace.Debug(ZFILE_NAME, "PARTBLM" + objEntityContainer.Count);
                if (objEntityContainer.Count > 0)
                {
                    PARTBLMEntity objEntity = (PARTBLMEntity)objEntityContainer[0];
                    if (objEntity.Verified)
                    {
                        _Entity.ITEM_NO = objEntity.ITEM_NO;
                        _Entity.ITEM_NAME01 = objEntity.ITEM_NAME01;
                        _Entity.ITEM_NAME02 = objEntity.ITEM_NAME02;
                        // Only Default takes UOM_CODE from the item master; Retrieves, AddNew and
                        // Update copy just the two name fields.
                        _Entity.UOM_CODE = objEntity.UOM_CODE;
                    }
                }
            }
            return _Entity;
        }

        /// <summary>
        /// Applies Default to each element in order and returns a new list of the same objects.
        /// </summary>
        public List<UID02130AE> Default(List<UID02130AE> _Entitys)
        {
            List<UID02130AE> _List = new List<UID02130AE>();
            foreach (UID02130AE objEntity in _Entitys)
            {
                _List.Add(Default(objEntity));
            }
            return _List;
        }

        #endregion

        #region Search - 搜尋顯示

        /// <summary>
        /// Builds the list view: runs query definition QID02130A with up to three user filters and
        /// packs the rows, plus an encoded primary key per row, into a Wxf grid on the entity.
        /// </summary>
        public UID02130AE Search(XEventArgs objEventArgs, UID02130AE _Entity)
        {
            // Without the ACCESS right the entity comes back with NotAccessRight and no grid
            // attached.
            if (!_DocsPermission.AccessRight("UID02130A", this.ZZLOGON_ID, "ACCESS"))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "UID02130A",
                        "NotAccessRight",
                        "")
                    );
                return _Entity;
            }
            ZZSQLStatement zsqlstm = new ZZSQLStatement();
            zsqlstm.Trans = this.Trans;
            zsqlstm.UID_CODE = "UID02130A";
            zsqlstm.ZZLiveBlock = this.ZZLiveBlock;
            // The SQL limit is one above the page size, while QueryRows.Top below stays at the
            // page size; for Top 20 the statement allows 21 rows and the reader is set to 20.
            zsqlstm.Restrict = objEventArgs.Top + 1;
            zsqlstm.Process("QID02130A");
            ZZQLite zzql = zsqlstm.oZZQLite;
            // Each filter is a pair from the event data, T1 with V1 and so on; all three pairs are
            // passed to AddXWhereClause whatever their contents.
            zzql.AddXWhereClause("", objEventArgs.Data["T1"], objEventArgs.Data["V1"]);
            zzql.AddXWhereClause("", objEventArgs.Data["T2"], objEventArgs.Data["V2"]);
            zzql.AddXWhereClause("", objEventArgs.Data["T3"], objEventArgs.Data["V3"]);
            // Make must run after every where clause is added, because SQLStatement is read from
            // its result on the next lines.
            zzql.Make();
            QueryRows oRows = new QueryRows(this.Trans);
            oRows.CommandText = zzql.SQLStatement;
            oRows.Top = objEventArgs.Top;
            oRows.Open();
            Wxf _Wxf = new Wxf();
            _Wxf.XDeclareStart();
            // Grid columns are declared in AttributeMappings order; the row loop below reads
            // result columns by position in the same order, so the query's select list and this
            // mapping list must stay aligned.
            foreach (AttributeMapping objABT in zzql.AttributeMappings)
            {
                _Wxf.XDeclare(objABT);
            }
            _Wxf.XDeclareFinal();
            String oPK;
            ZZCOLUMN xZZColumn = new ZZCOLUMN();
            xZZColumn.Trans = this.Trans;
            while (!oRows.EOF)
            {
                oPK = "";
                _Wxf.AddNew();
                int i = 0;
                // The index i advances once per mapping, so mapping n is paired with result column
                // n.
                foreach (AttributeMapping oABT in zzql.AttributeMappings)
                {
                    Object oValue = oRows[i];
                    _Wxf[oABT.Name] = oValue;
                    // Looks up column metadata for each cell to learn whether that column belongs
                    // to the table's primary key; the lookup is repeated for every row.
                    xZZColumn.getDefault(oABT.TableName, oABT.ColumnName);
                    if (xZZColumn.PK_COLUMN_BIT)
                    {
                        // Key parts are joined with a vertical bar; the first part gets none.
                        if (oPK != "") { oPK += "|"; }
                        // Each part is "COLUMN=value" Base64-encoded separately; with ITEM_NO A1
                        // and UOM_CODE PCS as key columns the result is Base64("ITEM_NO=A1") + "|"
                        // + Base64("UOM_CODE=PCS"). A null value concatenates as an empty string,
                        // giving "COLUMN=".
                        oPK += ZZGeneral.Base64Encoder(oABT.ColumnName + "=" + oValue);
                    }
                    i++;
                }
                // Must be set before Update so the key string is stored with the row just added.
                _Wxf.PK_DATA = oPK;
                _Wxf.Update();
                oRows.MoveNext();
            }
            oRows.Close();
            _Entity.Wxf = _Wxf;
            return _Entity;
        }

        /// <summary>
        /// Loads one UOMMKTM record for the single-record view, choosing the row by the button in
        /// UDEF_CODE, and fills in audit, security and item name fields.
        /// </summary>
        public UID02130AE Retrieves(XEventArgs objEventArgs, UID02130AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02130A", this.ZZLOGON_ID, "ACCESS"))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "UID02130A",
                        "NotAccessRight",
                        "")
                    );
                return _Entity;
            }
            List<UID02130AE> _Entitys = new List<UID02130AE>();
            // At most Top rows are fetched, but only the first row of the result is used, so the
            // ordering chosen below decides which record is shown.
            CriteriaRetrieve cri = new CriteriaRetrieve(typeof(UOMMKTMEntity));
            cri.Top = objEventArgs.Top;
            objCondition = cri.NewCondition();
            // Every ordering and range comparison below flips with this setting, so navigation
            // stays consistent in either sort direction.
            bool ZZOrderByAsc = _Setting.getBoolean("ZZOrderByAsc", "YES");
            ///多為換頁動作時可identify的依據
            switch (objEventArgs.UDEF_CODE) // 頁面按鈕→邏輯事件
            {
                #region switch
                // FIRST takes the first row in the configured order.
                case "FIRST":
                    cri.OrderBy("ITEM_NO", ZZOrderByAsc);
                    break;
                // LAST reverses the order so that the first row fetched is the last record.
                case "LAST":
                    cri.OrderBy("ITEM_NO", !ZZOrderByAsc);
                    break;
                // NEXT and PREV compare ITEM_NO alone, so when several rows share one ITEM_NO with
                // different unit codes, a step moves past all of them to the next item number.
                case "NEXT":
                    // When P_DATA is empty the current ITEM_NO is the paging anchor; otherwise
                    // P_DATA is used in its place.
                    if (_Entity.P_DATA == "")
                    {
                        if (ZZOrderByAsc)
                        {
                            objCondition.GreaterThan("ITEM_NO", _Entity.ITEM_NO);
                        }
                        else
                        {
                            objCondition.LessThan("ITEM_NO", _Entity.ITEM_NO);
                        }
                    }
                    else
                    {
                        if (ZZOrderByAsc)
                        {
                            objCondition.GreaterThan("ITEM_NO", _Entity.P_DATA);
                        }
                        else
                        {
                            objCondition.LessThan("ITEM_NO", _Entity.P_DATA);
                        }
                    }
                    cri.OrderBy("ITEM_NO", ZZOrderByAsc);
                    break;
                // PREV selects keys on the far side of the current one and reverses the order, so
                // the nearest earlier key comes first: with keys A, B, C, ascending order and B
                // showing, the condition is below B, ordered descending, giving A; NEXT in the
                // same case gives C.
                case "PREV":
                    if (ZZOrderByAsc)
                    {
                        objCondition.LessThan("ITEM_NO", _Entity.ITEM_NO);
                    }
                    else
                    {
                        objCondition.GreaterThan("ITEM_NO", _Entity.ITEM_NO);
                    }
                    // Without the reversed order PREV would return the first record of the range
                    // rather than the one just before the current record.
                    cri.OrderBy("ITEM_NO", !ZZOrderByAsc);
                    break;
                case "CANCEL":
                    cri.OrderBy("ITEM_NO", ZZOrderByAsc);
                    break;
                // LOOKUP matches LOOKUP_DATA against one or more columns named in
                // LOOKUP_COLUMN_NAME, separated by semicolons.
                case "LOOKUP":
                    ZZTrace.Debug(ZFILE_NAME, "...LOOKUP_COLUMN_NAME...[" + objEventArgs.Data["LOOKUP_COLUMN_NAME"]);
                    ZZTrace.Debug(ZFILE_NAME, "...LOOKUP_DATA...[" + objEventArgs.Data["LOOKUP_DATA"]);
                    String L_COLUMN_NAME = objEventArgs.Data["LOOKUP_COLUMN_NAME"];
                    String L_DATA = objEventArgs.Data["LOOKUP_DATA"];
                    // The appended semicolon makes Split return one extra empty element:
                    // "ITEM_NO;UOM_CODE" becomes ["ITEM_NO", "UOM_CODE", ""], and the loop passes
                    // that empty name to Expression too.
                    L_COLUMN_NAME += ";";
                    String[] L_COLUMN_NAMES = L_COLUMN_NAME.Split(';');
                    for (int iL = 0; iL < L_COLUMN_NAMES.Length; iL++)
                    {
                        String s_column = L_COLUMN_NAMES[iL];
                        // When the event data holds more than one entry, each column gets its own
                        // nested condition under objCondition; otherwise the expression is added
                        // to objCondition directly.
                        if (objEventArgs.Data.Count > 1)
                        {
                            Condition c = objCondition.NewCondition();
                            c.Expression(s_column, L_DATA);
                        }
                        else
                        {
                            objCondition.Expression(s_column, L_DATA);
                        }
                    }
                    cri.OrderBy("ITEM_NO", ZZOrderByAsc);
                    break;
                // ACTIVETAB and the default case filter by equality on whichever of the three key
                // fields are not blank; with all three blank there is no key filter and the first
                // row in order is taken.
                case "ACTIVETAB":
                    if (_Entity.ITEM_NO != "")
                    {
                        objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
                    }
                    if (_Entity.UOM_CODE != "")
                    {
                        objCondition.Equals("UOM_CODE", _Entity.UOM_CODE);
                    }
                    if (_Entity.MK_UOM_CODE != "")
                    {
                        objCondition.Equals("MK_UOM_CODE", _Entity.MK_UOM_CODE);
                    }
                    cri.OrderBy("ITEM_NO", ZZOrderByAsc);
                    break;
                default:
                    if (_Entity.ITEM_NO != "")
                    {
                        objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
                    }
                    if (_Entity.UOM_CODE != "")
                    {
                        objCondition.Equals("UOM_CODE", _Entity.UOM_CODE);
                    }
                    if (_Entity.MK_UOM_CODE != "")
                    {
                        objCondition.Equals("MK_UOM_CODE", _Entity.MK_UOM_CODE);
                    }
                    cri.OrderBy("ITEM_NO", ZZOrderByAsc);
                    break;
                #endregion
            }
            // Data rights are added after the switch so they apply whatever the button.
            _DataPermission.AccessCondition(objCondition);
            List<UOMMKTMEntity> objUOMMKTMContainer = this.Trans.RetrieveEntitys<UOMMKTMEntity>(cri);
            ZZTrace.Debug(ZFILE_NAME, "...123456...[" + objUOMMKTMContainer.Count);
            // An empty result is reported by button: DataEOF for NEXT, DataBOF for PREV, DataBlank
            // for FIRST or LAST; LOOKUP, ACTIVETAB and other codes return the entity unchanged
            // with no error.
            if (objUOMMKTMContainer.Count == 0 && objEventArgs.UDEF_CODE == "NEXT")
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataEOF",
                        "DataEOF")
                );
                return _Entity;
            }
            else if (objUOMMKTMContainer.Count == 0 && objEventArgs.UDEF_CODE == "PREV")
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataBOF",
                        "DataBOF")
                );
                return _Entity;
            }
            else if (objUOMMKTMContainer.Count == 0 && (objEventArgs.UDEF_CODE == "FIRST" || objEventArgs.UDEF_CODE == "LAST"))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataBlank",
                        "DataBlank")
                );
                return _Entity;
            }
            else if (objUOMMKTMContainer.Count == 0 && objEventArgs.UDEF_CODE == "LOOKUP")
            {
                return _Entity;
            }
            else if (objUOMMKTMContainer.Count == 0 && objEventArgs.UDEF_CODE == "ACTIVETAB")
            {
                return _Entity;
            }
            else if (objUOMMKTMContainer.Count == 0)
            {
                // CANCEL with no matching row still marks the entity Verified, leaving the form in
                // its verified state.
                if (objEventArgs.UDEF_CODE == "CANCEL")
                {
                    _Entity.DATA_STATUS_CODE = "Verified";
                }
                return _Entity;
            }
            // Only the first row is used; any further rows fetched up to Top are ignored.
            UOMMKTMEntity objEntity = objUOMMKTMContainer[0];
            _Entity.ITEM_NO = objEntity.ITEM_NO;
            _Entity.UOM_CODE = objEntity.UOM_CODE;
            _Entity.MK_UOM_CODE = objEntity.MK_UOM_CODE;
            _Entity.UOM_XCHG = objEntity.UOM_XCHG;
            // Audit dates pass through _Convert to become display strings; users and security
            // codes are copied as they are.
            _Entity.UZADD_DATE = _Convert.ToDateTimeString(objEntity.ZADD_DATE);
            _Entity.UZADD_USER = objEntity.ZADD_USER;
            _Entity.UZCHG_DATE = _Convert.ToDateTimeString(objEntity.ZCHG_DATE);
            _Entity.UZCHG_USER = objEntity.ZCHG_USER;
            _Entity.USECURITY_CODE1 = objEntity.ZSECURITY_CODE1;
            _Entity.USECURITY_CODE2 = objEntity.ZSECURITY_CODE2;
            _Entity.USECURITY_CODE3 = objEntity.ZSECURITY_CODE3;
            _Entity.USECURITY_CODE4 = objEntity.ZSECURITY_CODE4;
            _Entity.USECURITY_CODE5 = objEntity.ZSECURITY_CODE5;
            _Entity.USECURITY_CODE6 = objEntity.ZSECURITY_CODE6;
            _Entity.USECURITY_RIGHT = objEntity.ZSECURITY_RIGHT;
            ///料號→品名、規格
            ZZTrace.Debug(ZFILE_NAME, "_Entity.ITEM_NO=" + _Entity.ITEM_NO);
            // Refreshes the item names from PARTBLM; if the item is missing or not Verified the
            // names keep whatever they held before.
            if (!Util.IsNullOrEmpty(_Entity.ITEM_NO))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(PARTBLMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
                _DataPermission.TABLE_NAME = "PARTBLM";
                _DataPermission.AccessCondition(objCondition);

                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                ZZTrace.Debug(ZFILE_NAME, "PARTBLM" + objEntityContainer.Count);
                if (objEntityContainer.Count > 0)
                {
                    PARTBLMEntity objPARTBLM = (PARTBLMEntity)objEntityContainer[0];
                    if (objPARTBLM.Verified)
                    {
                        _Entity.ITEM_NO = objPARTBLM.ITEM_NO;
                        _Entity.ITEM_NAME01 = objPARTBLM.ITEM_NAME01;
                        _Entity.ITEM_NAME02 = objPARTBLM.ITEM_NAME02;
                    }
                }
            }
            // Reached only when a record was found; the status tells the caller the form now shows
            // a stored record.
            _Entity.DATA_STATUS_CODE = "Verified";
            return _Entity;
        }

        #endregion

        #region AddNew - 按新增

        /// <summary>
        /// Inserts a new UOMMKTM row after the ADDNEW right, Verify and a duplicate-key check,
        /// stamping add audit fields and security codes from the current user's data rights.
        /// </summary>
        public UID02130AE AddNew(UID02130AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02130A", this.ZZLOGON_ID, "ADDNEW"))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "UID02130A",
                        "NotAddnewRight",
                        "")
                    );
                return _Entity;
            }
            // Sets the activity code before Verify, so Verify and later steps see ADDNEW on the
            // entity.
            _Entity.ATVT_CODE = "ADDNEW";
            // Verify may replace ITEM_NO and MK_UOM_CODE with their stored forms, so the key
            // fields used below are the verified ones.
            _Entity = Verify(_Entity);
            if (_Entity.Exceptions.Count > 0)
            {
                return _Entity;
            }
            UOMMKTMEntity objEntity = new UOMMKTMEntity();
            ZZHDKeyLib keyLib = new ZZHDKeyLib();
            keyLib.Trans = this.Trans;

            #region MAPPING_INSERT

            // Only the three key fields are set before the existence check, which loads by key.
            objEntity.ITEM_NO = _Entity.ITEM_NO;

            objEntity.UOM_CODE = _Entity.UOM_CODE;

            objEntity.MK_UOM_CODE = _Entity.MK_UOM_CODE;

            Trans.RetrieveEntity(objEntity);
            // A Verified result means a row with this key already exists; the insert is refused
            // with DataExist and nothing is written.
            if (objEntity.Verified)
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataExist",
                        _Entity.ITEM_NO)
                );
                return _Entity;
            }
            // Add time is the server's local clock at save time.
            objEntity.ZADD_DATE = System.DateTime.Now;
            objEntity.ZADD_USER = this.ZZLOGON_ID;
            // Verify left TABLE_NAME on PARTBLM or UOMTBLM, so it is set back to UOMMKTM before
            // DataAccessRight recomputes ACCESS_AUTH for this table.
            _DataPermission.TABLE_NAME = "UOMMKTM";
            _DataPermission.DataAccessRight();
            // Security codes and right level come from the user's data-access profile, so new rows
            // carry the creator's access scope.
            objEntity.ZSECURITY_CODE1 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE1");
            objEntity.ZSECURITY_CODE2 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE2");
            objEntity.ZSECURITY_CODE3 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE3");
            objEntity.ZSECURITY_CODE4 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE4");
            objEntity.ZSECURITY_CODE5 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE5");
            objEntity.ZSECURITY_CODE6 = _DataPermission.ACCESS_AUTH.getValue("SECURITY_CODE6");
            objEntity.ZSECURITY_RIGHT = _DataPermission.ACCESS_AUTH.getInteger("SECURITY_RIGHT");
            // Copies the new row's audit and security values back for display; the change date and
            // user are copied as they stand, since nothing on this path sets them.
            _Entity.UZADD_DATE = _Convert.ToDateTimeString(objEntity.ZADD_DATE);
            _Entity.UZADD_USER = objEntity.ZADD_USER;
            _Entity.UZCHG_DATE = _Convert.ToDateTimeString(objEntity.ZCHG_DATE);
            _Entity.UZCHG_USER = objEntity.ZCHG_USER;
            _Entity.USECURITY_CODE1 = objEntity.ZSECURITY_CODE1;
            _Entity.USECURITY_CODE2 = objEntity.ZSECURITY_CODE2;
            _Entity.USECURITY_CODE3 = objEntity.ZSECURITY_CODE3;
            _Entity.USECURITY_CODE4 = objEntity.ZSECURITY_CODE4;
            _Entity.USECURITY_CODE5 = objEntity.ZSECURITY_CODE5;
            _Entity.USECURITY_CODE6 = objEntity.ZSECURITY_CODE6;
            _Entity.USECURITY_RIGHT = objEntity.ZSECURITY_RIGHT;

            // The keys are written again after the existence check, together with UOM_XCHG,
            // immediately before the save.
            objEntity.ITEM_NO = _Entity.ITEM_NO;

            objEntity.UOM_CODE = _Entity.UOM_CODE;

            objEntity.MK_UOM_CODE = _Entity.MK_UOM_CODE;

            objEntity.UOM_XCHG = _Entity.UOM_XCHG;

            // The row is saved before the item name lookup below, so a missing item master row
            // does not undo the insert.
            Trans.SaveChanges(objEntity);
            //-------------------------------------------------------------
            ///料號→品名、規格
            ZZTrace.Debug(ZFILE_NAME, "_Entity.ITEM_NO=" + _Entity.ITEM_NO);
            if (!Util.IsNullOrEmpty(_Entity.ITEM_NO))
            {
                objRetrieveEntity = new CriteriaRetrieve(typeof(PARTBLMEntity));
                objRetrieveEntity.Top = 1;
                objCondition = objRetrieveEntity.NewCondition();
                objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
                _DataPermission.TABLE_NAME = "PARTBLM";
                _DataPermission.AccessCondition(objCondition);

                objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                ZZTrace.Debug(ZFILE_NAME, "PARTBLM" + objEntityContainer.Count);
                if (objEntityContainer.Count > 0)
                {
                    PARTBLMEntity objPARTBLM = (PARTBLMEntity)objEntityContainer[0];
                    if (objPARTBLM.Verified)
                    {
                        _Entity.ITEM_NO = objPARTBLM.ITEM_NO;
                        _Entity.ITEM_NAME01 = objPARTBLM.ITEM_NAME01;
                        _Entity.ITEM_NAME02 = objPARTBLM.ITEM_NAME02;
                    }
                }
            }
            // Marks the screen entity as a stored record once the insert has gone through.
            _Entity.DATA_STATUS_CODE = "Verified";
            return _Entity;

            #endregion
        }

        #endregion

        #region Update - 按存檔

        /// <summary>
        /// Updates UOM_XCHG on an existing row found by its three-part key after the UPDATE right
        /// and validation, stamping change audit fields.
        /// </summary>
        public UID02130AE Update(UID02130AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02130A", this.ZZLOGON_ID, "UPDATE"))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "UID02130A",
                        "NotUpdateRight",
                        "")
                    );
                return _Entity;
            }
            _Entity.ATVT_CODE = "UPDATE";
            // Blank-key checks only add errors and do not return, so they are reported together
            // with any from Verify before the early return below.
            if (_Entity.ITEM_NO == "")
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataMiss",
                        "")
                );
            }
            if (_Entity.UOM_CODE == "")
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "UOM_CODE",
                        "DataMiss",
                        "")
                );
            }
            if (_Entity.MK_UOM_CODE == "")
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "MK_UOM_CODE",
                        "DataMiss",
                        "")
                );
            }
            // Verify trims and normalises the keys, so the row lookup below matches on the stored
            // forms.
            _Entity = Verify(_Entity);
            if (_Entity.Exceptions.Count > 0)
            {
                return _Entity;
            }
            // Finds the row by all three key fields; because the keys are the search condition,
            // the key assignments later leave them as they were and only UOM_XCHG and the audit
            // fields change.
            objRetrieveEntity = new CriteriaRetrieve(typeof(UOMMKTMEntity));
            objCondition = objRetrieveEntity.NewCondition();
            objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
            objCondition.Equals("UOM_CODE", _Entity.UOM_CODE);
            objCondition.Equals("MK_UOM_CODE", _Entity.MK_UOM_CODE);
            _DataPermission.TABLE_NAME = "UOMMKTM";
            // UpdateCondition adds the user's update rights, so a row outside them is not returned
            // and the call ends with DataNotFd.
            _DataPermission.UpdateCondition(objCondition);
            EntityObject objEntity = Trans.RetrieveEntity(objRetrieveEntity);
            if (objEntity != null)
            {
                UOMMKTMEntity _Data = (UOMMKTMEntity)objEntity;
                // A returned but unverified object is treated the same as no row: DataNotFd.
                if (_Data.Verified)
                {
                    #region MAPPING_UPDATE

                    // Change audit is stamped on every save, even if UOM_XCHG is unchanged.
                    _Data.ZCHG_DATE = System.DateTime.Now;
                    _Data.ZCHG_USER = this.ZZLOGON_ID;

                    _Data.ITEM_NO = _Entity.ITEM_NO;

                    _Data.UOM_CODE = _Entity.UOM_CODE;

                    _Data.MK_UOM_CODE = _Entity.MK_UOM_CODE;

                    // The save happens before the item name refresh, so a failed name lookup
                    // leaves the update in place.
                    _Data.UOM_XCHG = _Entity.UOM_XCHG;
                    Trans.SaveChanges(_Data);
                    //---------------
                    ///料號→品名、規格
                    ZZTrace.Debug(ZFILE_NAME, "_Entity.ITEM_NO=" + _Entity.ITEM_NO);
                    if (!Util.IsNullOrEmpty(_Entity.ITEM_NO))
                    {
                        objRetrieveEntity = new CriteriaRetrieve(typeof(PARTBLMEntity));
                        objRetrieveEntity.Top = 1;
                        objCondition = objRetrieveEntity.NewCondition();
                        objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
                        _DataPermission.TABLE_NAME = "PARTBLM";
                        _DataPermission.AccessCondition(objCondition);

                        objEntityContainer = Trans.RetrieveEntitys(objRetrieveEntity);
                        ZZTrace.Debug(ZFILE_NAME, "PARTBLM" + objEntityContainer.Count);
                        if (objEntityContainer.Count > 0)
                        {
                            PARTBLMEntity objPARTBLM = (PARTBLMEntity)objEntityContainer[0];
                            if (objPARTBLM.Verified)
                            {
                                _Entity.ITEM_NO = objPARTBLM.ITEM_NO;
                                _Entity.ITEM_NAME01 = objPARTBLM.ITEM_NAME01;
                                _Entity.ITEM_NAME02 = objPARTBLM.ITEM_NAME02;
                            }
                        }
                    }
                    //---------------
                    _Entity.UZADD_DATE = _Convert.ToDateTimeString(_Data.ZADD_DATE);
                    _Entity.UZADD_USER = _Data.ZADD_USER;
                    _Entity.UZCHG_DATE = _Convert.ToDateTimeString(_Data.ZCHG_DATE);
                    _Entity.UZCHG_USER = _Data.ZCHG_USER;
                    _Entity.USECURITY_CODE1 = _Data.ZSECURITY_CODE1;
                    _Entity.USECURITY_CODE2 = _Data.ZSECURITY_CODE2;
                    _Entity.USECURITY_CODE3 = _Data.ZSECURITY_CODE3;
                    _Entity.USECURITY_CODE4 = _Data.ZSECURITY_CODE4;
                    _Entity.USECURITY_CODE5 = _Data.ZSECURITY_CODE5;
                    _Entity.USECURITY_CODE6 = _Data.ZSECURITY_CODE6;
                    _Entity.USECURITY_RIGHT = _Data.ZSECURITY_RIGHT;
                    // Set only on the successful path; on DataNotFd the status is left as it was.
                    _Entity.DATA_STATUS_CODE = "Verified";

                    #endregion
                }
                else
                {
                    _Entity.Exceptions.Add(
                        new LogisticException(
                            "ITEM_NO",
                            "DataNotFd",
                            "")
                    );
                }
            }
            else
            {
                // Both not-found paths give DataNotFd with an empty value, unlike Verify, which
                // passes the entered code.
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataNotFd",
                        "")
                );
            }
            return _Entity;
        }

        #endregion

        #region Delete - 刪除

        /// <summary>
        /// Deletes one UOMMKTM row by its three-part key after the DELETE right check; unlike
        /// Update, it stops at the first blank key field and does not run Verify.
        /// </summary>
        public UID02130AE Delete(UID02130AE _Entity)
        {
            if (!_DocsPermission.AccessRight("UID02130A", this.ZZLOGON_ID, "DELETE"))
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "UID02130A",
                        "NotDeleteRight",
                        "")
                    );
                return _Entity;
            }
            _Entity.ATVT_CODE = "DELETE";
            // Each blank key returns at once, so at most one DataMiss is reported.
            if (_Entity.ITEM_NO == "")
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataMiss",
                        "")
                );
                return _Entity;
            }
            if (_Entity.UOM_CODE == "")
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "UOM_CODE",
                        "DataMiss",
                        "")
                );
                return _Entity;
            }
            if (_Entity.MK_UOM_CODE == "")
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "MK_UOM_CODE",
                        "DataMiss",
                        "")
                );
                return _Entity;
            }
            // The keys are used exactly as given, without the trimming or normalising done by
            // Verify.
            objRetrieveEntity = new CriteriaRetrieve(typeof(UOMMKTMEntity));
            objCondition = objRetrieveEntity.NewCondition();
            objCondition.Equals("ITEM_NO", _Entity.ITEM_NO);
            objCondition.Equals("UOM_CODE", _Entity.UOM_CODE);
            objCondition.Equals("MK_UOM_CODE", _Entity.MK_UOM_CODE);
            // DeleteCondition adds the user's delete rights to the search, so a row outside them
            // is not found and DataNotFd is reported.
            _DataPermission.DeleteCondition(objCondition);
            EntityObject objEntity = Trans.RetrieveEntity(objRetrieveEntity);
            if (objEntity != null)
            {
                if (objEntity.Verified)
                {
                    // Nothing on the entity changes on success; callers detect success by an empty
                    // Exceptions list.
                    Trans.DeleteEntity(objEntity);
                }
                else
                {
                    _Entity.Exceptions.Add(
                        new LogisticException(
                            "ITEM_NO",
                            "DataNotFd",
                            "")
                    );
                    return _Entity;
                }
            }
            else
            {
                _Entity.Exceptions.Add(
                    new LogisticException(
                        "ITEM_NO",
                        "DataNotFd",
                        "")
                );
            }
            // Both the deleted and the not-found paths end here; only the Exceptions list shows
            // which one happened.
            return _Entity;
        }

        #endregion

        /// <summary>
        /// Returns the entity unchanged whatever the event data; no custom events are handled for
        /// this document.
        /// </summary>
        public UID02130AE UserDefine(XEventArgs objEventArgs, UID02130AE _Entity)
        {
            return _Entity;
        }
    }
}
