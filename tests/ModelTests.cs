/*
 * Runs the model's browse, lookup, default, add, update, delete and search jobs against a fresh
 * database for each test, and checks both the returned entity and the stored rows. Model() builds
 * the model on a writeable context and calls Initialize last. Refusals are read from the entity's
 * Exceptions as "Name:Logistic" strings. Tests commit before reading writes back through Db.Exec.
 * Before changing rows directly, they close the model's transaction and build a new model to see
 * the change.
 */
using System.Linq;
using Dot.StreamObject;
using Ixlelin.Framework;
using Ixlelin.Framework.Util;
using Ixlelin.UserPanel;
using Xunit;

namespace Security.Tests
{
    /// <summary>The model's jobs, with the model joined as the controller joins it.</summary>
    public class ModelTests
    {
        /// <summary>
        /// xUnit creates a new instance for each Fact, so every test starts from the seed scripts.
        /// </summary>
        public ModelTests() { Db.Create(); }

        /// <summary>
        /// The logon id defaults to ADMIN. The row-security test passes another user to get
        /// different rights.
        /// </summary>
        private static UID02130AM Model(string logonId = "ADMIN")
        {
            UID02130AM model = new UID02130AM();
            model.Trans = new StreamContext("Security");
            model.Trans.Writeable = true;
            model.ZZLiveBlock = "DEMO";
            model.ZZLOGON_ID = logonId;
            // Initialize runs only after the context, live block and logon id are in place.
            model.Initialize();
            return model;
        }

        /// <summary>
        /// Empty codes and a zero factor count as missing. For example, Entity("A001", "PCS") is
        /// refused with MK_UOM_CODE:DataMiss and UOM_XCHG:DataMiss.
        /// </summary>
        private static UID02130AE Entity(string item, string uom = "", string mkUom = "", decimal xchg = 0)
        {
            return new UID02130AE { ITEM_NO = item, UOM_CODE = uom, MK_UOM_CODE = mkUom, UOM_XCHG = xchg };
        }

        /// <summary>
        /// The code picks the browse: FIRST, LAST, NEXT, PREV or LOOKUP. NEXT and PREV move from
        /// the entity's keys. Lookup data goes in only when a column is given. A ';'-led column
        /// list searches any of the listed columns.
        /// </summary>
        private static UID02130AE Retrieve(UID02130AM model, string code, UID02130AE entity = null, string column = null, string data = null)
        {
            XEventArgs args = new XEventArgs { UDEF_CODE = code };
            if (column != null)
            {
                args.Data["LOOKUP_DATA"] = data;
                args.Data["LOOKUP_COLUMN_NAME"] = column;
            }
            return model.Retrieves(args, entity ?? Entity(""));
        }

        /// <summary>
        /// Gives "" when nothing was refused.
        /// </summary>
        private static string Refusal(UID02130AE entity)
        {
            return string.Join(",", entity.Exceptions.Select(e => e.Name + ":" + e.Logistic));
        }

        /// <summary>
        /// Seed order by item is A001, A002, B001. Moving past either end is refused rather than
        /// wrapping, and an empty table gives DataBlank.
        /// </summary>
        [Fact]
        public void Retrieves_BrowseStopsAtTheEnds()
        {
            UID02130AM model = Model();
            Assert.Equal("A001", Retrieve(model, "FIRST").ITEM_NO);
            Assert.Equal("B001", Retrieve(model, "LAST").ITEM_NO);
            UID02130AE next = Retrieve(model, "NEXT", Entity("A001"));
            Assert.Equal("A002", next.ITEM_NO);
            Assert.Equal("Nut", next.ITEM_NAME01);
            Assert.Equal("Verified", next.DATA_STATUS_CODE);
            Assert.Equal("ITEM_NO:DataEOF", Refusal(Retrieve(model, "NEXT", Entity("B001"))));
            Assert.Equal("ITEM_NO:DataBOF", Refusal(Retrieve(model, "PREV", Entity("A001"))));
            model.Trans.Close();
            Db.Exec("DELETE FROM UOMMKTM");
            Assert.Equal("ITEM_NO:DataBlank", Refusal(Retrieve(Model(), "LAST")));
        }

        /// <summary>
        /// A blank-user ZZOrderByAsc of NO reverses the order, so FIRST is B001 and NEXT from B001
        /// is A002. A row for ADMIN with YES then wins over the blank-user row.
        /// </summary>
        [Fact]
        public void Retrieves_ZZOrderByAscNoReversesTheOrder_TheUsersOwnValueFirst()
        {
            Db.Exec("INSERT INTO ZZSETTING VALUES ('ZZOrderByAsc', '', 'NO')");
            UID02130AM model = Model();
            Assert.Equal("B001", Retrieve(model, "FIRST").ITEM_NO);
            Assert.Equal("A002", Retrieve(model, "NEXT", Entity("B001")).ITEM_NO);
            Assert.Equal("B001", Retrieve(model, "PREV", Entity("A002")).ITEM_NO);
            model.Trans.Close();
            Db.Exec("INSERT INTO ZZSETTING VALUES ('ZZOrderByAsc', 'ADMIN', 'YES')");
            Assert.Equal("A001", Retrieve(Model(), "FIRST").ITEM_NO);
        }

