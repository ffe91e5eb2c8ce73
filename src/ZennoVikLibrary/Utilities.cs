using System;

namespace ZennoVikLibrary
{
    /// <summary>
    /// Types and checks shared by the windows of ZennoVik.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Kinds of ZennoVik message boxes.
        /// </summary>
        public enum ZennoVikMessageBoxTypes
        {
            OkInformation,
            Warning,
            YesNoInformation
        }

        /// <summary>
        /// What a UserInput window asks for.
        /// </summary>
        public enum InputTypes
        {
            Search
        }

        /// <summary>
        /// True for an absolute http or https address and a user name and password.
        /// </summary>
        public static bool IsWordpressSettingsValid(string url, string userName, string password)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && !String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password);
        }
    }
}
