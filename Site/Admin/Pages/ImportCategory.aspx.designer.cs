using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class Admin_Pages_ImportCategory
{
    protected HtmlAnchor ErrorLogMessage;
    protected HtmlAnchor btnDeleteErrorLogFile;
    protected HtmlGenericControl ErrorLogMessageDiv;
    protected FileUpload FileUploadCategory;
    protected LinkButton lnkUpload;
    protected RequiredFieldValidator reqCategoryUpload;
    protected RegularExpressionValidator REVCategoryUpload;
    protected Label ErrorMessage;
    protected ListView LVCategory;
}
