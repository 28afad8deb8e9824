/*
 * Sends an email either through System.Net.Mail's SmtpClient or through SharePoint's
 * SPUtility.SendEmail. Each route has a short overload that passes empty Cc and Bcc to its full
 * overload. Both full overloads report success as a bool and turn any exception into false instead
 * of throwing.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Mail;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ALMELIX.Utilities.Business
{
    public static class MailHelper
    {
        public static bool SendViaSMTP(string Subject, string Body, bool IsHtml, string From, string To)
        {
            return SendViaSMTP(Subject, Body, IsHtml, From, To, string.Empty, string.Empty);
        }

        public static bool SendViaSMTP(string Subject, string Body, bool IsHtml, string From, string To, string Cc, string Bcc)
        {
            bool sent = false;
            try
            {
                // The parameterless SmtpClient takes its host, port and credentials from the
                // application's mailSettings configuration; To is handed to MailMessage as a
                // string, while Cc and Bcc are each parsed as one MailAddress.
                using(SmtpClient client = new SmtpClient())
                using(MailMessage message = new MailMessage(From, To, Subject, Body))
                {
                    if(!string.IsNullOrEmpty(Cc))
                    {
                        MailAddress cc = new MailAddress(Cc);
                        message.CC.Add(cc);
                    }

                    if(!string.IsNullOrEmpty(Bcc))
                    {
                        MailAddress bcc = new MailAddress(Bcc);
                        message.Bcc.Add(bcc);
                    }

                    message.IsBodyHtml = IsHtml;

                    client.Send(message);
                    // Set only after Send returns, so an invalid address or a delivery error
                    // caught below leaves the result false.
                    sent = true;
                }
            }
            catch(Exception e)
            {
                return sent;
            }
            return sent;
        }

        public static bool SendViaSharePoint(string Subject, string Body, bool IsHtml, string From, string To)
        {
            return SendViaSharePoint(Subject, Body, IsHtml, From, To, string.Empty, string.Empty);
        }

        public static bool SendViaSharePoint(string Subject, string Body, bool IsHtml, string From, string To, string CC, string BCC)
        {
            bool sent = false;

            try
            {
                // Needs a live SharePoint request; outside one SPContext.Current is null, the
                // dereference throws and the method returns false.
                SPWeb web = SPContext.Current.Web;
                StringDictionary headers = new StringDictionary();

                headers.Add("to", To);
                // The cc and bcc headers are added even when empty, as the short overload passes
                // string.Empty.
                headers.Add("cc", CC);
                headers.Add("bcc", BCC);
                headers.Add("from", From);
                headers.Add("subject", Subject);

                // Without this header the body is sent with SharePoint's default content type.
                if(IsHtml) headers.Add("content-type", "text/html");

                sent = SPUtility.SendEmail(web, headers, Body);
            }
            catch(Exception e)
            {
                return sent;
            }

            return sent;
        }
    }
}
