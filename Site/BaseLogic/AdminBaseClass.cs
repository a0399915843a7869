/*
 * Guards admin pages during pre-init. When the session has no UserName value, it stores the
 * requested path in the session and redirects to the admin login page, ending the response.
 * Otherwise it keeps the user name in UserName and loads system flags through a new BusinessClass.
 * BC, SystemFlagList and UserName are then available to derived pages.
 */
using System;
using System.Web;

namespace BaseLogic
{
    public class AdminBaseClass : BaseClass
    {
        #region Variable Declaration

        protected BusinessLogic.BusinessClass BC;
        protected System.Collections.Generic.List<SystemFlag> SystemFlagList;
        protected string UserName = string.Empty;
        #endregion

        #region Events
        protected void Page_PreInit(object sender, EventArgs e)
        {
            try
            {
                if (Session["UserName"] == null)
                {
                    UserName = string.Empty;
                    Session["AdminPreviousPageUrl"] = Request.Url.AbsolutePath;
                    Response.Redirect("/Admin/Pages/Login.aspx", true);
                }
                else
                {
                    UserName = Session["UserName"].ToString();
                    BC = new BusinessLogic.BusinessClass();
                    SystemFlagList = BC.GetSystemFlags();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Ctor
        public AdminBaseClass()
        { }
        #endregion
    }
}
