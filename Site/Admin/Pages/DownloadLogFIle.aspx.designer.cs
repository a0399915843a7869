using System.Web.UI.HtmlControls;

public partial class Admin_Pages_DownloadLogFIle
{
    protected HtmlForm form1;
}
