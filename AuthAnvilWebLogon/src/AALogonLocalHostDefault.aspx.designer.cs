namespace AuthAnvilWebLogon
{
    public partial class _Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.Label lbl_ErrorTitle;

        protected global::System.Web.UI.WebControls.Label lbl_ErrorText;

        protected global::System.Web.UI.WebControls.TextBox txt_Username;

        protected global::System.Web.UI.WebControls.TextBox txt_Password;

        protected global::System.Web.UI.WebControls.Button btn_Logon;
    }
}
