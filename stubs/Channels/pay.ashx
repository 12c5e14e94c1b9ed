<%-- Stand-in for the payment channels' servers: the buyer's side. pay.ashx?channel=<name>&order=<number> pays that order. --%>
<%@ WebHandler Language="C#" Class="Channels.Host" %>
