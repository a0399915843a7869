/*
 * Exports a weekly report as tab-separated text sent with an Excel content type. The SID query
 * value picks one entry from the ReportData list kept in session. That entry's stored filters are
 * passed to BC.GetWeeklyReport, and the first table of the result is written with a header row.
 * Nothing is sent unless the SID, the session list, a matching entry and at least one result row
 * all exist; otherwise the page renders normally.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BaseLogic;
using BusinessLogic;
using System.Data;
using System.Collections.Generic;
using System.Linq;

public partial class Admin_Pages_DownloadReport : AdminBaseClass
{
    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            if (Request.QueryString["SID"] != null && !string.IsNullOrEmpty(Request.QueryString["SID"].Trim()))
            {
                string SID = Request.QueryString["SID"].Trim();

                if (!string.IsNullOrEmpty(SID) && System.Web.HttpContext.Current.Session["ReportData"] != null)
                {
                    ReportFilterData ReportFilterData = null;
                    DataTable dtReport = null;

                    List<ReportSessionData> lstReportSessionData = (List<ReportSessionData>)System.Web.HttpContext.Current.Session["ReportData"];
                    if (lstReportSessionData != null && lstReportSessionData.Count > 0)
                    {
                        // Only the first entry whose SID matches exactly, case included, is used.
                        ReportSessionData _ReportSessionData = lstReportSessionData.Where(x => x.SID == SID).FirstOrDefault();
                        if (_ReportSessionData != null)
                        {
                            ReportFilterData = _ReportSessionData.ReportFilterData;

                            DataSet ds = BC.GetWeeklyReport(ReportFilterData.ColumnList, ReportFilterData.WeekList, ReportFilterData.CategoryDepth, ReportFilterData.WhereClause, "", "", ReportFilterData.SortColumn, ReportFilterData.SortDirection);
                            if (ds != null && ds.Tables.Count > 0)
                            {
                                dtReport = ds.Tables[0];
                            }
                        }
                    }

                    if (dtReport != null && dtReport.Rows.Count > 0)
                    {
                        // The two permalink columns are removed so they are left out of the
                        // exported file.
                        if (dtReport.Columns.Contains("CategoryPermalink"))
                        {
                            dtReport.Columns.Remove("CategoryPermalink");
                        }

                        if (dtReport.Columns.Contains("ProductPermaLink"))
                        {
                            dtReport.Columns.Remove("ProductPermaLink");
                        }

                        // The name is made of local date and time parts joined by underscores,
                        // with no zero padding, so 9 seconds appears as 9, not 09.
                        string filename = System.DateTime.Now.Day + "_" + System.DateTime.Now.Month + "_" + System.DateTime.Now.Year + "_" + System.DateTime.Now.Hour + "_" + System.DateTime.Now.Minute + "_" + System.DateTime.Now.Second + ".xls";
                        Response.Clear();
                        Response.ClearHeaders();
                        Response.AppendHeader("content-disposition", "attachment;filename=" + filename);
                        Response.ContentType = "application/vnd.ms-excel";

                        // The separator starts empty and becomes a tab after the first column, so
                        // no line starts with a tab. Each data row resets it the same way.
                        string strSeparator = "";
                        foreach (DataColumn dc in dtReport.Columns)
                        {
                            Response.Write(strSeparator + dc.ColumnName);
                            strSeparator = "\t";
                        }
                        Response.Write("\n");
                        foreach (DataRow dr in dtReport.Rows)
                        {
                            strSeparator = "";
                            for (int i = 0; i < dtReport.Columns.Count; i++)
                            {
                                // Values are written as their plain ToString text, so a DBNull
                                // cell becomes an empty field.
                                Response.Write(strSeparator + dr[i].ToString());
                                strSeparator = "\t";
                            }
                            Response.Write("\n");
                        }
                        // Response.End stops the request here so the page's own markup is not
                        // appended after the data.
                        Response.End();
                    }

                }
            }
        }
    }
}
