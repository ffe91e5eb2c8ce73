using System.Reflection;

namespace ZennoVik
{
    /// <summary>
    /// Small helpers of ZennoVik.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// The version of ZennoVik, as the update service names it.
        /// </summary>
        public static string GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
