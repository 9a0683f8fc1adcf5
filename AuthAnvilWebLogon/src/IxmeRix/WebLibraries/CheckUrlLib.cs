using System;
using System.Net;

namespace IxmeRix.WebLibraries
{
    public class CheckUrlLib
    {
        /// <summary>
        /// True when the URL answers an HTTP request with a success status; false when it cannot
        /// be reached, answers with an error status or is not a URL.
        /// </summary>
        public static bool DoesUrlExists(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 10000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
