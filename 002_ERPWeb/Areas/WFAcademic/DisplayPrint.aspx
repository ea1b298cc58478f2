<%@ Page Language="C#" AutoEventWireup="true" Inherits="ERPWeb.Areas.WFAcademic.DisplayPrint" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
