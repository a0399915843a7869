public partial class Admin_Pages_Login {
    protected System.Web.UI.WebControls.TextBox txtUserName;
    protected System.Web.UI.WebControls.RequiredFieldValidator RFVUserName;
    protected System.Web.UI.WebControls.TextBox txtPassword;
    protected System.Web.UI.WebControls.RequiredFieldValidator RFVPassword;
    protected System.Web.UI.WebControls.LinkButton btnLogin;
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
}
