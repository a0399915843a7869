<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShowDataExtractionLogs.aspx.cs" Inherits="Admin_Pages_ShowDataExtractionLogs" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Data extraction errors</title>
</head>
<body>
    <form id="form1" runat="server">
        <p><a href="ThreadSetting.aspx">Threads</a></p>
        <h3>Category</h3>
        <div id="DivCategory" runat="server"></div>
        <h3>Item</h3>
        <div id="DivItem" runat="server"></div>
        <h3>Seller</h3>
        <div id="DivSeller" runat="server"></div>
    </form>
</body>
</html>
