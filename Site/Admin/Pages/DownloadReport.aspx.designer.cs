using System.Web.UI.HtmlControls;

public partial class Admin_Pages_DownloadReport
{
    protected HtmlForm form1;
}
