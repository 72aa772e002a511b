namespace nvmver
{
    /// <summary>
    /// Serialized as the version settings file; every field must stay public for XmlSerializer.
    /// </summary>
    public class TVersionInfo
    {
        public int CurrVersion;     // VVVRR  VVV=Major Version  RR=Release/Minor Version
        public int Build;           // BBBB   Build number
        /// <summary>
        /// Non-zero means the current build was marked used; the next run then bumps Build and
        /// clears this.
        /// </summary>
        public int VersionUsed;     // If version information has been used
        public int AppID;           // Application ID
        public string LastVersionDate;
        public string LastVerStr;
    }
}
