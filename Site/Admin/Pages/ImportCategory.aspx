<%@ Page Language="C#" MasterPageFile="Admin.master" AutoEventWireup="true" CodeBehind="ImportCategory.aspx.cs" Inherits="Admin_Pages_ImportCategory" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <p>CSV with the columns CategoryCode, CategoryName, ParentCategoryCode, XTimes:
        <asp:FileUpload ID="FileUploadCategory" runat="server" />
        <asp:RequiredFieldValidator Display="Dynamic" ID="reqCategoryUpload" runat="server" ControlToValidate="FileUploadCategory" ValidationGroup="Upload" ErrorMessage="Choose a CSV file." />
        <asp:RegularExpressionValidator Display="Dynamic" ID="REVCategoryUpload" runat="server" ControlToValidate="FileUploadCategory" ValidationGroup="Upload"
            ValidationExpression=".*\.[cC][sS][vV]$" ErrorMessage="Only .csv files." />
        <asp:LinkButton ID="lnkUpload" runat="server" ValidationGroup="Upload" Text="Import" OnClick="lnkUpload_Click" /></p>
    <p><asp:Label ID="ErrorMessage" runat="server" /></p>
    <div id="ErrorLogMessageDiv" runat="server" style="display:none">
        <a id="ErrorLogMessage" runat="server" target="_blank"></a>
        <a id="btnDeleteErrorLogFile" runat="server" href="#" onclick="return removeLog(this)">Delete this log file</a>
    </div>
    <asp:ListView ID="LVCategory" runat="server" OnPagePropertiesChanging="OnPagePropertiesChanging">
        <LayoutTemplate>
            <table>
                <tr><th>Code</th><th>Name</th><th>Parent code</th><th>Parent name</th><th>XTimes</th><th>Permalink</th></tr>
                <tr id="itemPlaceholder" runat="server" />
            </table>
            <asp:DataPager ID="DataPager1" runat="server" PageSize="20"><Fields><asp:NumericPagerField /></Fields></asp:DataPager>
        </LayoutTemplate>
        <ItemTemplate>
            <tr><td><%# Eval("CategoryCode") %></td><td><%# Eval("CategoryName") %></td><td><%# Eval("ParentCategoryCode") %></td>
                <td><%# Eval("ParentCategoryName") %></td><td><%# Eval("XTimes") %></td><td><%# Eval("Permalink") %></td></tr>
        </ItemTemplate>
    </asp:ListView>
    <script>
        function removeLog(link) {
            return pm('DeleteErrorLogFile', { FilePath: link.getAttribute('FileName') }, function (d) {
                link.parentNode.textContent = d == '1' ? 'Log file deleted.' : 'Log file not deleted.';
            });
        }
    </script>
</asp:Content>
