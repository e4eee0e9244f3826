namespace ContactManager
{
    /// <summary>
    /// A directory user as the contact list sees it: names, SIP address, the directory and
    /// messaging-server enabled flags, and the server's instance ID.
    /// </summary>
    public class OCSUser
    {
        public string CN { get; set; }
        public string DisplayName { get; set; }
        public string LogonName { get; set; }
        public string Sip { get; set; }
        public bool Enable { get; set; }
        public bool OCSEnable { get; set; }
        public string UserInstanceID { get; set; }
    }
}
