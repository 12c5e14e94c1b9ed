/*
 * On load, the page sends one refund request with fixed test values through a SelriToV2 instance
 * and discards the reply. It also holds static helpers that convert between objects, JSON and XML.
 * ObjToXml goes object → JSON with JavaScriptSerializer → XML under a root element with Json.NET.
 * XmlToObj reverses that path and removes the root element before deserialising.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Text;
using SelriTo;

namespace testweb
{
    public partial class WebForm2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //退款
            SelriToV2 tt = new SelriToV2();

            // The header and parameters are hard-coded constants, except CRC, which takes the
            // current time on each load.
            RefundRequest refundrequest = new RefundRequest()
            {
                Header = new RequestHeader
                {
                    MallID = "01",
                    CashierNO = "TT",
                    StoreCode = "10301",
                    BSStoreCode = "10301",
                    TillID = "01",
                    Type = "WX",
                    CRC = DateTime.Now.ToString("yyyyMMddHHmmss"),
                    TXDate = "20140101011002",
                    TerminalType = "0",
                    SellerID = "",
                },

                RequestParam = new refund_param
                {
                    OutID = "",
                    //交易单号必填,微信测试机器不能输入最后4位以外的数字
                    TradeNO = "1006560640201501200010605683",
                    RefundAmount = "1",
                    //交易时间必须正确。
                    OriginalTXDate = "20150120",
                    ExtParam = "{'OriginalFee':'1'}",
                },
            };


                // Runs on every load of the page, postbacks included; the response is not used.
                RefundResponse rrequestParam = tt.Refund(refundrequest);
        }


        public static T JsonToObj<T>(string json)
        {
            JavaScriptSerializer jsonSerialize = new JavaScriptSerializer();
            T obj = jsonSerialize.Deserialize<T>(json);
            return obj;
        }

        public static string ObjToJson(object obj)
        {
            StringBuilder json = new StringBuilder();
            JavaScriptSerializer jsonSerialize = new JavaScriptSerializer();
            jsonSerialize.Serialize(obj, json);
            return json.ToString();
        }

        public static string ObjToXml<T>(T obj) where T : class
        {
            string json = ObjToJson(obj);
            return JsonToXml(json);
        }

        public static T XmlToObj<T>(string xml)
        {
            string json = XmlToJson(xml);
            return JsonToObj<T>(json);
        }

        public static string XmlToJson(string xml)
        {
            XmlDocument xmldocument = new XmlDocument();
            xmldocument.LoadXml(xml);
            // Json.NET writes the root element as the single top-level property:
            // <root><a>1</a></root> becomes {"root":{"a":"1"}}.
            string jsoninfo = JsonConvert.SerializeXmlNode(xmldocument.DocumentElement);

            Dictionary<string, object> dict = JsonToObj<dynamic>(jsoninfo);
            // Takes the value of that only key, giving {"a":"1"}, so the root element name is
            // dropped. This matches ObjToXml, which adds such an element.
            return ObjToJson(dict[dict.Keys.FirstOrDefault()]);
        }

        public static string JsonToXml(string json, string root = "root")
        {
            // The JSON object's properties become child elements of a new element named by root.
            XmlDocument xmldocument = JsonConvert.DeserializeXmlNode(json, root);
            return xmldocument.InnerXml;
        }
    }
}
