namespace ContactManager
{
    /// <summary>
    /// The mail settings used to send notification mail.
    /// </summary>
    public class ConfigurationValues
    {
        public string MailAccountName { get; set; }
        public string MailAccountPassword { get; set; }
        public string MailSenderName { get; set; }
        public string MailServerIP { get; set; }
    }
}
