<%@ Page Language="C#" MasterPageFile="Admin.master" AutoEventWireup="true" CodeBehind="Settings.aspx.cs" Inherits="Admin_Pages_Settings" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <p>Log folder <asp:TextBox ID="txtLogFilePath" runat="server" />
        <asp:RequiredFieldValidator Display="Dynamic" ID="RFVLogFilePath" runat="server" ControlToValidate="txtLogFilePath" ValidationGroup="LogFilePath" ErrorMessage="Enter the log folder." />
        <a href="#" onclick="return save('UpdateLogFilePath', 'LogFilePath', 'txtLogFilePath')">Save</a></p>
    <p>User name <asp:TextBox ID="txtUserName" runat="server" />
        <asp:RequiredFieldValidator Display="Dynamic" ID="RFVUserName" runat="server" ControlToValidate="txtUserName" ValidationGroup="UserName" ErrorMessage="Enter the user name." />
        <a href="#" onclick="return save('UpdateUserName', 'UserName', 'txtUserName')">Save</a></p>
    <p>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator Display="Dynamic" ID="RFVPassword" runat="server" ControlToValidate="txtPassword" ValidationGroup="Password" ErrorMessage="Enter the password." />
        <a href="#" onclick="return save('UpdateUserPassword', 'Password', 'txtPassword')">Save</a></p>
    <p id="Message"></p>
    <script>
        function save(method, name, box) {
            $('Message').textContent = '';
            if (!Page_ClientValidate(name)) return false;
            var a = {};
            a[name] = $(box).value;
            return pm(method, a, function (d) {
                $('Message').textContent = d == '1' ? 'Saved.' : d == '2' ? 'That folder does not exist on the server.' : 'Not saved.';
            });
        }
    </script>
</asp:Content>
