<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShowLogFileContent.aspx.cs" Inherits="Admin_Pages_ShowLogFileContent" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Log file</title></head>
<body><p>No such log file. <a href="Logs.aspx">Logs</a></p></body>
</html>
