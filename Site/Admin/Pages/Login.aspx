<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Admin_Pages_Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Login</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>User name <asp:TextBox ID="txtUserName" runat="server" />
            <asp:RequiredFieldValidator Display="Dynamic" ID="RFVUserName" runat="server" ControlToValidate="txtUserName" ErrorMessage="Enter the user name." /></p>
        <p>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator Display="Dynamic" ID="RFVPassword" runat="server" ControlToValidate="txtPassword" ErrorMessage="Enter the password." /></p>
        <p><asp:LinkButton ID="btnLogin" runat="server" Text="Log in" OnClick="btnLogin_Click" />
            <asp:Label ID="lblErrorMessage" runat="server" Text="Wrong user name or password." /></p>
    </form>
</body>
</html>
