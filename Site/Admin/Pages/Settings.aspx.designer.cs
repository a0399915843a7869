using System.Web.UI.WebControls;

public partial class Admin_Pages_Settings
{
    protected TextBox txtLogFilePath;
    protected RequiredFieldValidator RFVLogFilePath;
    protected TextBox txtUserName;
    protected RequiredFieldValidator RFVUserName;
    protected TextBox txtPassword;
    protected RequiredFieldValidator RFVPassword;
}
