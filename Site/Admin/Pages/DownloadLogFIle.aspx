<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DownloadLogFIle.aspx.cs" Inherits="Admin_Pages_DownloadLogFIle" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>Log file</title></head>
<body><form id="form1" runat="server"><p>No such log file. <a href="Logs.aspx">Logs</a></p></form></body>
</html>
