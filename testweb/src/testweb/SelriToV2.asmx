<%@ WebService Language="C#" Class="testweb.SelriToV2" %>
