namespace MailManager
{
    /// <summary>
    /// Mail contract whose only input is the body text, so any other message details are decided by
    /// the implementation.
    /// </summary>
    public interface IMailManager
    {
        /// <summary>
        /// Sends the mail.
        /// </summary>
        /// <param name="mailBody">The mail body.</param>
        void SendMail(string mailBody);
    }
}
