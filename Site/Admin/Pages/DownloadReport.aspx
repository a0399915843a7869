<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DownloadReport.aspx.cs" Inherits="Admin_Pages_DownloadReport" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>Report</title></head>
<body><form id="form1" runat="server"><p>No report to download. <a href="Report.aspx">Report</a></p></form></body>
</html>
