<%@ Page Language="C#" Inherits="WCF.WebForm1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>WebForm1</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