        [Fact]
        public void Retrieves_LookupOnOneColumnOrOnAnyColumn()
        {
            UID02130AM model = Model();
            Assert.Equal("A002", Retrieve(model, "LOOKUP", null, "UOMMKTM.MK_UOM_CODE", "CTN").ITEM_NO);
            // B001 is found through its UOM_CODE of KG, one of the three columns listed.
            Assert.Equal("B001", Retrieve(model, "LOOKUP", null, ";UOMMKTM.ITEM_NO;UOMMKTM.UOM_CODE;UOMMKTM.MK_UOM_CODE", "KG").ITEM_NO);
            UID02130AE none = Retrieve(model, "LOOKUP", null, "UOMMKTM.ITEM_NO", "KG");
            Assert.Equal("Unproven", none.DATA_STATUS_CODE);
            Assert.Empty(none.Exceptions);
            // A miss is not a refusal: the status is Unproven and Exceptions stays empty. "%"
            // finds nothing, so the value is not used as a wildcard.
            Assert.Equal("Unproven", Retrieve(model, "LOOKUP", null, "UOMMKTM.ITEM_NO", "%").DATA_STATUS_CODE);
        }

        [Fact]
        public void Default_FillsTheItemsNamesAndUnitAndTheScreensDefaults()
        {
            // The item A002 supplies both names and its unit, and the factor defaults to 1.
            UID02130AE e = Model().Default(Entity("A002"));
            Assert.Equal(new[] { "Nut", "M6", "PCS" }, new[] { e.ITEM_NAME01, e.ITEM_NAME02, e.UOM_CODE });
            Assert.Equal(1m, e.UOM_XCHG);
        }

        [Fact]
        public void AddNew_StampsTheUsersSecurityAndAudit()
        {
            UID02130AM model = Model();
            UID02130AE e = model.AddNew(Entity("A002", "PCS", "BOX", 2.5m));
            // The commit comes before the check because Db.Exec reads through its own connection.
            model.Trans.Commit();
            model.Trans.Close();
            Assert.Empty(e.Exceptions);
            Assert.Equal(new[] { "TW", "ADMIN", "Nut" }, new[] { e.USECURITY_CODE1, e.UZADD_USER, e.ITEM_NAME01 });
            Assert.NotEqual("", e.UZADD_DATE);
            // The columns are joined with '|'. (ZADD_DATE IS NOT NULL) reads as 1, so the expected
            // string also proves that the add date was stored.
            Assert.Equal("TW|50|ADMIN|2.5|1", Db.Exec("SELECT ZSECURITY_CODE1 || '|' || ZSECURITY_RIGHT || '|' || ZADD_USER || '|' || UOM_XCHG || '|' || (ZADD_DATE IS NOT NULL) FROM UOMMKTM WHERE ITEM_NO = 'A002' AND MK_UOM_CODE = 'BOX'"));
        }

        [Fact]
        public void AddNew_RefusesMissingUnknownAndExistingRecords()
        {
            UID02130AM model = Model();
            // Each case trips a different check: missing fields, unknown item Z999 (reported
            // twice), unknown market unit LB, and a key A001/PCS/BOX that already exists.
            Assert.Equal("MK_UOM_CODE:DataMiss,UOM_XCHG:DataMiss", Refusal(model.AddNew(Entity("A001", "PCS"))));
            Assert.Equal("ITEM_NO:DataNotFd,ITEM_NO:DataNotFd", Refusal(model.AddNew(Entity("Z999", "PCS", "BOX", 1))));
            Assert.Equal("MK_UOM_CODE:DataNotFd", Refusal(model.AddNew(Entity("A001", "PCS", "LB", 1))));
            Assert.Equal("ITEM_NO:DataExist", Refusal(model.AddNew(Entity("A001", "PCS", "BOX", 1))));
        }

        [Fact]
        public void Update_ChangesTheFactorAndStampsTheChange()
        {
            UID02130AM model = Model();
            UID02130AE e = model.Update(Entity("A001", "PCS", "BOX", 12));
            model.Trans.Commit();
            model.Trans.Close();
            Assert.Equal("Verified", e.DATA_STATUS_CODE);
            Assert.Equal("ADMIN", e.UZCHG_USER);
            Assert.Equal("12|ADMIN", Db.Exec("SELECT UOM_XCHG || '|' || ZCHG_USER FROM UOMMKTM WHERE ITEM_NO = 'A001'"));
        }

