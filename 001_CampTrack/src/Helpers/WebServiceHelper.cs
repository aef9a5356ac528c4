/*
 * Checks text for a dotted four-part numeric address, returning the trimmed address on success or
 * a message starting with "Error: " on failure.
 */
using System;
using CampTrack.Common;
using Xamarin.Forms;

namespace CampTrack.Helpers
{
    class WebServiceHelper
    {
        public static string ValidateIpAddress(string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                return "Error: IP Address is required";
            }

            ipAddress = ipAddress.Trim();
            string[] bytes = ipAddress.Split('.');
            if (bytes.Length != 4)
            {
                return "Error: Wrong number of dots in IP address; IP Address format is n.n.n.n";
            }

            int Result = 0;
            foreach (string b in bytes)
            {
                if (b.Length == 0 || !Int32.TryParse(b, out Result))
                {
                    return ("Error: IP address not numeric; IP Address format is n.n.n.n");
                }
            }

            return ipAddress;

        }


    }
}
