/*
 * Sends one message per call: the sender is always smtpUser, every address in toRecipients goes to
 * To, and every path in attachmentPaths becomes an attachment before the single Send.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace LORVARA
{
    /// <summary>
    /// Envia e-mails pelo servidor SMTP informado (porta 587, SSL), em nome de smtpUser.
    /// </summary>
    internal class _Email
    {
        private readonly string smtpServer, smtpUser, smtpPassword;

        public _Email(string smtpServer, string smtpUser, string smtpPassword)
        {
            this.smtpServer = smtpServer;
            this.smtpUser = smtpUser;
            this.smtpPassword = smtpPassword;
        }

        public void SendEmail(List<string> toRecipients, string subject, string body, List<string> attachmentPaths)
        {
            // The using blocks dispose the client and the message even when Send throws, and
            // disposing the message also releases the attachments' files.
            using (MailMessage mensagem = new MailMessage { From = new MailAddress(smtpUser), Subject = subject, Body = body })
            using (SmtpClient cliente = new SmtpClient(smtpServer, 587) { EnableSsl = true, Credentials = new NetworkCredential(smtpUser, smtpPassword) })
            {
                // A null list throws here, and an empty toRecipients makes Send throw, because a
                // message needs at least one recipient.
                foreach (string destinatario in toRecipients)
                    mensagem.To.Add(destinatario);

                foreach (string anexo in attachmentPaths)
                    mensagem.Attachments.Add(new Attachment(anexo));

                cliente.Send(mensagem);
            }
        }
    }
}
