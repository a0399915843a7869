/*
 * A shared Page base whose pre-init and init-complete hooks add no behaviour of their own.
 */
using System;
using System.Web;
using System.Web.UI;
public class BaseClass : Page
{
    #region Ctor
    public BaseClass()
    { }

    protected void Page_PreInit(object sender, EventArgs e)
    {
    }

    protected override void OnInitComplete(EventArgs e)
    {
        base.OnInitComplete(e);
    }
    #endregion
}
