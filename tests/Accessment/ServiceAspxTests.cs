/*
 * Integration tests that post a form to Accessment/Service.aspx and parse the JSON reply. The
 * operation name goes in the query string and its JSON or plain-text payload in one request field.
 * Raw does the post, and Call and Error assert the resp_header ErrorCode: 0 hands back result, 100
 * hands back the error message. Ids reduces a row list to a sorted array of one column, so checks
 * ignore row order. Most tests read seeded floors, stores, items and answers, and a few write rows
 * through the same page.
 */
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Accessment
{
    // Accessment/Service.aspx as its client calls it: POST ?method=X with the form field request.
    public class ServiceAspxTests
    {
        /// <summary>
        /// Returns the body as text without parsing, which the last test needs for the test and
        /// unknown-method replies.
        /// </summary>
        static string Raw(string method, string request)
        {
            return Web.PostForm(Web.Accessment + "Accessment/Service.aspx?method=" + method, new NameValueCollection { { "request", request } });
        }

        static JToken Call(string method, string request)
        {
            JObject answer = JObject.Parse(Raw(method, request));
            // Asserting the code here makes a failed call stop on the code mismatch instead of on
            // a null result further on.
            Assert.Equal("0", (string)answer["resp_header"]["ErrorCode"]);
            return answer["result"];
        }

        static string Error(string method, string request)
        {
            JObject answer = JObject.Parse(Raw(method, request));
            Assert.Equal("100", (string)answer["resp_header"]["ErrorCode"]);
            return (string)answer["resp_header"]["ErrorMsg"];
        }

        static string[] Ids(JToken rows, string key)
        {
            // Example: rows whose key values are I02 then I01 come back as [I01, I02]; a row
            // lacking the key yields null, which sorts first.
            return rows.Select(r => (string)r[key]).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void Login()
        {
            Assert.Equal("admin", (string)Call("Login", "{\"usercode\":\"admin\",\"pwd\":\"admin123\"}")["StrUserCode"]);
            Assert.Equal("用户名或密码不正确", Error("Login", "{\"usercode\":\"admin\",\"pwd\":\"wrong\"}"));
        }

        // The seed's floors and stores are asserted in MainServiceTests; here the page answers them as its client reads them.
        [Fact]
        public void GetFloorCarriesTheStoresThatGetStoreAnswers()
        {
            JToken f2 = Call("GetFloor", "x").Single(f => (string)f["EB_FLOOR_ID"] == "F2");
            Assert.NotEmpty(f2["l_store"]);
            // Both sides are sorted, so the floor's nested l_store must hold exactly the store ids
            // GetStore returns for F2, in any order.
            Assert.Equal(Ids(f2["l_store"], "EB_STORE_ID"), Ids(Call("GetStore", "F2"), "EB_STORE_ID"));
        }

        [Fact]
        public void GetManagementType()
        {
            Assert.Equal(new[] { "T01", "T02" }, Ids(Call("GetManagementType", "IND01"), "EB_TYPE_ID"));
        }

        [Fact]
        public void GetManagementItemCarriesItsOptions()
        {
            JToken items = Call("GetManagementItem", "T01");
            Assert.Equal(new[] { "I01", "I02" }, Ids(items, "EB_ITEM_ID"));
            Assert.Equal(new[] { "O01", "O02", "O03" }, Ids(items.First(i => (string)i["EB_ITEM_ID"] == "I01")["l_option"], "EB_OPTION_ID"));
        }

        [Fact]
        public void GetStoreAccess()
        {
            JToken row = Call("GetStoreAccess", "20240601").Single(r => (string)r["EB_STORE_ID"] == "S201");
            Assert.Equal(99m, (decimal)row["EB_TOTAL"]);
        }

        [Fact]
        public void GetAccessDetailAndByKey()
        {
            // The first call must return four detail rows for S101 under that access id; the
            // second narrows the same pair to item I02 and must yield exactly one row.
            Assert.Equal(4, Call("GetAccessDetail", "{\"EB_ACCESS_ID\":\"20240601\",\"EB_STORE_ID\":\"S101\"}").Count());
            JToken one = Call("GetAccessDetailByKey", "{\"EB_ACCESS_ID\":\"20240601\",\"EB_STORE_ID\":\"S101\",\"EB_ITEM_ID\":\"I02\"}").Single();
            Assert.Equal("O05", (string)one["EB_OPTION_ID"]);
        }

        [Fact]
        public void StoreAccessCreateAddsNegativeScoresToAHundredOnceEveryItemIsAnswered()
        {
            // The first request must be refused with the expected message before the request for
            // the other access id is accepted; the total is then read back through GetStoreAccess
            // rather than taken from the create reply.
            Assert.Equal("当日未完成所有巡检项目！", Error("StoreAccessCreate", "{\"EB_ACCESS_ID\":\"20240602\",\"EB_STORE_ID\":\"S101\"}"));
            Assert.True((bool)Call("StoreAccessCreate", "{\"EB_ACCESS_ID\":\"20240601\",\"EB_STORE_ID\":\"S101\"}"));
            JToken row = Call("GetStoreAccess", "20240601").Single(r => (string)r["EB_STORE_ID"] == "S101");
            Assert.Equal(94.5m, (decimal)row["EB_TOTAL"]);
        }

        [Fact]
        public void AccessDetailCreate()
        {
            // The payload is a JSON array, so one call may create several rows; Single below
            // requires exactly this one row for S102.
            Assert.True((bool)Call("AccessDetailCreate", "[{\"EB_ACCESS_ID\":\"20240603\",\"EB_STORE_ID\":\"S102\",\"EB_ITEM_ID\":\"I05\",\"EB_OPTION_ID\":\"O08\"}]"));
            Assert.Equal("O08", (string)Call("GetAccessDetail", "{\"EB_ACCESS_ID\":\"20240603\",\"EB_STORE_ID\":\"S102\"}").Single()["EB_OPTION_ID"]);
        }

        [Fact]
        public void AccessDetailUpdateRefusesAStaleRow()
        {
            string update = "[{\"EB_ACCESS_ID\":\"20240601\",\"EB_STORE_ID\":\"S201\",\"EB_ITEM_ID\":\"I05\",\"EB_OPTION_ID\":\"O08\",\"EB_LASTMODIFY_DATETIME\":\"2024-06-01T11:00:00\"}]";
            // The same payload, with its fixed EB_LASTMODIFY_DATETIME, is sent twice: the first
            // call must succeed and change the option, the second must be refused with a message
            // containing the given fragment.
            Assert.True((bool)Call("AccessDetailUpdate", update));
            Assert.Equal("O08", (string)Call("GetAccessDetailByKey", "{\"EB_ACCESS_ID\":\"20240601\",\"EB_STORE_ID\":\"S201\",\"EB_ITEM_ID\":\"I05\"}").Single()["EB_OPTION_ID"]);
            Assert.Contains("已在其它地方更新", Error("AccessDetailUpdate", update));
        }

        [Fact]
        public void EventCreateStoresThePicture()
        {
            const string png = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==";
            Assert.True((bool)Call("EventCreate", "{\"EB_EVENT_ID\":\"E900\",\"EB_DESC\":\"门口有杂物\",\"EB_PIC\":\"" + png + "\"}"));
            using (var client = new System.Net.WebClient())
            {
                // Only the leading eight bytes are compared, so the check holds whenever the
                // stored file starts like the decoded upload.
                byte[] stored = client.DownloadData(Web.Accessment + "EventPic/E900.jpg");
                Assert.Equal(System.Convert.FromBase64String(png).Take(8), stored.Take(8));
            }
        }

        [Fact]
        public void GetItemOptionGroupsTheDaysAnswersUnderTheirItems()
        {
            JToken items = Call("GetItemOption", "{\"EB_TYPE_ID\":\"T01\",\"EB_ACCESS_ID\":\"20240601\",\"EB_STORE_ID\":\"S101\"}")["l_item"];
            Assert.Equal(new[] { "I01", "I02" }, Ids(items, "EB_ITEM_ID"));
        }

        [Fact]
        public void GetAccessment()
        {
            Assert.Equal("2024-06-01巡检", (string)Call("GetAccessment", "20240601").Single()["EB_DESC"]);
        }

        [Fact]
        public void TestAnswersTheServerTimeAndAnUnknownMethodNothing()
        {
            // The reply to test, trimmed, must be a JSON string of exactly fourteen digits; an
            // unknown method is answered with an empty body, not an error envelope.
            Assert.Matches("^\"\\d{14}\"$", Raw("test", "x").Trim());
            Assert.Equal("", Raw("NoSuchMethod", "x"));
        }
    }
}
