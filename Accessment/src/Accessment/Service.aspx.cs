/*
 * Serves one HTTP endpoint: the operation is chosen by the method query-string value, and its JSON
 * argument arrives in the request form field. ProcessRequest dispatches most methods to a wrapper,
 * and each wrapper creates a helper object and passes one of its methods, plus the request, to
 * BaseResult. BaseResult runs the call, turns any exception into error code 100 with its message,
 * and serializes a resp_header plus result envelope. The text is written as plain text with a
 * wildcard CORS header, and it is empty when no form field is sent.
 */
using System;
using System.Web;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Text;
using SYSBase.Model;

namespace Accessment
{
	public partial class Service : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Because base.ProcessRequest is not called, the page lifecycle and Page_Load do not run,
		/// so the response is built entirely here.
		/// </summary>
		public override void ProcessRequest(HttpContext context)
		{
			var testObj = new LoginParam() { usercode = "ggg", pwd = "jjj" };
			var testObj2 = new LoginParam() { usercode = "lll", pwd = "mmm" };
			var testList = new List<LoginParam>();
			testList.Add(testObj);
			testList.Add(testObj2);
			dynamic dy = new { id = "123", name = "xiaoming", add = "guangzhou", list = testList };

			string s = Transform.ObjectToJsonString(dy);

			var s2 = Transform.JsonToObject<dynamic>(s);

			List<LoginParam> list = Transform.JsonToList<LoginParam>(s2.list);

			string id = s2.id;
			string usercode = s2.list[0].usercode;


			String request = "";
			String method = "";
			String responseJson = "";


			// The request form field is required: without it no method runs and an empty body is
			// returned, even if a method is given.
			if(context.Request.Form["request"] != null)
			{
				request = context.Request.Form["request"].ToString();
				// A missing method value leaves method empty, which matches no case below, so
				// responseJson stays empty.
				if(context.Request.QueryString["method"] != null)
				{
					method = context.Request.QueryString["method"].ToString();
				}


				// Names match case-sensitively, and an unknown name falls through, leaving an
				// empty response.
				switch(method)
				{
					case "Login" : responseJson = Login(request);
						break;
					case "GetFloor" : responseJson = GetFloor(request);
						break;
					case "GetStore" : responseJson = GetStore(request);
						break;
					case "GetManagementType" : responseJson = GetManagementType(request);
						break;
					case "GetManagementItem" : responseJson = GetManagementItem(request);
						break;
					case "GetStoreAccess" : responseJson = GetStoreAccess(request);
						break;
					case "GetAccessDetail" : responseJson = GetAccessDetail(request);
						break;
					case "StoreAccessCreate" : responseJson = StoreAccessCreate(request);
						break;
					case "AccessDetailCreate" : responseJson = AccessDetailCreate(request);
						break;
					case "AccessDetailUpdate" : responseJson = AccessDetailUpdate(request);
						break;
					case "EventCreate" : responseJson = EventCreate(request);
						break;
					// test ignores request and returns the current local time as a 14-digit
					// yyyyMMddHHmmss JSON string, without the BaseResult envelope.
					case "test" : responseJson = ObjToJson(DateTime.Now.ToString("yyyyMMddHHmmss"));
						break;
					case "GetAccessDetailByKey" : responseJson = GetAccessDetailByKey(request);
						break;
					case "GetItemOption" : responseJson = GetItemOption(request);
						break;
					case "GetAccessment" : responseJson = GetAccessment(request);
						break;
				}
			}
			else
			{
				responseJson = "";
			}

			// The wildcard origin lets browser pages from any origin read the response, and the
			// content type stays text/plain even though the body is JSON.
			context.Response.AddHeader("Access-Control-Allow-Origin", "*");
			context.Response.ContentType = "text/plain";
			context.Response.Write(responseJson);
		}

		/// <summary>
		/// Only Login parses the request into a typed object itself, while the other wrappers hand
		/// the raw JSON string to their helper.
		/// </summary>
		public String Login(String request)
		{
			LoginParam PARAM = Transform.JsonToObject<LoginParam>(request);

			Struct_HP HP = new Struct_HP();
			return BaseResult<LoginParam, UserInfo>(HP.Login, PARAM);

		}

