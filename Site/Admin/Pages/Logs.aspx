<%@ Page Language="C#" MasterPageFile="Admin.master" AutoEventWireup="true" CodeBehind="Logs.aspx.cs" Inherits="Admin_Pages_Logs" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <p>From <asp:TextBox ID="txtFromDate" runat="server" size="10" /> <input type="date" onchange="day(this, 'txtFromDate')" />
        to <asp:TextBox ID="txtToDate" runat="server" size="10" /> <input type="date" onchange="day(this, 'txtToDate')" /></p>
    <p><label><input type="checkbox" class="LogType" value="All" onclick="pick(this)" />All</label>
        <label><input type="checkbox" class="LogType" value="Category" onclick="pick(this)" />Category</label>
        <label><input type="checkbox" class="LogType" value="Item" onclick="pick(this)" />Item</label>
        <label><input type="checkbox" class="LogType" value="Seller" onclick="pick(this)" />Seller</label>
        <asp:HiddenField ID="HdfSelected" runat="server" />
        <asp:LinkButton ID="btnFilters" runat="server" Text="Show" OnClick="btnFilters_Click" /></p>
    <asp:ListView ID="LVLogFiles" runat="server" OnPagePropertiesChanging="OnPagePropertiesChanging">
        <LayoutTemplate>
            <ul><li id="itemPlaceholder" runat="server" /></ul>
            <asp:DataPager ID="DataPager1" runat="server" PageSize="10"><Fields><asp:NumericPagerField /></Fields></asp:DataPager>
        </LayoutTemplate>
        <ItemTemplate>
            <li><%# Container.DataItem %>
                <a href='ShowLogFileContent.aspx?FN=<%# HttpUtility.UrlEncode((string)Container.DataItem) %>'>Show</a>
                <a href='DownloadLogFIle.aspx?FN=<%# HttpUtility.UrlEncode((string)Container.DataItem) %>'>Download</a></li>
        </ItemTemplate>
        <EmptyDataTemplate>
            <asp:Label ID="lblErrorMessage" runat="server" Text="No log files for these dates and types." />
        </EmptyDataTemplate>
    </asp:ListView>
    <script>
        var boxes = document.querySelectorAll('.LogType');
        // Keeps HdfSelected the comma list of the ticked types ("All" alone when All is ticked).
        function pick(box) {
            boxes.forEach(function (b) { if (box.checked && b != box && (box.value == 'All' || b.value == 'All')) b.checked = false; });
            var v = [];
            boxes.forEach(function (b) { if (b.checked) v.push(b.value); });
            $('HdfSelected').value = v.join(',');
        }
        function day(input, box) { $(box).value = input.value.split('-').reverse().join('/'); }
        boxes.forEach(function (b) { b.checked = (',' + $('HdfSelected').value + ',').indexOf(',' + b.value + ',') >= 0; });
    </script>
</asp:Content>
