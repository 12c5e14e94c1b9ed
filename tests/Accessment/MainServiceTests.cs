/*
 * Drives the Accessment MainService contract end to end by building each operation's body as an
 * XML string, sending it through Soap.Call and reading the reply elements back. Accessment models
 * are written and read by the escaped backing-field element names that Fields and Field produce,
 * while Model types (m:) use plain member names. Tests that write take fresh keys from Key or
 * NewAccessment so runs do not meet each other's rows, and each of them deletes what it made
 * before ending. The read-only tests expect fixed rows to exist already: TypeInfo rows T01 to T03
 * under IND01 and IND02, floors F1 and F2 with stores S101, S102 and S201.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests.Accessment
{
    // Accessment/MainService.svc (contract IService_Svc) through SOAP envelopes over HTTP.
    // The Accessment models are [Serializable], so their fields travel as auto-property backing fields.
    public class MainServiceTests
    {
        /// <summary>
        /// Prefixes used by every object element: a, c and m for the three data-contract
        /// namespaces, i for nil and type attributes, x so a value can be typed x:string.
        /// </summary>
        const string Ns = "xmlns:a=\"http://schemas.datacontract.org/2004/07/Accessment\" xmlns:c=\"http://schemas.datacontract.org/2004/07/Common\" "
            + "xmlns:m=\"http://schemas.datacontract.org/2004/07/Model\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:x=\"http://www.w3.org/2001/XMLSchema\"";

        static XElement Call(string op, string body = "")
        {
            return Soap.Call("Accessment/MainService.svc", "IService_Svc", op, body);
        }

        /// <summary>
        /// Fails the test unless the call throws SoapFaultException, and hands back that fault's
        /// message for the caller to check.
        /// </summary>
        static string Fault(string op, string body)
        {
            return Assert.Throws<SoapFaultException>(() => Call(op, body)).Message;
        }

        /// <summary>
        /// Gives "M7" plus 12 hex characters of a new GUID, 14 characters in all, so each test's
        /// rows are its own.
        /// </summary>
        static string Key()
        {
            return "M7" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        // Fields of an Accessment model in the order given (alphabetical, as the contract sends them); a value is put in as XML.
        static string Fields(params object[] fields)
        {
            string xml = "";
            for (int i = 0; i < fields.Length; i += 2)
            {
                // _x003C_ and _x003E_ are the XML-name escapes of '<' and '>', so EB_DESC becomes
                // a:_x003C_EB_DESC_x003E_k__BackingField, the serialized name of that property's
                // backing field.
                string tag = "a:_x003C_" + fields[i] + "_x003E_k__BackingField";
                // A null value gives an element with i:nil="true"; an odd count of arguments
                // throws at fields[i + 1].
                xml += fields[i + 1] == null ? "<" + tag + " i:nil=\"true\"/>" : "<" + tag + ">" + fields[i + 1] + "</" + tag + ">";
            }
            return xml;
        }

        static string Obj(string name, params object[] fields)
        {
            return "<" + name + " " + Ns + ">" + Fields(fields) + "</" + name + ">";
        }

        static string Field(XElement model, string name)
        {
            // First throws when the model lacks the field; a nil field gives an empty string.
            return model.Elements().First(e => e.Name.LocalName == "_x003C_" + name + "_x003E_k__BackingField").Value;
        }

        static List<XElement> Items(XElement response)
        {
            return Soap.Result(response).Elements().ToList();
        }

        static XElement Accessment(string id)
        {
            // SingleOrDefault gives null when the key has no row, which the delete test relies on,
            // and throws when there is more than one.
            return Items(Call("GetAccessment", "<EB_ACCESS_ID>" + id + "</EB_ACCESS_ID>")).SingleOrDefault();
        }

        static string AccessmentObj(XElement ac, string desc, string lastModify)
        {
            // Date, id and create date are copied from the model as read, and lastModify is passed
            // through, so the call carries the stamp the service last gave.
            return Obj("obj", "EB_ACCESS_DATE", Field(ac, "EB_ACCESS_DATE"), "EB_ACCESS_ID", Field(ac, "EB_ACCESS_ID"),
                "EB_CREATE_DATE", Field(ac, "EB_CREATE_DATE"), "EB_DESC", desc, "EB_LASTMODIFY_DATETIME", lastModify);
        }

        // SetAccessment on a day of its own; returns the key (yyyyMMdd).
        static string NewAccessment()
        {
            // A random day among 300000 after 2100-01-01, about 821 years, so runs hardly ever
            // pick the same day; the seed comes from a GUID hash so two calls in one tick do not
            // share a sequence.
            DateTime day = new DateTime(2100, 1, 1).AddDays(new Random(Guid.NewGuid().GetHashCode()).Next(300000));
            // The day goes in as one yyyy-MM-dd string of a string array, while the key returned
            // is yyyyMMdd, the form the test compares with EB_ACCESS_DATE.
            Call("SetAccessment", "<datestrs " + Ns + "><b:string xmlns:b=\"" + Soap.Arrays + "\">" + day.ToString("yyyy-MM-dd") + "</b:string></datestrs>");
            return day.ToString("yyyyMMdd");
        }

        // Query with one Equal condition; returns the rows of the result table.
        static List<XElement> Query(string model, string field, string value, string paging = "")
        {
            // The value is typed x:string whatever the field, and paging is appended raw after
            // Condition for callers that need it.
            XElement answer = Soap.Result(Call("Query", "<Model>" + model + "</Model><Condition " + Ns + "><c:MemoryCondition><c:Field>" + field
                + "</c:Field><c:Operator>Equal</c:Operator><c:value i:type=\"x:string\">" + value + "</c:value></c:MemoryCondition></Condition>" + paging));
            // An empty ErrorMsg is required; its text, when present, becomes the failure message.
            Assert.True(Soap.Find(answer, "ErrorMsg").IsEmpty, Soap.Find(answer, "ErrorMsg").Value);
            // The rows are the Data elements under each child of the diffgram, the DataSet's table
            // named Data.
            return Soap.Find(answer, "diffgram").Elements().SelectMany(d => d.Elements("Data")).ToList();
        }

        // Query TypeInfo with conditions given as field, operator, type and value (null: no value); returns the EB_TYPE_IDs found.
        static IEnumerable<string> Types(params string[] c)
        {
            string xml = "";
            // Conditions come in groups of four strings; a length that is not a multiple of four
            // throws at c[i + 1] to c[i + 3].
            for (int i = 0; i < c.Length; i += 4)
                xml += "<c:MemoryCondition><c:Field>" + c[i] + "</c:Field><c:Operator>" + c[i + 1] + "</c:Operator><c:Type>" + c[i + 2] + "</c:Type>"
                    + (c[i + 3] == null ? "<c:value i:nil=\"true\"/>" : "<c:value i:type=\"x:string\">" + c[i + 3] + "</c:value>") + "</c:MemoryCondition>";
            XElement answer = Soap.Result(Call("Query", "<Model>TypeInfo</Model><Condition " + Ns + ">" + xml + "</Condition>"));
            Assert.True(Soap.Find(answer, "ErrorMsg").IsEmpty, Soap.Find(answer, "ErrorMsg").Value);
            // Sorted so the assertions do not depend on the order the service returns rows in.
            return answer.Descendants("EB_TYPE_ID").Select(e => e.Value).OrderBy(s => s);
        }

        [Fact]
        public void DateInAndNotEqualAndStringIsNullConditionsKeepTheOtherFilters()
        {
            // An In on a datetime field takes its values as one comma-separated string; combined
            // with the industry Equal it must keep both IND01 rows, T01 and T02.
            Assert.Equal(new[] { "T01", "T02" }, Types("EB_INDUSTRY_ID", "Equal", "Mstring", "IND01", "EB_LASTMODIFY_DATETIME", "In", "Mdatetime", "2024-06-01 08:00:00,2024-06-02 08:00:00"));
            // NotEqual on a date-only value must still keep the industry filter, leaving only T03
            // of IND02.
            Assert.Equal(new[] { "T03" }, Types("EB_INDUSTRY_ID", "Equal", "Mstring", "IND02", "EB_LASTMODIFY_DATETIME", "NotEqual", "Mdatetime", "2024-05-31"));
            // IsNull is sent with a nil value; no IND02 row has a null shift, so nothing may come
            // back.
            Assert.Empty(Types("EB_INDUSTRY_ID", "Equal", "Mstring", "IND02", "EB_SHIFT_ID", "IsNull", "Mstring", null));
        }

        [Fact]
        public void QueryFiltersSortsAndPages()
        {
            // Page size 1, page 1, sorted by type id descending over the two IND01 rows.
            XElement answer = Soap.Result(Call("Query", "<Model>TypeInfo</Model><Condition " + Ns + "><c:MemoryCondition><c:Field>EB_INDUSTRY_ID</c:Field><c:Operator>Equal</c:Operator>"
                + "<c:value i:type=\"x:string\">IND01</c:value></c:MemoryCondition></Condition><pagesize>1</pagesize><pageno>1</pageno><isPager>true</isPager>"
                + "<sp " + Ns + "><c:Field>EB_TYPE_ID</c:Field><c:SortDirection>DESC</c:SortDirection></sp>"));
            // recordcount counts all matches, not the page: 2 rows.
            Assert.Equal("2", Soap.Find(answer, "recordcount").Value);
            // Two rows at one per page give 2 pages.
            Assert.Equal("2", Soap.Find(answer, "pagecount").Value);
            // Descending order puts T02 ahead of T01, so the first page holds only T02.
            Assert.Equal(new[] { "T02" }, answer.Descendants("EB_TYPE_ID").Select(e => e.Value));
        }

        [Fact]
        public void PickupSaveReplacesAndPickupDeleteRemoves()
        {
            string id = Key();
            // Model types use plain m: member names, not the backing-field form of Fields.
            string obj = "<obj " + Ns + "><m:EB_ID>" + id + "</m:EB_ID><m:EB_JSON>{}</m:EB_JSON><m:EB_MODULE>M7</m:EB_MODULE></obj>";
            Call("PickupSave", obj + "<details " + Ns + "><m:EB_CONDITION_DETAIL><m:EB_FIELD>EB_DESC</m:EB_FIELD><m:EB_ID>" + id + "a</m:EB_ID></m:EB_CONDITION_DETAIL></details>");
            // Saving the same id again must replace its details, not add to them.
            Assert.Equal("true", Soap.Result(Call("PickupSave", obj + "<details " + Ns + "><m:EB_CONDITION_DETAIL><m:EB_FIELD>EB_STORE_ID</m:EB_FIELD><m:EB_ID>" + id + "b</m:EB_ID></m:EB_CONDITION_DETAIL></details>")).Value);
            // Only the second save's detail, EB_STORE_ID, may be left.
            Assert.Equal(new[] { "EB_STORE_ID" }, Query("拾取器明细查询", "EB_CONDITION_ID", id).Select(r => (string)r.Element("EB_FIELD")));
            Assert.Single(Query("拾取器查询", "EB_ID", id));
            // One delete must remove both the pickup row and its details.
            Assert.Equal("true", Soap.Result(Call("PickupDelete", "<id>" + id + "</id>")).Value);
            Assert.Empty(Query("拾取器明细查询", "EB_CONDITION_ID", id));
            Assert.Empty(Query("拾取器查询", "EB_ID", id));
        }

        [Fact]
        public void MallEditCreatesAndDeletes()
        {
            string id = Key();
            // The mall id sits inside an XF_BSMALLID element of the object.
            string mall = "<obj " + Ns + "><m:XF_BSMALLID><m:XF_MALLID>" + id + "</m:XF_MALLID></m:XF_BSMALLID></obj>";
            Assert.Equal("true", Soap.Result(Call("MallEdit", mall + "<OperationType>Create</OperationType>")).Value);
            Assert.Single(Query("Mall", "XF_MALLID", id));
            Assert.Equal("true", Soap.Result(Call("MallEdit", mall + "<OperationType>Delete</OperationType>")).Value);
            Assert.Empty(Query("Mall", "XF_MALLID", id));
        }

        [Fact]
        public void AssessmentsAreSetChangedAndDeleted()
        {
            string id = NewAccessment();
            XElement ac = Accessment(id);
            // The service sets the create date to the current day, and the access date to the day
            // sent.
            Assert.Equal(DateTime.Today, DateTime.Parse(Field(ac, "EB_CREATE_DATE")).Date);
            Assert.Equal(id, DateTime.Parse(Field(ac, "EB_ACCESS_DATE")).ToString("yyyyMMdd"));
            Call("AccessmentAction", AccessmentObj(ac, "nocheck", Field(ac, "EB_LASTMODIFY_DATETIME")) + "<op>UpdateNoCheck</op>");
            // Read again so the Update below carries the stamp that UpdateNoCheck left.
            ac = Accessment(id);
            Assert.Equal("nocheck", Field(ac, "EB_DESC"));
            Call("AccessmentAction", AccessmentObj(ac, "checked", Field(ac, "EB_LASTMODIFY_DATETIME")) + "<op>Update</op>");
            Assert.Equal("checked", Field(Accessment(id), "EB_DESC"));
            Call("AccessmentAction", AccessmentObj(ac, "x", Field(ac, "EB_LASTMODIFY_DATETIME")) + "<op>Delete</op>");
            Assert.Null(Accessment(id));
        }

        [Fact]
        public void StructureListsFloorsStoresAndIndustries()
        {
            List<XElement> floors = Items(Call("GetFloor", "<text>x</text>"));
            Assert.Equal(new[] { "F1", "F2" }, floors.Select(f => Field(f, "EB_FLOOR_ID")).OrderBy(s => s));
            // Stores are nested inside each floor's model, so they are looked for at any depth
            // under F1.
            Assert.Equal(new[] { "S101", "S102" }, floors.First(f => Field(f, "EB_FLOOR_ID") == "F1").Descendants().Where(e => e.Name.LocalName == "_x003C_EB_STORE_ID_x003E_k__BackingField").Select(e => e.Value).OrderBy(s => s));
            Assert.Equal(new[] { "S201" }, Items(Call("GetStore", "<EB_FLOOR_ID>F2</EB_FLOOR_ID>")).Select(s => Field(s, "EB_STORE_ID")));
            Assert.Equal(new[] { "IND01", "IND02" }, Items(Call("GetIndustry")).Select(s => Field(s, "EB_INDUSTRY_ID")).OrderBy(s => s));
        }

        [Fact]
        public void ManagementTypesAreCreatedUpdatedAndDeleted()
        {
            string industry = Key(), type = Key();
            // Fields are given in alphabetical order, as the contract sends them, and the stamp is
            // nil on create.
            Call("ManagementTypeAction", Obj("obj", "EB_DESC", "type", "EB_INDUSTRY_ID", industry, "EB_LASTMODIFY_DATETIME", null, "EB_SHIFT_ID", "D", "EB_TYPE_ID", type) + "<op>Create</op>");
            XElement t = Items(Call("GetManagementType", "<EB_INDUSTRY_ID>" + industry + "</EB_INDUSTRY_ID>")).Single();
            Assert.Equal(type, Field(t, "EB_TYPE_ID"));
            // The update carries the stamp read back after the create.
            Call("ManagementTypeAction", Obj("obj", "EB_DESC", "changed", "EB_INDUSTRY_ID", industry, "EB_LASTMODIFY_DATETIME", Field(t, "EB_LASTMODIFY_DATETIME"), "EB_SHIFT_ID", "D", "EB_TYPE_ID", type) + "<op>Update</op>");
            Assert.Equal("changed", Field(Items(Call("GetManagementType", "<EB_INDUSTRY_ID>" + industry + "</EB_INDUSTRY_ID>")).Single(), "EB_DESC"));
            // Delete needs only the type id; every other field goes in nil.
            Call("ManagementTypeAction", Obj("obj", "EB_DESC", null, "EB_INDUSTRY_ID", null, "EB_LASTMODIFY_DATETIME", null, "EB_SHIFT_ID", null, "EB_TYPE_ID", type) + "<op>Delete</op>");
            Assert.Empty(Items(Call("GetManagementType", "<EB_INDUSTRY_ID>" + industry + "</EB_INDUSTRY_ID>")));
        }

        [Fact]
        public void ItemsAndOptions()
        {
            string type = Key(), item = Key(), option = Key();
            // This option, nested in the item on create, must not be stored: the item later lists
            // only the option made through ItemOptionAction.
            string options = "<a:XF_ITEMOPTION>" + Fields("EB_DESC", "ignored", "EB_ITEM_ID", item, "EB_OPTION_ID", "none", "EB_SCORE", "0",
                "EB_ACCESS_ID", null, "EB_STORE_ID", null, "EB_TEXT", null, "EB_TYPE_ID", null) + "</a:XF_ITEMOPTION>";
            Call("ManagementItemAction", Obj("obj", "EB_DESC", "item", "EB_ISTEXT", "0", "EB_ITEM_ID", item, "EB_TYPE_ID", type, "l_option", options) + "<op>Create</op>");
            // A negative score with a fraction checks that decimals survive the round trip.
            Call("ItemOptionAction", Obj("obj", "EB_DESC", "bad", "EB_ITEM_ID", item, "EB_OPTION_ID", option, "EB_SCORE", "-1.5") + "<op>Create</op>");
            // A nil l_option on update must leave the item's options in place, as the check of
            // option ids below shows.
            Call("ManagementItemAction", Obj("obj", "EB_DESC", "item2", "EB_ISTEXT", "1", "EB_ITEM_ID", item, "EB_TYPE_ID", type, "l_option", null) + "<op>UpdateNoCheck</op>");

            XElement it = Items(Call("GetManagementItem", "<EB_TYPE_ID>" + type + "</EB_TYPE_ID>")).Single();
            Assert.Equal("item2", Field(it, "EB_DESC"));
            Assert.Equal(new[] { option }, it.Descendants().Where(e => e.Name.LocalName == "_x003C_EB_OPTION_ID_x003E_k__BackingField").Select(e => e.Value));
            // Parsed with the invariant culture so the decimal point reads the same on any
            // machine.
            Assert.Equal(-1.5m, decimal.Parse(Field(Items(Call("GetOption", "<EB_ITEM_ID>" + item + "</EB_ITEM_ID>")).Single(), "EB_SCORE"), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("bad", Field(Items(Call("GetOptionByID", "<EB_OPTION_ID>" + option + "</EB_OPTION_ID>")).Single(), "EB_DESC"));

            // The option is deleted before its item, then both lists must be empty.
            Call("ItemOptionAction", Obj("obj", "EB_DESC", null, "EB_ITEM_ID", null, "EB_OPTION_ID", option, "EB_SCORE", "0") + "<op>Delete</op>");
            Call("ManagementItemAction", Obj("obj", "EB_DESC", null, "EB_ISTEXT", null, "EB_ITEM_ID", item, "EB_TYPE_ID", null, "l_option", null) + "<op>Delete</op>");
            Assert.Empty(Items(Call("GetOption", "<EB_ITEM_ID>" + item + "</EB_ITEM_ID>")));
            Assert.Empty(Items(Call("GetManagementItem", "<EB_TYPE_ID>" + type + "</EB_TYPE_ID>")));
        }

        [Fact]
        public void UpdateOfUnknownIdIsRefused()
        {
            string ac = Obj("obj", "EB_ACCESS_DATE", "2000-01-01T00:00:00", "EB_ACCESS_ID", Key(), "EB_CREATE_DATE", "2000-01-01T00:00:00", "EB_DESC", "x", "EB_LASTMODIFY_DATETIME", "2000-01-01T00:00:00");
            // An Update for an id never created must fault rather than insert a row.
            Assert.Contains("不存在", Fault("AccessmentAction", ac + "<op>Update</op>"));
        }
    }
}
