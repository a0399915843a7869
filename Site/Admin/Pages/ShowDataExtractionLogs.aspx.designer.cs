public partial class Admin_Pages_ShowDataExtractionLogs {
    protected System.Web.UI.HtmlControls.HtmlGenericControl DivCategory;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DivItem;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DivSeller;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
}
