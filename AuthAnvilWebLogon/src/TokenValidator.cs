/*
 * Calls a SOAP web service over HTTP. The constructor points the SoapHttpClientProtocol base at
 * the given URL, and Authenticate posts a username, a passcode, an authentication type and a site
 * ID as one document-literal wrapped request, then returns the boolean the service answers. The
 * three completed-event argument classes only pass an exception, a cancelled flag and a user state
 * on to AsyncCompletedEventArgs.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace AuthAnvilWebLogon
{
    /// <summary>
    /// Client of the strong-authentication web service at a protected directory's ServiceUrl: a
    /// SOAP call that checks a user's passcode for a site of that service.
    /// </summary>
    [WebServiceBinding(Name = "TokenValidatorSoap", Namespace = "http://tempuri.org/")]
    public class TokenValidator : SoapHttpClientProtocol
    {
        public enum auth
        {
            AUTH_AD_ONLY_LOGON
        }

        public TokenValidator(string url)
        {
            // Invoke posts to Url, so Url must hold the service address before Authenticate is
            // called.
            Url = url;
        }

        [SoapDocumentMethod("http://tempuri.org/Authenticate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool Authenticate(string username, string passcode, int authType, int siteID)
        {
            // The array's order must match the service's parameter order. A SOAP fault from the
            // service comes back as a SoapException thrown by Invoke.
            object[] results = Invoke("Authenticate", new object[] { username, passcode, authType, siteID });
            return (bool)results[0];
        }
    }

    public class AuthenticateCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal AuthenticateCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public class AuthenticateMSCHAP2CompletedEventArgs : AsyncCompletedEventArgs
    {
        internal AuthenticateMSCHAP2CompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    public class VersionCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal VersionCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
