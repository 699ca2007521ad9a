/*
 * Builds and sends one HTML email over SMTP from the instance's fields, and reports the outcome
 * through the caller's AppResultSet instead of throwing. The sender and CC start from appSettings
 * when the object is created and the other fields start empty, so callers set them through the
 * properties before calling SendMail. Each send reads the host and credentials from appSettings
 * again, builds a MailMessage while skipping empty fields, sends it, then disposes the message and
 * the client.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Configuration;

namespace DORROVIA.OBDEREL.BusinessLogicLayer
{
    public class Mail
    {
        /// <summary>
        /// Holds the SMTP connection values that GetSmtpSettings reads for each send; a new one is
        /// built on every call and none is cached.
        /// </summary>
        public struct MailSettings
        {
            public string MailServer;
            public int MailPort;
            public string MailUser;
            public string MailPassword;
        }

        /// <summary>
        /// Read once when the instance is created, so later changes to appSettings do not reach an
        /// existing object unless MailFrom is set; the SendMail overload that takes strFrom ignores
        /// this field.
        /// </summary>
        string _frm = System.Configuration.ConfigurationSettings.AppSettings["FromEmail"];
        string _to = "";
        /// <summary>
        /// Also taken from appSettings, so messages carry this CC unless MailCc is set to an empty
        /// string, which the send skips.
        /// </summary>
        string _cc = System.Configuration.ConfigurationSettings.AppSettings["CcEmail"];
        string _bcc = "";
        string _subject = "";
        string _body = "";
        string _mailAttachment = "";
        #region Property

        public string MailFrom
        {
            get { return _frm; }
            set { _frm = value; }
        }
        public string MailTo
        {
            get { return _to; }
            set { _to = value; }
        }
        public string MailCc
        {
            get { return _cc; }
            set { _cc = value; }
        }
        public string MailBcc
        {
            get { return _bcc; }
            set { _bcc = value; }
        }
        public string MailSubject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        public string MailBody
        {
            get { return _body; }
            set { _body = value; }
        }
        public string MailAttachment
        {
            get { return _mailAttachment; }
            set { _mailAttachment = value; }
        }
        #endregion
        #region UserDefined
        private MailSettings GetSmtpSettings()
        {
            MailSettings SmtpSettings = new MailSettings();
            SmtpSettings.MailServer = System.Configuration.ConfigurationManager.AppSettings["SMTPHost"];
            SmtpSettings.MailUser = System.Configuration.ConfigurationManager.AppSettings["Auth_UserName"];
            SmtpSettings.MailPassword = System.Configuration.ConfigurationManager.AppSettings["Auth_Password"];
            // The port is fixed at 25; no appSettings key is read for it, so a different port
            // needs a change here.
            SmtpSettings.MailPort = 25;
            return SmtpSettings;
        }
        private NetworkCredential GetCredentials(MailSettings SmtpSettings)
        {
            NetworkCredential Credentials = new NetworkCredential(SmtpSettings.MailUser, SmtpSettings.MailPassword);
            return Credentials;
        }
        #endregion

        /// <summary>
        /// Success is set to true first and flipped to false with the exception text on any
        /// failure. For example, a malformed From address makes the MailAddress constructor throw,
        /// nothing is sent, and appResultSet.message holds that error.
        /// </summary>
        public void SendMail(ref Common.AppResultSet appResultSet)
        {
            appResultSet.success = true;
            try
            {
                MailSettings SmtpSettings = GetSmtpSettings();

                MailMessage mailMessage = new MailMessage();
                mailMessage.From = new MailAddress(_frm);
                // An empty string means leave the field unset; Add(string) accepts a
                // comma-separated list, so one field can hold several recipients.
                if (_to != "")
                    mailMessage.To.Add(_to);
                if (_cc != "")
                    mailMessage.CC.Add(_cc);
                if (_bcc != "")
                    mailMessage.Bcc.Add(_bcc);
                if (_subject != "")
                    mailMessage.Subject = _subject;
                if (_body != "")
                    mailMessage.Body = _body;
                // The value is used as a file path, and the file is opened when the Attachment is
                // created.
                if (MailAttachment != "")
                {
                    mailMessage.Attachments.Add(new System.Net.Mail.Attachment(MailAttachment));
                }
                // The body is always marked as HTML, so plain text containing markup characters is
                // shown as HTML by the receiving client.
                mailMessage.IsBodyHtml = true;
                SmtpClient smtpClient = new SmtpClient(SmtpSettings.MailServer, SmtpSettings.MailPort);
                smtpClient.Credentials = GetCredentials(SmtpSettings);
                smtpClient.Send(mailMessage);
                mailMessage.Dispose();
                smtpClient.Dispose();
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }

        /// <summary>
        /// Same steps as the other overload except that the sender comes from strFrom, so MailFrom
        /// and its configured default are ignored here and any change to the send steps must be
        /// made in both methods.
        /// </summary>
        public void SendMail(ref Common.AppResultSet appResultSet, string strFrom)
        {
            appResultSet.success = true;
            try
            {
                MailSettings SmtpSettings = GetSmtpSettings();

                MailMessage mailMessage = new MailMessage();
                mailMessage.From = new MailAddress(strFrom);
                if (_to != "")
                    mailMessage.To.Add(_to);
                if (_cc != "")
                    mailMessage.CC.Add(_cc);
                if (_bcc != "")
                    mailMessage.Bcc.Add(_bcc);
                if (_subject != "")
                    mailMessage.Subject = _subject;
                if (_body != "")
                    mailMessage.Body = _body;
                if (MailAttachment != "")
                {
                    mailMessage.Attachments.Add(new System.Net.Mail.Attachment(MailAttachment));
                }
                mailMessage.IsBodyHtml = true;
                SmtpClient smtpClient = new SmtpClient(SmtpSettings.MailServer, SmtpSettings.MailPort);
                smtpClient.Credentials = GetCredentials(SmtpSettings);
                smtpClient.Send(mailMessage);
                mailMessage.Dispose();
                smtpClient.Dispose();
            }
            catch (Exception ex)
            {
                appResultSet.success = false;
                appResultSet.message = ex.Message;
            }
        }
    }
}
