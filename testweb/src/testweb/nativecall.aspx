<%@ Page Language="C#" Inherits="testweb.nativecall" %>
