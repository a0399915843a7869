using BusinessLogic;
using System;
using System.Web.UI;

/// <summary>
/// This class is authenticate the user using his credentials.
/// </summary>
public partial class Admin_Pages_Login : Page
{
    /// <summary>
    /// The BusinessClass is used to operate with the database.
    /// </summary>
    protected BusinessClass BC = new BusinessClass();

    /// <summary>
    /// The Page_Load event is used to perform all the page load events.
    /// </summary>
    /// <param name="sender">The Page_Load event handler's sender argument is used to refer the 
    /// sender object of Page_Load event.</param>
    /// <param name="e">The Page_Load event handler's e argument is used to refer the event 
    /// arguments of the event(Page_Load).</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Load the lblErrorMessage label
            this.lblErrorMessage.Visible = false;

            // Check whether it is not postback
            if (!Page.IsPostBack)
            {
                // Check the session is null
                if (Session["UserName"] == null)
                {
                    // Load the txtUserName textbox
                    this.txtUserName.Text = "";

                    // Load the txtPassword textbox
                    this.txtPassword.Text = "";

                    // Focus the txtUserName textbox
                    this.txtUserName.Focus();
                }
                else
                {
                    Response.Redirect("/Admin/Pages/ThreadSetting.aspx", true);
                }
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Login > Page_Load", ex);
        }
    }

    /// <summary>
    /// The btnLogin_Click event of the page level is used to perform all the events related to the login button 
    /// click.
    /// </summary>
    /// <param name="sender">The btnLogin_Click event handler's sender argument is used to refer the object sender
    /// of btnLogin_Click event.</param>
    /// <param name="e">The btnLogin_Click event handler's e argument is used to refer the event arguments of 
    /// event (btnLogin_Click).</param>
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            this.lblErrorMessage.Visible = false;

            // Check whether the login is valid
            bool isValidUser = BC.ValidateUser(
                this.txtUserName.Text.Trim(),
                this.txtPassword.Text.Trim());

            // If user name and password are correct
            if (isValidUser)
            {
                // Stores the user name to session
                Session["UserName"] = this.txtUserName.Text.Trim();

                // Reset the txtUserName textbox
                this.txtUserName.Text = "";

                // Reset the txtPassword textbox
                this.txtPassword.Text = "";

                // Load the lblErrorMessage label
                this.lblErrorMessage.Visible = false;

                // Specify the redirect URL
                string RedirectURL = "";

                // Check whether the admin previous page is null
                if (Session["AdminPreviousPageUrl"] != null)
                {
                    RedirectURL = Session["AdminPreviousPageUrl"].ToString();
                }
                else
                {
                    RedirectURL = "/Admin/Pages/ThreadSetting.aspx";
                }

                Response.Redirect(RedirectURL, true);
            }
            else
            {
                this.lblErrorMessage.Visible = true;
                this.txtUserName.Focus();
            }
        }
        catch (Exception ex)
        {
            BusinessClass.AddErrorLog("Login > btnLogin_Click", ex);
        }
    }
}
