/*
 * Shows on Label1 the message earlier pages left in Session["ErrorMessage"]. When that entry is
 * missing or null, ToString throws and the page shows "UnknownError" instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Policy;


namespace AuthAnvilWebLogon
{
    public partial class LogonError : System.Web.UI.Page
    {
        private string errorMessage;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                errorMessage = Session["ErrorMessage"].ToString();
                Label1.Text = errorMessage;
            }
            catch
            {
                Label1.Text = "UnknownError";
            }
        }
    }
}
