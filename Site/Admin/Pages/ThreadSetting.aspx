<%@ Page Language="C#" MasterPageFile="Admin.master" AutoEventWireup="true" CodeBehind="ThreadSetting.aspx.cs" Inherits="Admin_Pages_ThreadSetting" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <div id="ErrorLogMessageDiv" runat="server" style="display:none">
        <a id="ErrorLogMessage" runat="server" href="ShowDataExtractionLogs.aspx">The data extraction logged errors.</a>
    </div>
    <p id="StatusMessage" runat="server"></p>

    <h3>All routines</h3>
    <p>Status <asp:Label ID="lblAllThreadCurrentStatus" runat="server" />
        <asp:LinkButton ID="AllStart" runat="server" Text="Start" OnClientClick="return op(this, 'All', 'start')" />
        <asp:LinkButton ID="AllStop" runat="server" Text="Stop" OnClientClick="return op(this, 'All', 'stop')" />
        <asp:LinkButton ID="AllPause" runat="server" Text="Pause" OnClientClick="return op(this, 'All', 'pause')" /></p>

    <h3>Schedule</h3>
    <p><asp:Label ID="ScheduleEnableStatus" runat="server" /> <span id="ScheduleStatusDiv" runat="server"></span>
        <asp:LinkButton ID="ScheduleDisableStatus" runat="server" Text="Disable" OnClientClick="return schedule(false)" /></p>
    <p><asp:DropDownList ID="ddlScheduleDuration" runat="server" onchange="days()">
            <asp:ListItem>Daily</asp:ListItem><asp:ListItem>Weekly</asp:ListItem><asp:ListItem>Monthly</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlWeekDay" runat="server" style="display:none">
            <asp:ListItem>Monday</asp:ListItem><asp:ListItem>Tuesday</asp:ListItem><asp:ListItem>Wednesday</asp:ListItem><asp:ListItem>Thursday</asp:ListItem>
            <asp:ListItem>Friday</asp:ListItem><asp:ListItem>Saturday</asp:ListItem><asp:ListItem>Sunday</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlMonthDay" runat="server" style="display:none">
            <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem>
            <asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem>
            <asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>13</asp:ListItem><asp:ListItem>14</asp:ListItem><asp:ListItem>15</asp:ListItem>
            <asp:ListItem>16</asp:ListItem><asp:ListItem>17</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>19</asp:ListItem><asp:ListItem>20</asp:ListItem>
            <asp:ListItem>21</asp:ListItem><asp:ListItem>22</asp:ListItem><asp:ListItem>23</asp:ListItem><asp:ListItem>24</asp:ListItem><asp:ListItem>25</asp:ListItem>
            <asp:ListItem>26</asp:ListItem><asp:ListItem>27</asp:ListItem><asp:ListItem>28</asp:ListItem><asp:ListItem>29</asp:ListItem><asp:ListItem>30</asp:ListItem>
            <asp:ListItem>31</asp:ListItem>
        </asp:DropDownList>
        at <asp:TextBox ID="txtScheduleTime" runat="server" placeholder="HH:mm" size="5" />
        <asp:LinkButton ID="lnkScheduleSave" runat="server" Text="Save and enable" OnClientClick="return schedule(true)" /></p>

    <h3>Throttle</h3>
    <p><asp:TextBox ID="txtThrottingTime" runat="server" size="3" /> seconds between calls
        <asp:LinkButton ID="lnkSaveThrottingTime" runat="server" Text="Save for every thread" OnClientClick="return throttle()" />
        Now: <span id="CurrentThrottingTimeStatusDiv" runat="server"></span></p>

    <h3>Category routine</h3>
    <p>Status <asp:Label ID="lblCategoryThreadCurrentStatus" runat="server" />
        <asp:LinkButton ID="CategoryStart" runat="server" Text="Start" OnClientClick="return op(this, 'Category', 'start')" />
        <asp:LinkButton ID="CategoryStop" runat="server" Text="Stop" OnClientClick="return op(this, 'Category', 'stop')" />
        <asp:LinkButton ID="CategoryPause" runat="server" Text="Pause" OnClientClick="return op(this, 'Category', 'pause')" /></p>
    <p>Threads <asp:TextBox ID="txtCategoryNumberOfThread" runat="server" size="3" />
        <asp:LinkButton ID="lnkAddCategoryNumberOfThread" runat="server" Text="Set" OnClientClick="return create(this, 'Category')" /></p>
    <p>Pool <asp:Label ID="CategoryPoolStartingCurrentStatus" runat="server" />
        <asp:LinkButton ID="CategoryPoolStopCurrentStatus" runat="server" Text="Stop" OnClientClick="return op(this, 'Category', 'stop')" /></p>
    <div id="CategoryThreadsDiv" runat="server"></div>

    <h3>Item routine</h3>
    <p>Status <asp:Label ID="lblItemThreadCurrentStatus" runat="server" />
        <asp:LinkButton ID="ItemStart" runat="server" Text="Start" OnClientClick="return op(this, 'Item', 'start')" />
        <asp:LinkButton ID="ItemStop" runat="server" Text="Stop" OnClientClick="return op(this, 'Item', 'stop')" />
        <asp:LinkButton ID="ItemPause" runat="server" Text="Pause" OnClientClick="return op(this, 'Item', 'pause')" /></p>
    <p>Threads <asp:TextBox ID="txtItemNumberOfThread" runat="server" size="3" />
        <asp:LinkButton ID="lnkAddItemNumberOfThread" runat="server" Text="Set" OnClientClick="return create(this, 'Item')" /></p>
    <p>Pool <asp:Label ID="ItemPoolStartingCurrentStatus" runat="server" />
        <asp:LinkButton ID="ItemPoolStopCurrentStatus" runat="server" Text="Stop" OnClientClick="return op(this, 'Item', 'stop')" /></p>
    <div id="ItemThreadsDiv" runat="server"></div>

    <h3>Seller routine</h3>
    <p>Status <asp:Label ID="lblSellerThreadCurrentStatus" runat="server" />
        <asp:LinkButton ID="SellerStart" runat="server" Text="Start" OnClientClick="return op(this, 'Seller', 'start')" />
        <asp:LinkButton ID="SellerStop" runat="server" Text="Stop" OnClientClick="return op(this, 'Seller', 'stop')" />
        <asp:LinkButton ID="SellerPause" runat="server" Text="Pause" OnClientClick="return op(this, 'Seller', 'pause')" /></p>
    <p>Threads <asp:TextBox ID="txtSellerNumberOfThread" runat="server" size="3" />
        <asp:LinkButton ID="lnkAddSellerNumberOfThread" runat="server" Text="Set" OnClientClick="return create(this, 'Seller')" /></p>
    <p>Pool <asp:Label ID="SellerPoolStartingCurrentStatus" runat="server" />
        <asp:LinkButton ID="SellerPoolStopCurrentStatus" runat="server" Text="Stop" OnClientClick="return op(this, 'Seller', 'stop')" /></p>
    <div id="SellerThreadsDiv" runat="server"></div>

    <script>
        var colors = ['Ready', 'Starting', 'Started', 'Completed', 'Stopping', 'Stopped', 'Pausing', 'Paused', 'Running'], shown = {};
        function say(text) { $('StatusMessage').textContent = text; }
        function esc(s) { return String(s == null ? '' : s).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/"/g, '&quot;'); }
        function op(link, type, operation) {
            if (link.classList.contains('disabled')) return false;
            return pm('ChangeThreadOperationByThreadType', { TypeOfThread: type, CurrentThreadOperation: operation }, function (d) {
                say(d ? type + ': ' + operation + ' sent.' : type + ': not changed.');
                poll();
            });
        }
        // The Start/Stop/Pause links of a routine, as GetAllThreadSettings sets them for the status s.
        function links(type, s) {
            var l = [$(type + 'Start'), $(type + 'Stop'), $(type + 'Pause')];
            l.forEach(function (e) { e.classList.remove('Selected', 'disabled'); });
            if (s == 'starting' || s == 'running') l[0].classList.add('Selected', 'disabled');
            if (s == 'stopping') { l[1].classList.add('Selected'); l.forEach(function (e) { e.classList.add('disabled'); }); }
        }
        function draw(type, status, json) {
            var s = (status || '').toLowerCase(), stop = $(type + 'PoolStopCurrentStatus'), busy = s != '' && s != 'stopped';
            links(type, s);
            [$('lbl' + type + 'ThreadCurrentStatus'), $(type + 'PoolStartingCurrentStatus')].forEach(function (e) {
                e.textContent = status;
                e.classList.remove.apply(e.classList, colors);
                colors.forEach(function (c) { if (c.toLowerCase() == s) e.classList.add(c); });
            });
            stop.style.display = s == 'stopped' ? 'none' : 'inline-block';
            stop.classList.toggle('disabled', s == 'stopped' || s == 'stopping');
            $('txt' + type + 'NumberOfThread').disabled = busy;
            $('lnkAdd' + type + 'NumberOfThread').classList.toggle('disabled', busy);
            if (json && json != shown[type]) threads(type, json);
        }
        function threads(type, json) {
            var html = '';
            shown[type] = json;
            JSON.parse(json).forEach(function (t) {
                html += '<div id="' + esc(t.ThreadName) + '">' + esc(t.ThreadCaption) + ' : <span class="CurrentStatus">' + esc(t.CurrentStatus)
                    + '</span> : <span class="CurrentURL">' + esc(t.CurrentUrl) + '</span> <input size="3" value="' + esc(t.NumberOfTime)
                    + '" /> s <a href="#" onclick="return throttleOf(\'' + type + '\', this.parentNode.id, this)">Set</a></div>';
            });
            $(type + 'ThreadsDiv').innerHTML = html;
        }
        function poll() {
            pm('GetThreadStatusByThreadType', {}, function (d) {
                if (!d) return;
                ['Category', 'Item', 'Seller'].forEach(function (type, i) { draw(type, d[i][1], d[i][2]); });
                $('lblAllThreadCurrentStatus').textContent = d[3][1];
                links('All', (d[3][1] || '').toLowerCase());
            });
        }
        function create(link, type) {
            if (link.classList.contains('disabled')) return false;
            var a = { TypeOfThread: type, NumberOfThreads: $('txt' + type + 'NumberOfThread').value, ThrotleTime: $('txtThrottingTime').value };
            return pm('CreateNumberOfThreadsByThreadType', a, function (d) {
                say(d ? type + ': ' + a.NumberOfThreads + ' threads set.' : type + ': threads not set.');
                if (d) threads(type, d);
            });
        }
        function throttleOf(type, id, link) {
            return pm('ChangeThrottleValue', { TypeOfThread: type, ID: id, Value: link.previousElementSibling.value }, function (d) {
                say(d == '1' ? id + ': throttle saved.' : id + ': throttle not saved.');
                poll();
            });
        }
        function throttle() {
            var t = $('txtThrottingTime').value;
            return pm('UpdateThrottingTime', { ThrottingTime: t }, function (d) {
                say(d == '1' ? 'Throttle saved.' : 'Throttle not saved for every routine.');
                $('CurrentThrottingTimeStatusDiv').textContent = t + ' (seconds)';
                poll();
            });
        }
        function days() {
            var d = $('ddlScheduleDuration').value;
            $('ddlWeekDay').style.display = d == 'Weekly' ? '' : 'none';
            $('ddlMonthDay').style.display = d == 'Monthly' ? '' : 'none';
        }
        function schedule(active) {
            var d = $('ddlScheduleDuration').value, e = $('ScheduleEnableStatus');
            var a = { ScheduleDuration: d, ScheduleWeekDay: d == 'Weekly' ? $('ddlWeekDay').value : '', ScheduleMonthDay: d == 'Monthly' ? $('ddlMonthDay').value : '',
                ScheduleTime: $('txtScheduleTime').value, ScheduleActive: active };
            return pm('UpdateSchedule', a, function (r) {
                if (r != '1') return say('Schedule not saved.');
                say(active ? 'Schedule saved.' : 'Schedule disabled.');
                e.textContent = active ? 'Enabled' : 'Disabled';
                e.classList.remove('Enable', 'Disable');
                e.classList.add(active ? 'Enable' : 'Disable');
                $('ScheduleStatusDiv').textContent = active ? d + ' ' + a.ScheduleMonthDay + '  ' + a.ScheduleWeekDay + '  at  ' + a.ScheduleTime : '';
                $('ScheduleDisableStatus').style.display = active ? 'inline-block' : 'none';
                $('ScheduleDisableStatus').classList.toggle('disabled', !active);
            });
        }
        pm('CheckDataExtractionContainsErrorOrNot', {}, function (d) { if (d == '1') $('ErrorLogMessageDiv').style.display = 'block'; });
        poll();
        setInterval(poll, 5000);
    </script>
</asp:Content>
