<%@ Page Language="C#" Inherits="Accessment.Service" %>
