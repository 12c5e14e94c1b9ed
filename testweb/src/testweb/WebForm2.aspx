<%@ Page Language="C#" Inherits="testweb.WebForm2" %>
