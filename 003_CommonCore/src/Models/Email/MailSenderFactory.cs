using Common.Core.Interfaces;

namespace Common.Core.Models.Email
{
    /// <summary>
    /// Gives the mail sender of this system.
    /// </summary>
    public class MailSenderFactory
    {
        public static MailSenderFactory Instance { get; } = new MailSenderFactory();

        public IMailSender GetMailSender()
        {
            return new MapiMailSender();
        }
    }
}
