namespace ContactManager
{
    /// <summary>
    /// Configuration items, numbered as ADProxy.SetConfigurationItemValue expects them.
    /// </summary>
    public enum AdObject : byte
    {
        PublicContactList = 1,
        ConfigurationValues = 2,
        MailAccountName = 3,
        MailAccountPassword = 4,
        MailSenderName = 5,
        MailServerIP = 6,
        OCSIP = 7
    }
}
