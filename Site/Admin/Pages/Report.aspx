<%@ Page Language="C#" MasterPageFile="Admin.master" AutoEventWireup="true" CodeBehind="Report.aspx.cs" Inherits="Admin_Pages_Report" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <p>Columns
        <asp:DropDownList ID="ddlColumn1" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="0" Text="Category level 1" /><asp:ListItem Value="1" Text="Category level 2" /><asp:ListItem Value="2" Text="Category level 3" /><asp:ListItem Value="CategoryName" Text="Category" /><asp:ListItem Value="ProductCode" Text="Product code" /><asp:ListItem Value="ProductName" Text="Product" /><asp:ListItem Value="SellerName" Text="Seller" /><asp:ListItem Value="StateName" Text="State" /><asp:ListItem Value="CityName" Text="City" /><asp:ListItem Value="Price" Text="Price" /><asp:ListItem Value="BuyingMode" Text="Buying mode" /><asp:ListItem Value="Status" Text="Status" /></asp:DropDownList>
        <asp:DropDownList ID="ddlColumn2" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="0" Text="Category level 1" /><asp:ListItem Value="1" Text="Category level 2" /><asp:ListItem Value="2" Text="Category level 3" /><asp:ListItem Value="CategoryName" Text="Category" /><asp:ListItem Value="ProductCode" Text="Product code" /><asp:ListItem Value="ProductName" Text="Product" /><asp:ListItem Value="SellerName" Text="Seller" /><asp:ListItem Value="StateName" Text="State" /><asp:ListItem Value="CityName" Text="City" /><asp:ListItem Value="Price" Text="Price" /><asp:ListItem Value="BuyingMode" Text="Buying mode" /><asp:ListItem Value="Status" Text="Status" /></asp:DropDownList>
        <asp:DropDownList ID="ddlColumn3" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="0" Text="Category level 1" /><asp:ListItem Value="1" Text="Category level 2" /><asp:ListItem Value="2" Text="Category level 3" /><asp:ListItem Value="CategoryName" Text="Category" /><asp:ListItem Value="ProductCode" Text="Product code" /><asp:ListItem Value="ProductName" Text="Product" /><asp:ListItem Value="SellerName" Text="Seller" /><asp:ListItem Value="StateName" Text="State" /><asp:ListItem Value="CityName" Text="City" /><asp:ListItem Value="Price" Text="Price" /><asp:ListItem Value="BuyingMode" Text="Buying mode" /><asp:ListItem Value="Status" Text="Status" /></asp:DropDownList>
        <asp:DropDownList ID="ddlColumn4" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="0" Text="Category level 1" /><asp:ListItem Value="1" Text="Category level 2" /><asp:ListItem Value="2" Text="Category level 3" /><asp:ListItem Value="CategoryName" Text="Category" /><asp:ListItem Value="ProductCode" Text="Product code" /><asp:ListItem Value="ProductName" Text="Product" /><asp:ListItem Value="SellerName" Text="Seller" /><asp:ListItem Value="StateName" Text="State" /><asp:ListItem Value="CityName" Text="City" /><asp:ListItem Value="Price" Text="Price" /><asp:ListItem Value="BuyingMode" Text="Buying mode" /><asp:ListItem Value="Status" Text="Status" /></asp:DropDownList></p>
    <p>From <asp:TextBox ID="txtFromDate" runat="server" size="10" /> <input type="date" onchange="day(this, 'txtFromDate')" />
        to <asp:TextBox ID="txtToDate" runat="server" size="10" /> <input type="date" onchange="day(this, 'txtToDate')" /></p>
    <p>Sellers <input id="SellerFilter" /> <a href="#" onclick="return find('GetSellerDetails', 'SellerFilter', 'Sellers', 'HdfSelectedSellers')">Find</a></p>
    <div id="Sellers"></div>
    <asp:HiddenField ID="HdfSelectedSellers" runat="server" />
    <p>Cities <input id="CityFilter" /> <a href="#" onclick="return find('GetLocationDetails', 'CityFilter', 'Cities', 'HdfSelectedLocations')">Find</a></p>
    <div id="Cities"></div>
    <asp:HiddenField ID="HdfSelectedLocations" runat="server" />
    <p>Categories</p>
    <div id="tree" runat="server"></div>
    <asp:HiddenField ID="SID" runat="server" />
    <p><asp:LinkButton ID="btnSearch" runat="server" Text="Show the report" OnClientClick="return report(0)" />
        <a id="Download" style="display:none">Download (.xls)</a></p>
    <p id="Total"></p>
    <table id="Rows"></table>
    <p id="Pages" style="display:none"><a href="#" onclick="return report(start - 20)">Previous</a> <a href="#" onclick="return report(start + 20)">Next</a></p>
    <script>
        var start = 0, total = 0, sort = '', direction = '';
        function day(input, box) { $(box).value = input.value.split('-').reverse().join('/'); }
        // Lists the sellers or cities whose name holds the filter; their ticks go to the hidden field as a comma list.
        function find(method, filter, list, field) {
            return pm(method, { start: 0, end: 100, filter: $(filter).value }, function (d) {
                var chosen = $(field).value.split(','), html = '';
                (d ? JSON.parse(d) : []).forEach(function (r) {
                    var value = method == 'GetSellerDetails' ? String(r.ID) : "'" + (r.CityName || '') + "'";
                    html += '<label><input type="checkbox" value="' + value.replace(/"/g, '&quot;') + '"' + (chosen.indexOf(value) >= 0 ? ' checked' : '')
                        + ' onchange="tick(this, \'' + field + '\')" />' + (method == 'GetSellerDetails' ? r.SellerName : r.CityName || '(no city)') + '</label> ';
                });
                $(list).innerHTML = html || 'None found.';
            });
        }
        function tick(box, field) {
            var chosen = $(field).value ? $(field).value.split(',') : [];
            chosen = chosen.filter(function (v) { return v != box.value; });
            if (box.checked) chosen.push(box.value);
            $(field).value = chosen.join(',');
        }
        function report(from) {
            if (from < 0 || (from && from >= total)) return false;
            var categories = '';
            document.querySelectorAll('.chkcategory:checked').forEach(function (c) { categories += c.id + ','; });
            var a = { Column1: $('ddlColumn1').value, Column2: $('ddlColumn2').value, Column3: $('ddlColumn3').value, Column4: $('ddlColumn4').value,
                _FromDate: $('txtFromDate').value, _ToDate: $('txtToDate').value, Seller: $('HdfSelectedSellers').value,
                CityName: $('HdfSelectedLocations').value, Category: categories, StartIndex: String(from), EndIndex: '20',
                SortColumn: sort, SortDirection: direction, SID: $('SID').value };
            return pm('GetReportData', a, function (d) {
                if (!d) { $('Total').textContent = 'No report: choose a column and the dates.'; return; }
                var rows = JSON.parse(d.split('~!@#')[1]);
                total = Number(d.split('~!@#')[0]);
                start = from;
                $('Total').textContent = 'Total ' + total + ' rows' + (rows.length ? ', showing ' + (from + 1) + ' to ' + (from + rows.length) : '') + '.';
                $('Pages').style.display = total > 20 ? '' : 'none';
                $('Download').href = 'DownloadReport.aspx?SID=' + $('SID').value;
                $('Download').style.display = '';
                draw(rows);
            });
        }
        function draw(rows) {
            var columns = rows.length ? Object.keys(rows[0]).filter(function (c) { return !/Perma[lL]ink$/.test(c); }) : [];
            var html = '<tr>' + columns.map(function (c) { return '<th><a href="#" onclick="return order(\'' + c + '\')">' + c + '</a></th>'; }).join('') + '</tr>';
            rows.forEach(function (r) {
                html += '<tr>' + columns.map(function (c) {
                    var link = /Name$/.test(c) && (r[c.replace(/Name$/, 'PermaLink')] || r[c.replace(/Name$/, 'Permalink')]);
                    return '<td>' + (link ? '<a href="' + link + '">' + r[c] + '</a>' : r[c] == null ? '' : r[c]) + '</td>';
                }).join('') + '</tr>';
            });
            $('Rows').innerHTML = html;
        }
        function order(column) {
            direction = sort == column && direction == 'asc' ? 'desc' : 'asc';
            sort = column;
            return report(0);
        }
        addEventListener('pagehide', function () {
            fetch(location.pathname + '/DeleteSessionData', { method: 'POST', keepalive: true,
                headers: { 'Content-Type': 'application/json; charset=utf-8' }, body: JSON.stringify({ SID: $('SID').value }) });
        });
    </script>
</asp:Content>
