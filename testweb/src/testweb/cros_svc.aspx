<%@ Page Language="C#" Inherits="testweb.cros_svc" %>
