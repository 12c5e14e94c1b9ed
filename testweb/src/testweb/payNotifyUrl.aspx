<%@ Page Language="C#" Inherits="testweb.payNotifyUrl" %>