        [Fact]
        public void Delete_RemovesTheRecord()
        {
            UID02130AM model = Model();
            Assert.Empty(model.Delete(Entity("A002", "PCS", "CTN")).Exceptions);
            model.Trans.Commit();
            model.Trans.Close();
            // COUNT(*) comes back as a 64-bit integer, hence 0L.
            Assert.Equal(0L, Db.Exec("SELECT COUNT(*) FROM UOMMKTM WHERE ITEM_NO = 'A002'"));
            // A second delete, on a fresh model, finds no row to remove.
            Assert.Equal("ITEM_NO:DataNotFd", Refusal(Model().Delete(Entity("A002", "PCS", "CTN"))));
        }

        [Fact]
        public void Search_GivesRowsWhosePkDataReadsBack()
        {
            // T and V pairs name a column and a value to search on, and Top caps the rows.
            XEventArgs args = new XEventArgs { Top = 5 };
            args.Data["T1"] = "UOMMKTM.ITEM_NO";
            args.Data["V1"] = "A00";
            args.Data["T2"] = "ITEM_NAME01";
            args.Data["V2"] = "u";
            args.Data["T3"] = "ZSECURITY_CODE1";
            args.Data["V3"] = "none";
            Wxf wxf = Model().Search(args, Entity("")).Wxf;
            VContexts row = Assert.Single(wxf.Rows);
            Assert.Equal("Nut", row["ITEM_NAME01"]);
            // PK_DATA is split as it is built: '|' between pairs, '=' inside a pair, and base64
            // values.
            Spliter pk = new Spliter(row["PK_DATA"]) { Separator = '|', Separatorb = '=', DecodeBase64 = true };
            pk.Split();
            Assert.Equal(new[] { "A002", "PCS", "CTN" }, new[] { pk["ITEM_NO"], pk["UOM_CODE"], pk["MK_UOM_CODE"] });
        }

        [Fact]
        public void DocumentRights_RefuseEachAction()
        {
            // With no document rights, every job is refused under the screen's code rather than a
            // field's name.
            Db.Exec("DELETE FROM ZZDOCSRIGHT");
            UID02130AM model = Model();
            UID02130AE record = Entity("A001", "PCS", "BOX", 1);
            Assert.Equal("UID02130A:NotAccessRight", Refusal(Retrieve(model, "FIRST")));
            Assert.Equal("UID02130A:NotAccessRight", Refusal(model.Search(new XEventArgs(), Entity(""))));
            Assert.Equal("UID02130A:NotAddnewRight", Refusal(model.AddNew(Entity("A002", "PCS", "BOX", 1))));
            Assert.Equal("UID02130A:NotUpdateRight", Refusal(model.Update(record)));
            Assert.Equal("UID02130A:NotDeleteRight", Refusal(model.Delete(Entity("A001", "PCS", "BOX"))));
        }

        [Fact]
        public void RowSecurity_HidesOtherCodesAndRefusesRowsAboveTheRight()
        {
            // BOB gets ADMIN's document rights, a UOMMKTM data right of code US at level 10, and
            // A002's row right is raised to 20.
            Db.Exec("INSERT INTO ZZDOCSRIGHT SELECT UID_CODE, 'BOB', RIGHT_CODE FROM ZZDOCSRIGHT WHERE LOGON_ID = 'ADMIN';"
                + "INSERT INTO ZZDATARIGHT (LOGON_ID, TABLE_NAME, SECURITY_CODE1, SECURITY_RIGHT) VALUES ('BOB', 'UOMMKTM', 'US', 10);"
                + "UPDATE UOMMKTM SET ZSECURITY_RIGHT = 20 WHERE ITEM_NO = 'A002'");
            UID02130AM model = Model("BOB");
            UID02130AE first = Retrieve(model, "FIRST");
            // BOB's browse starts at A002 and ends there, and updating or deleting it reports
            // DataNotFd.
            Assert.Equal(new[] { "A002", "20" }, new[] { first.ITEM_NO, first.USECURITY_RIGHT.ToString() });
            Assert.Equal("ITEM_NO:DataEOF", Refusal(Retrieve(model, "NEXT", Entity("A002"))));
            Assert.Equal("ITEM_NO:DataNotFd", Refusal(model.Update(Entity("A002", "PCS", "CTN", 3))));
            Assert.Equal("ITEM_NO:DataNotFd", Refusal(model.Delete(Entity("A002", "PCS", "CTN"))));
            model.Trans.Close();
            // ADMIN still starts at A001, so the new rights bind only BOB.
            Assert.Equal("A001", Retrieve(Model(), "FIRST").ITEM_NO);
        }
    }
}
