// Stand-in for the SharePoint host (Microsoft.SharePoint / Microsoft.SharePoint.Utilities), written
// from what ALMELIX.Utilities calls. It is not SharePoint: there is a context only when the
// application's configuration names a signed-in user (appSetting "SharePointUser"), and SendEmail
// hands the mail to System.Net.Mail with the application's mail settings.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Net.Mail;

namespace Microsoft.SharePoint
{
    public class SPUser
    {
        public string LoginName { get; internal set; }
    }

    public class SPWeb
    {
        public SPUser CurrentUser { get; internal set; }
    }

    public class SPContext
    {
        public SPWeb Web { get; private set; }

        /// <summary>Null unless a signed-in user is configured.</summary>
        public static SPContext Current
        {
            get
            {
                string user = ConfigurationManager.AppSettings["SharePointUser"];
                if (string.IsNullOrEmpty(user))
                    return null;
                return new SPContext { Web = new SPWeb { CurrentUser = new SPUser { LoginName = user } } };
            }
        }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        public static bool SendEmail(SPWeb web, StringDictionary messageHeaders, string messageBody)
        {
            using (MailMessage message = new MailMessage(messageHeaders["from"], messageHeaders["to"], messageHeaders["subject"], messageBody))
            {
                if (!string.IsNullOrEmpty(messageHeaders["cc"]))
                    message.CC.Add(messageHeaders["cc"]);
                if (!string.IsNullOrEmpty(messageHeaders["bcc"]))
                    message.Bcc.Add(messageHeaders["bcc"]);
                message.IsBodyHtml = messageHeaders["content-type"] == "text/html";
                new SmtpClient().Send(message);
            }
            return true;
        }
    }
}
