/*
 * Checks Transform's JSON helpers: a string number read into a decimal, a list read back, an
 * anonymous object written and parsed again, and a read into dynamic.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.TransformPart
{
    public class TransformTests
    {
        public class Item
        {
            public string NAME { get; set; }
            public decimal SCORE { get; set; }
        }

        [Fact]
        public void JsonConversionsThatTheAssessmentUsesRoundTrip()
        {
            // SCORE arrives as the string "4.5" and must still bind to the decimal 4.5.
            Item one = Transform.JsonToObject<Item>("{\"NAME\":\"店\",\"SCORE\":\"4.5\"}");
            Assert.Equal("店", one.NAME);
            Assert.Equal(4.5m, one.SCORE);

            List<Item> many = Transform.JsonToList<Item>("[{\"NAME\":\"a\",\"SCORE\":1},{\"NAME\":\"b\",\"SCORE\":2}]");
            Assert.Equal(new[] { "a", "b" }, many.ConvertAll(i => i.NAME).ToArray());

            // ObjectToJson followed by JsonToString must give text that JObject can parse, with
            // the nested property names kept as written.
            string text = Transform.JsonToString(Transform.ObjectToJson(new { resp_header = new { ErrorCode = "00" }, result = many }));
            JObject back = JObject.Parse(text);
            Assert.Equal("00", (string)back["resp_header"]["ErrorCode"]);
            Assert.Equal(2m, (decimal)back["result"][1]["SCORE"]);

            // With dynamic, method is resolved by name at run time.
            dynamic d = Transform.JsonToObject<dynamic>("{\"method\":\"Login\"}");
            Assert.Equal("Login", (string)d.method);
        }
    }
}
