namespace AuthAnvilWebLogon
{
    public partial class ConfigurationErrorPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Label Label2;
    }
}
