<%@ Page Language="C#" AutoEventWireup="true" Inherits="ERPWeb.Areas.WFAcademic.CrystalReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>
            <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Excel" OnClick="ExportToExcel_Click" />
            <asp:ImageButton ID="ImageButton2" runat="server" AlternateText="Word" OnClick="ExportToWord_Click" />
        </p>
        <iframe id="ifrmPrintReport" runat="server" style="width: 100%; height: 800px;"></iframe>
    </form>
</body>
</html>
