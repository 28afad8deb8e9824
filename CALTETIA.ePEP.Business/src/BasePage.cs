/*
 * Keeps per-user case state (case ID, read-only flag, case name, case XML) and the username in
 * session, so that pages deriving from it share them across requests. The culture chosen through
 * SetCulture is saved in session and applied again by InitializeCulture on each later request. The
 * Script methods return jQuery snippets as plain text, without script tags, for a page to
 * register.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;

namespace CALTETIA.ePEP.Business
{
    public class BasePage : Page
    {
        /// <summary>
        /// Returns no value when the session key is absent; otherwise the stored object goes
        /// through Convert.ToInt32. Assigning null stores null, so the getter reports no case
        /// again.
        /// </summary>
        protected int? CurrentCaseID
        {
            get
            {
                if (Session["ePEPCaseID"] == null)
                    return new Nullable<int>();

                return Convert.ToInt32(Session["ePEPCaseID"]);
            }
            set
            {
                Session["ePEPCaseID"] = value;
            }
        }

        /// <summary>
        /// An unset flag reads as false, so a case is writable unless it was explicitly marked
        /// read-only.
        /// </summary>
        protected bool CurrentCaseReadOnly
        {
            get
            {
                if (Session["ePEPCaseReadOnly"] == null)
                    return false;

                return Convert.ToBoolean(Session["ePEPCaseReadOnly"]);
            }
            set
            {
                Session["ePEPCaseReadOnly"] = value;
            }
        }

        /// <summary>
        /// Convert.ToString turns a missing session entry into an empty string, so this never
        /// returns null.
        /// </summary>
        protected string CurrentCaseName
        {
            get
            {
                return Convert.ToString(Session["ePEPCaseName"]);
            }
            set
            {
                Session["ePEPCaseName"] = value;
            }
        }

        protected string CurrentCaseXML
        {
            get
            {
                return Convert.ToString(Session["ePEPCaseXML"]);
            }
            set
            {
                Session["ePEPCaseXML"] = value;
            }
        }

        protected string Username
        {
            get
            {
                return Convert.ToString(Session["Username"]);
            }
            set
            {
                Session["Username"] = value;
            }
        }

        /// <summary>
        /// Depends only on Username, so setting Username to null or an empty string counts as
        /// logging out.
        /// </summary>
        protected bool LoggedIn
        {
            get
            {
                return !string.IsNullOrEmpty(Username);
            }
        }

        /// <summary>
        /// A missing "Online" key means online. A present key must parse as a boolean ("true" or
        /// "false"), or Convert.ToBoolean throws.
        /// </summary>
        protected bool ApplicationOnline
        {
            get
            {
                return !System.Configuration.ConfigurationManager.AppSettings.AllKeys.Contains("Online") || Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["Online"]);
            }
        }

        /// <summary>
        /// Runs early in the page lifecycle, before controls load, so resources and formatting
        /// follow the saved culture. The saved culture is applied only when both session values
        /// exist.
        /// </summary>
        protected override void InitializeCulture()
        {
            if ((Session["MyUICulture"] != null) && (Session["MyCulture"] != null))
            {
                Thread.CurrentThread.CurrentUICulture = (CultureInfo)Session["MyUICulture"];
                Thread.CurrentThread.CurrentCulture = (CultureInfo)Session["MyCulture"];
            }
            base.InitializeCulture();
        }

        /// <summary>
        /// The name sets the UI culture used for resource lookup, and the locale sets the culture
        /// used for number and date formatting. An unknown name throws before anything is written
        /// to session.
        /// </summary>
        protected void SetCulture(string name, string locale)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(locale);
            // prepare to save to the Session
            Session["MyUICulture"] = Thread.CurrentThread.CurrentUICulture;
            Session["MyCulture"] = Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Callbacks are skipped, so only full requests without a case ID get sent to the case
        /// information page.
        /// </summary>
        protected void SessionExpiredRedirect()
        {
            if (!IsCallback)
            {
                if (!CurrentCaseID.HasValue)
                {
                    Response.Redirect("CaseInformation.aspx");
                }
            }
        }

        protected string ScriptFancyBox()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("$('a.tooltip').fancybox({");
            script.AppendLine("'hideOnContentClick': true,");
            script.AppendLine("'frameWidth': 400,");
            script.AppendLine("'frameHeight': 600");
            script.AppendLine("});");

            return script.ToString();
        }

        /// <summary>
        /// Headers starting with ArrowExpand (collapsed) open on their first click, and headers
        /// starting with ArrowClose (expanded) close on theirs. Each handler swaps the arrow class
        /// and shows or hides the spacer to match. The binding a header gets depends on its class
        /// at the moment the script runs.
        /// </summary>
        protected string ScriptCollapsiblePanel()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("$('DIV.CollapsibleContainer > DIV.CollapsibleHeader > DIV.ArrowExpand').parent().toggle(");
            script.AppendLine("function() {");
            script.AppendLine("$(this).next('DIV.CollapsibleContent').show('medium');");
            script.AppendLine("$(this).nextAll('DIV.Spacer').hide();");
            script.AppendLine("$(this).children('DIV.ArrowExpand').attr('class', 'ArrowClose');");
            script.AppendLine("},");
            script.AppendLine("function() {");
            script.AppendLine("$(this).next('DIV.CollapsibleContent').hide('medium');");
            script.AppendLine("$(this).nextAll('DIV.Spacer').show();");
            script.AppendLine("$(this).children('DIV.ArrowClose').attr('class', 'ArrowExpand');");
            script.AppendLine("});");

            script.AppendLine("$('DIV.CollapsibleContainer > DIV.CollapsibleHeader > DIV.ArrowClose').parent().toggle(");
            script.AppendLine("function() {");
            script.AppendLine("$(this).next('DIV.CollapsibleContent').hide('medium');");
            script.AppendLine("$(this).nextAll('DIV.Spacer').show();");
            script.AppendLine("$(this).children('DIV.ArrowClose').attr('class', 'ArrowExpand');");
            script.AppendLine("},");
            script.AppendLine("function() {");
            script.AppendLine("$(this).next('DIV.CollapsibleContent').show('medium');");
            script.AppendLine("$(this).nextAll('DIV.Spacer').hide();");
            script.AppendLine("$(this).children('DIV.ArrowExpand').attr('class', 'ArrowClose');");
            script.AppendLine("});");

            return script.ToString();
        }

        /// <summary>
        /// Scrolls the parent window's body, so it only takes effect when this page is shown inside
        /// a frame.
        /// </summary>
        protected string ScriptScrollToTop()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("window.parent.$('body').animate({scrollTop:0}, 'fast');");

            return script.ToString();
        }
    }
}
