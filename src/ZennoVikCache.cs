namespace ZennoVik
{
    /// <summary>
    /// Keeps values of the running editor.
    /// </summary>
    public sealed class ZennoVikCache
    {
        private static readonly ZennoVikCache instance = new ZennoVikCache();

        private ZennoVikCache()
        {
        }

        /// <summary>
        /// The one cache of the editor.
        /// </summary>
        public static ZennoVikCache Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The last text searched for with Ctl+F.
        /// </summary>
        public string SearchString { get; set; }

        /// <summary>
        /// Whether the 140 characters must be coloured again.
        /// </summary>
        public bool IsTweetWarningCacheDirty { get; set; }
    }
}
