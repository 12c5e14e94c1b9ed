<%-- Stand-in for the FY (JalmeLin) payment server's SOAP web service: mPay and CheckPayResult, see JalmeLin.cs. --%>
<%@ WebService Language="C#" Class="Channels.JalmeLin" %>
