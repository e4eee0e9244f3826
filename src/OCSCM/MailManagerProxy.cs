/*
 * Sends notification mail. One overload passes a body to ContactManagerProxy; the other builds a
 * message, sends it over SMTP with the given server and credentials, and reports the result as a
 * byte.
 */
using System;
using System.Net.Mail;
using System.Net;
using System.Windows.Forms;

namespace OCSCM
{
    public class MailManagerProxy : MailManager.IMailManager
    {
        public void SendMail(string mailBody)
        {
            new ContactManager.ContactManagerProxy().SendMail(mailBody);
        }
        /// <summary>
        /// Sends the subject and body to the recipients, which are joined into one string by
        /// ToString before being added.
        /// </summary>
        public byte SendMail(MailAddressCollection recipients, string senderName, string subject, 
            string body, string mailServer, string userName, string password)
        {
            // userName serves as both the sender address and the SMTP login, so it must be a valid
            // mail address. MailAddress throws for an invalid one before the try is entered, so
            // that exception reaches the caller instead of producing 255.
            MailMessage message = new MailMessage();
            message.From = new MailAddress(userName, senderName);
            message.Subject = subject;
            message.To.Add(recipients.ToString());
            message.Body = body;
            SmtpClient smtpClient = new SmtpClient(mailServer);
            // Default credentials are turned off so that the given userName and password are used
            // to authenticate.
            smtpClient.UseDefaultCredentials = false;
            smtpClient.Credentials = new NetworkCredential(userName, password);
            try
            {
                smtpClient.Send(message);
                // Success is shown to the user here as well as being returned as 0.
                MessageBox.Show("Notification email sent successfully", "OCSCM",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return 0; //"Notification email sent successfully"
            }
            catch (Exception)
            {
                // Failures return 255, an error already reported.
                MessageBox.Show("Error in sending notification mail", "OCSCM",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 255;
            }
        }
    }
}
