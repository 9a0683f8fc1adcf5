namespace AuthAnvilWebLogon
{
    /// <summary>
    /// Numeric result codes and logon error messages. Each ERRORTITLE_ constant goes with the
    /// ERRORTEXT_ constant of the same suffix, shown together as title and body.
    /// </summary>
    public class ErrorCode
    {
        public const int GENERAL_SUCCESS = 0;
        public const int GENERAL_ERROR  = 1;
        /// <summary>
        /// Codes for the impersonation user, kept apart from the general 0 and 1.
        /// </summary>
        public const int IUSER_UNABLETOLOGON = 110;
        public const int IUSER_UNABLETOIMPERSONATE = 111;

        //This is returned by the logon agent and then mimics logon error page behaviors for Forms Authentication
        public const string ERRORTITLE_INVALIDLOGONNAME = "Invalid User Credentials";
	    public const string ERRORTEXT_INVALIDLOGONNAME = "This error is most due to an entry error in the username field";

        //This is returned by the logon agent and then mimics logon error page behaviors for Forms Authentication
	    public const string ERRORTITLE_INVALIDPASSCODELENGTH = "Invalid Passcode Entered";
	    public const string ERRORTEXT_INVALIDPASSCODELENGTH = "The passcode entered falls below minimum length requirements";

        //This is returned by the logon agent and then mimics logon error page behaviors for Forms Authentication
        public const string ERRORTITLE_INVALIDCONFIGURATION = "Web Logon Agent Configuration Error";
	    public const string ERRORTEXT_INVALIDCONFIGURATION = "This error is most likely due an invalid configuration.Please rerun the configuration wizard";

        //This is returned by the logon agent and then mimics logon error page behaviors for Forms Authentication
        public const string ERRORTITLE_NOTINVALIDGROUP = "Not Member Of Authorized Group";
	    public const string ERRORTEXT_NOTINVALIDGROUP = "Unable to verify your membership in an authorized group. Please consult with your administrator.";
	
	    //This is returned by the logon agent and then mimics logon error page behaviors for Forms Authentication
        public const string ERRORTITLE_LOGONATTEMPTREJECTED = "Unable To Log On";
	    public const string ERRORTEXT_LOGONATTEMPTREJECTED = "Please check and re-enter your user name and passcode to try again";

        /// <summary>
        /// Private so the class is never instantiated; it only holds constants.
        /// </summary>
        private ErrorCode()
        {
        }
    }
}
