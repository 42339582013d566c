/*
 * Checks an address in two passes. Regex.Replace runs every match of one resource pattern through
 * _AsciiAndSuffix, which turns the second captured group into its ASCII form with IdnMapping and
 * sets the shared flag if that conversion throws. A set flag rejects the address; otherwise the
 * converted text must match a second pattern, ignoring case.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Net.Mail;

namespace GalriLix
{
    ///<summary>Facilities for validating email addresses.</summary>
    internal static class EmailValidator
    {
        #region Data Members -----------------------------------------------------------------------

        private static bool _IsInvalidEmailServer;

        #endregion

        #region Internal Methods -------------------------------------------------------------------

        ///<summary>Returns whether <paramref name="emailAddress"/> is a valid email address.</summary>
        internal static bool IsValidEmail(string emailAddress)
        {
            // The flag is cleared first so that a failure recorded by an earlier call cannot
            // reject this address.
            _IsInvalidEmailServer = false;
            if (string.IsNullOrEmpty(emailAddress))
            {
                return false;
            }

            emailAddress = Regex.Replace(emailAddress, ResourceStrings.LookupString(2419), _AsciiAndSuffix);
            if (_IsInvalidEmailServer)
            {
                return false;
            }

            return Regex.IsMatch(emailAddress, ResourceStrings.LookupString(2408), RegexOptions.IgnoreCase);
        }

        #endregion

        #region Private Methods --------------------------------------------------------------------

        private static string _AsciiAndSuffix(Match match)
        {
            var idnMapping = new IdnMapping();
            var asciiString = match.Groups[2].Value;
            try
            {
                asciiString = idnMapping.GetAscii(asciiString);
            }
            catch (ArgumentException)
            {
                _IsInvalidEmailServer = true;
            }

            // Group 1 is kept as it is and group 2 is swapped for its ASCII form; on failure the
            // original text stays, but the flag already rejects the address.
            return match.Groups[1].Value + asciiString;
        }

        #endregion
    }
}