		public String GetFloor(String request)
		{
			Struct_HP HP = new Struct_HP();
			return BaseResult<String, List<EB_FLOOR>>(HP.GetFloor, request);
		}

		public String GetStore(String request)
		{
			Struct_HP HP = new Struct_HP();
			return BaseResult<String, List<EB_STORE>>(HP.GetStore, request);
		}

		public String GetManagementType(String request)
		{
			Management_HP HP = new Management_HP();
			return BaseResult<String, List<EB_MANAGEMENT_TYPE>>(HP.GetManagementType, request);
		}

		public String EventCreate(String request)
		{
			Event_HP HP = new Event_HP();
			return BaseResult<String, bool>(HP.EventCreate, request);
		}

		public String StoreAccessCreate(String request)
		{
			Accessment_HP HP = new Accessment_HP();
			return BaseResult<String, bool>(HP.StoreAccessCreate, request);
		}

		public String AccessDetailCreate(String request)
		{
			Accessment_HP HP = new Accessment_HP();
			return BaseResult<String, bool>(HP.AccessDetailCreate, request);
		}

		public String AccessDetailUpdate(String request)
		{
			Accessment_HP HP = new Accessment_HP();
			return BaseResult<String, bool>(HP.AccessDetailUpdate, request);
		}

		public String GetManagementItem(String request)
		{
			Management_HP HP = new Management_HP();
			return BaseResult<String, List<EB_MANAGEMENT_ITEM>>(HP.GetManagementItem, request);
		}

		public String GetStoreAccess(String request)
		{
			Accessment_HP HP = new Accessment_HP();
			return BaseResult<String, List<EB_STORE_ACCESS_EXT>>(HP.GetStoreAccess, request);
		}

		public String GetAccessDetail(String request)
		{
			Accessment_HP HP = new Accessment_HP();
			return BaseResult<String, List<EB_STORE_ACCESS_DETAIL>>(HP.GetAccessDetail, request);
		}

		public String GetAccessDetailByKey(String request)
		{
			Accessment_HP HP = new Accessment_HP();
			return BaseResult<String, List<EB_STORE_ACCESS_DETAIL>>(HP.GetAccessDetailByKey, request);
		}

		public String GetItemOption(String request)
		{
			Accessment_HP HP = new Accessment_HP();
			// The result type is Object, so whatever shape GetComboManagenentItem returns is
			// serialized as it is.
			return BaseResult<String, Object>(HP.GetComboManagenentItem, request);
		}

		public String GetAccessment(String request)
		{
			Accessment_HP HP = new Accessment_HP();
			return BaseResult<String, List<EB_ACCESSMENT>>(HP.GetAccessment, request);
		}

		/// <summary>
		/// T is the argument type handed to F and X is F's return type, and success and failure
		/// both produce the same two-key envelope.
		/// </summary>
		public String BaseResult<T, X>(Func<T, X> F, T request)
		{
			var respHeader = new ResponseHeader()
			{
				ErrorCode = "0",
				ErrorMsg = "",
			};

			// When F throws, result keeps default(X), which is null for lists and Object and false
			// for bool.
			var result = default(X);

			try
			{
				result = F(request);
			}
			catch(Exception e)
			{
				// Any exception from F becomes code 100, and its message is sent to the client as
				// ErrorMsg.
				respHeader.ErrorCode = "100";
				respHeader.ErrorMsg = e.Message;
			}

			// The anonymous type takes its property name from the local, so the JSON keys are
			// resp_header and result.
			dynamic rtn = new { resp_header = respHeader, result };
			return Transform.JsonToString(Transform.ObjectToJson(rtn));
		}

		public class dytest
		{
			public string id { get; set; }
			public DateTime date { get; set; }
		}

		/// <summary>
		/// Deserializes with JavaScriptSerializer directly rather than through Transform.
		/// </summary>
		public static T JsonToObj<T>(String json)
		{
			JavaScriptSerializer Serializer = new JavaScriptSerializer();
			var cat = Serializer.Deserialize<T>(json);
			return cat;
		}

		public static String ObjToJson(object obj)
		{
			StringBuilder objStr = new StringBuilder();
			JavaScriptSerializer Serializer = new JavaScriptSerializer();
			Serializer.Serialize(obj, objStr);
			return objStr.ToString().Replace("\\u0026", "&");
		}
	}
}
