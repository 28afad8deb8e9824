// Stand-in for the commercial DevExpress ASP.NET controls, written from this application's callers:
// the callback panel, the loading panel and the upload control.
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxCallbackPanel
{
    /// <summary>
    /// A panel whose content the server renews on PerformCallback(parameter): here a postback that raises
    /// Callback; the client raises EndCallback once the page is back. Its content is its child controls.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class ASPxCallbackPanel : ASPxWebControl, INamingContainer, IPostBackEventHandler
    {
        public ASPxCallbackPanel() : base(HtmlTextWriterTag.Div)
        {
        }

        public event CallbackEventHandlerBase Callback;

        protected override string ClientKind
        {
            get { return "panel"; }
        }

        /// <summary>
        /// Runs inside a full page postback, so the whole page renders again and changes that
        /// Callback makes to controls outside the panel show on the client. DevExpress instead
        /// sends a callback that returns only the panel's content.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument != null && eventArgument.StartsWith("CB|") && Callback != null)
                Callback(this, new CallbackEventArgsBase(eventArgument.Substring(3)));
            EndCallback();
        }
    }
}

namespace DevExpress.Web.ASPxLoadingPanel
{
    /// <summary>A "loading" box, hidden until the client calls Show() (Hide() hides it again).</summary>
    public class ASPxLoadingPanel : ASPxWebControl
    {
        public ASPxLoadingPanel() : base(HtmlTextWriterTag.Div)
        {
        }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? "Loading&hellip;"; }
            set { ViewState["Text"] = value; }
        }

        /// <summary>Greys out the page behind the box while shown.</summary>
        public bool Modal
        {
            get { return (bool?)ViewState["Modal"] ?? false; }
            set { ViewState["Modal"] = value; }
        }

        protected override string ClientKind
        {
            get { return "loading"; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "fixed");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Left, "0");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Top, "0");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.ZIndex, "10000");
            if (Modal)
                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "rgba(128,128,128,0.4)");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.Position, "absolute");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Left, "50%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Top, "40%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "#fff");
            writer.AddStyleAttribute("border", "1px solid #888");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "12px 20px");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.Write(Text);
            writer.RenderEndTag();
        }
    }
}

namespace DevExpress.Web.ASPxUploadControl
{
    public class UploadedFile
    {
        private readonly HttpPostedFile _file;
        private byte[] _bytes;

        internal UploadedFile(HttpPostedFile file)
        {
            _file = file;
        }

        public string FileName
        {
            get { return Path.GetFileName(_file.FileName); }
        }

        public byte[] FileBytes
        {
            get
            {
                if (_bytes == null)
                {
                    _bytes = new byte[_file.ContentLength];
                    _file.InputStream.Position = 0;
                    int read = 0;
                    while (read < _bytes.Length)
                        read += _file.InputStream.Read(_bytes, read, _bytes.Length - read);
                }
                return _bytes;
            }
        }
    }

    public delegate void FileUploadCompleteEventHandler(object sender, FileUploadCompleteEventArgs e);

    public class FileUploadCompleteEventArgs : EventArgs
    {
        public FileUploadCompleteEventArgs(UploadedFile uploadedFile)
        {
            UploadedFile = uploadedFile;
            IsValid = true;
            ErrorText = string.Empty;
            CallbackData = string.Empty;
        }

        public UploadedFile UploadedFile { get; private set; }

        public bool IsValid { get; set; }

        public string ErrorText { get; set; }

        /// <summary>Handed to the client FileUploadComplete event as e.callbackData.</summary>
        public string CallbackData { get; set; }
    }

    public class UploadButtonProperties
    {
        public UploadButtonProperties()
        {
            Text = "Upload";
        }

        [NotifyParentProperty(true)] public string Text { get; set; }
    }

    /// <summary>
    /// A file box. Upload() on the client (or the upload button) posts the page with the file;
    /// the server raises FileUploadComplete, then the client raises FileUploadComplete with
    /// e.isValid, e.errorText and e.callbackData.
    /// </summary>
    public class ASPxUploadControl : ASPxWebControl, IPostBackEventHandler
    {
        private readonly UploadButtonProperties _uploadButton = new UploadButtonProperties();
        private FileUploadCompleteEventArgs _result;

        public bool ShowUploadButton
        {
            get { return (bool?)ViewState["ShowUploadButton"] ?? false; }
            set { ViewState["ShowUploadButton"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public UploadButtonProperties UploadButton
        {
            get { return _uploadButton; }
        }

        public event FileUploadCompleteEventHandler FileUploadComplete;

        protected override string ClientKind
        {
            get { return "upload"; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page.Form != null)
                Page.Form.Enctype = "multipart/form-data";
            // A file cannot go with a partial (UpdatePanel) postback.
            var scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager != null)
                scriptManager.RegisterPostBackControl(this);
        }

        protected override void AddClientProperties(StringBuilder properties)
        {
            if (_result != null)
                properties.AppendFormat(",uploaded:{{isValid:{0},errorText:{1},callbackData:{2}}}", _result.IsValid ? "true" : "false",
                    Script.String(_result.ErrorText), Script.String(_result.CallbackData));
        }

        /// <summary>
        /// Runs in a full page postback, so changes that FileUploadComplete handlers make to any
        /// control on the page are rendered. DevExpress sends the file in its own request, and
        /// there changes to other controls are not sent back. A post whose file box is empty, or
        /// that carries no file under this UniqueID, raises no event and leaves _result null, so no
        /// uploaded data reaches the client.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            HttpPostedFile file = Page.Request.Files[UniqueID];
            if (file == null || string.IsNullOrEmpty(file.FileName))
                return;
            _result = new FileUploadCompleteEventArgs(new UploadedFile(file));
            if (FileUploadComplete != null)
                FileUploadComplete(this, _result);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (ShowUploadButton)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, UploadButton.Text);
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ClientCall("Upload", null));
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
            if (_result != null && !_result.IsValid)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "red");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(_result.ErrorText);
                writer.RenderEndTag();
            }
        }
    }
}
