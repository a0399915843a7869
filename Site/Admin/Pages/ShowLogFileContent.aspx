<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShowLogFileContent.aspx.cs" Inherits="Admin_Pages_ShowLogFileContent" %>
