public partial class Admin_Pages_Logs {
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected System.Web.UI.WebControls.LinkButton btnFilters;
    protected System.Web.UI.WebControls.ListView LVLogFiles;
    protected System.Web.UI.WebControls.HiddenField HdfSelected;
}
