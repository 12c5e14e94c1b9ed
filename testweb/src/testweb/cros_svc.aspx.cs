/*
 * An HTTP endpoint that reads a JSON string from the "request" form field and picks a payment
 * operation by the "method" query parameter. It deserialises the JSON into that operation's
 * request type, calls the matching static PaymentSvc_V2 method and writes the response object back
 * as JSON text. ProcessRequest is overridden without calling the base, so the normal page
 * lifecycle, Page_Load included, does not run. Every reply carries Access-Control-Allow-Origin: *,
 * so browser pages from any origin can read it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelriTo;
using System.Web.Script.Serialization;
using System.Text;
using System.Data.SqlClient;

namespace testweb
{
    public partial class cros_svc : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// A missing request field, or a method that is absent or unknown, yields an empty body.
        /// Exceptions from deserialisation or the payment calls are not caught here.
        /// </summary>
        public override void ProcessRequest(HttpContext context)
        {
            string request = "";
            string method = "";
            string rs = "";

            if (context.Request.Form["request"] == null)
            {
                rs = "";
            }
            else
            {
                request = context.Request.Form["request"].ToString();
                
                if (context.Request.QueryString["method"] != null)
                {
                    method = context.Request.QueryString["method"].ToString();
                }

                switch (method)
                {
                    case "precreate"://预下单
                        rs = precreate(request);
                        break;
                    case "createandpay":
                        rs = createandpay(request);
                        break;
                    case "orderquery":
                        rs = orderquery(request);
                        break;
                    case "search":
                        rs = search(request);
                        break;
                    case "refund":
                        rs = refund(request);
                        break;
                    case "refundquery":
                        rs = refundquery(request);
                        break;
                    case "test":
                        // Returns the current time as a JSON string literal in yyyyMMddHHmmss
                        // form, quotes included.
                        rs = ObjToJson(DateTime.Now.ToString("yyyyMMddHHmmss"));
                        break;
                }

            }

            context.Response.AddHeader("Access-Control-Allow-Origin", "*");
            context.Response.ContentType = "text/plain";
            context.Response.Write(rs);
        }


        //预下单
        public string precreate(string request)
        {
            PrecreateRequest requ = JsonToObj<PrecreateRequest>(request);

            PrecreateResponse requestParam = PaymentSvc_V2.precreate(requ);

            return ObjToJson(requestParam);
        }

        //刷卡支付
        public string createandpay(string request)
        {
            CreateAndPayRequest requestParam = JsonToObj<CreateAndPayRequest>(request);
            CreateAndPayResponse requ = PaymentSvc_V2.createandpay(requestParam);

            return ObjToJson(requ);
        }


        //订单查询
        public string orderquery(string request)
        {
            OrderQueryRequest param = JsonToObj<OrderQueryRequest>(request);

            OrderQueryResponse requestParam = PaymentSvc_V2.orderquery(param);
            return ObjToJson(requestParam);

        }


        //查询订单详细
        public string search(string request)
        {
            SearchRequest param = JsonToObj<SearchRequest>(request);

            SearchResponse requestParam = PaymentSvc_V2.search(param);
            return ObjToJson(requestParam);
        }

//退款
        public string refund(string request)
        {
            RefundRequest param = JsonToObj<RefundRequest>(request);

            RefundResponse requestParam = PaymentSvc_V2.refund(param);
            return ObjToJson(requestParam);
        }


        //退款查询
        public string refundquery(string request)
        {
            RefundQueryRequest param = JsonToObj<RefundQueryRequest>(request);

            // The refund query result is typed as RefundResponse and serialised as that type.
            RefundResponse requestParam = PaymentSvc_V2.refundquery(param);
            return ObjToJson(requestParam);

        }



        /// <summary>
        /// JavaScriptSerializer maps JSON properties to public properties by name and ignores names
        /// it does not recognise. Malformed JSON throws.
        /// </summary>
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

            return json.ToString().Replace(@"\u0026", "&");
        }



    }
}
