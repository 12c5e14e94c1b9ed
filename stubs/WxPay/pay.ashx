<%-- Stand-in for WeChat Pay's merchant API: the buyer's side. POST pay.ashx?out_trade_no=... pays an order (as the buyer confirming on the phone). --%>
<%@ WebHandler Language="C#" Class="WxPay.Gateway" %>
