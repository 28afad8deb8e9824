// Stand-in for the commercial DevExpress ASP.NET controls, written from this application's callers.
// Plain System.Web.UI server controls: they render plain HTML, load their posted values, keep their
// state in view state and raise the server events the pages handle. client.js gives each control a
// window object named by ClientInstanceName (else ClientID) with the client methods the pages call.
// A "callback" (PerformCallback and the grid's actions) is a full postback here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxClasses
{
    public delegate void CallbackEventHandlerBase(object sender, CallbackEventArgsBase e);

    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }
    }

    /// <summary>
    /// Client-side handlers by event name: each a JavaScript function expression "function(s,e){...}"
    /// or the name of a global function. One class serves every control; each uses the events it raises.
    /// </summary>
    public class ClientSideEvents
    {
        private readonly Dictionary<string, string> _handlers = new Dictionary<string, string>();

        private string Get(string name)
        {
            string value;
            return _handlers.TryGetValue(name, out value) ? value : string.Empty;
        }

        private void Set(string name, string value)
        {
            _handlers[name] = value;
        }

        [NotifyParentProperty(true)] public string Init { get { return Get("Init"); } set { Set("Init", value); } }
        [NotifyParentProperty(true)] public string Click { get { return Get("Click"); } set { Set("Click", value); } }
        [NotifyParentProperty(true)] public string ValueChanged { get { return Get("ValueChanged"); } set { Set("ValueChanged", value); } }
        [NotifyParentProperty(true)] public string TextChanged { get { return Get("TextChanged"); } set { Set("TextChanged", value); } }
        [NotifyParentProperty(true)] public string SelectedIndexChanged { get { return Get("SelectedIndexChanged"); } set { Set("SelectedIndexChanged", value); } }
        [NotifyParentProperty(true)] public string CheckedChanged { get { return Get("CheckedChanged"); } set { Set("CheckedChanged", value); } }
        [NotifyParentProperty(true)] public string Validation { get { return Get("Validation"); } set { Set("Validation", value); } }
        [NotifyParentProperty(true)] public string BeginCallback { get { return Get("BeginCallback"); } set { Set("BeginCallback", value); } }
        [NotifyParentProperty(true)] public string EndCallback { get { return Get("EndCallback"); } set { Set("EndCallback", value); } }
        [NotifyParentProperty(true)] public string FileUploadComplete { get { return Get("FileUploadComplete"); } set { Set("FileUploadComplete", value); } }

        internal object Save()
        {
            var state = new ArrayList();
            foreach (var pair in _handlers)
            {
                state.Add(pair.Key);
                state.Add(pair.Value);
            }
            return state.ToArray();
        }

        internal void Load(object state)
        {
            var values = state as object[];
            for (int i = 0; values != null && i + 1 < values.Length; i += 2)
                _handlers[(string)values[i]] = (string)values[i + 1];
        }

        internal string ToScript()
        {
            var script = new StringBuilder("{");
            foreach (var pair in _handlers)
            {
                if (string.IsNullOrEmpty(pair.Value))
                    continue;
                if (script.Length > 1)
                    script.Append(",");
                script.Append(pair.Key).Append(":").Append(pair.Value);
            }
            return script.Append("}").ToString();
        }
    }

    /// <summary>
    /// Base of every control: ClientInstanceName, ClientVisible, the client object, the DataBound event
    /// and the extra state (client events, items, settings) each control keeps in view state.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public abstract class ASPxWebControl : WebControl
    {
        private readonly ClientSideEvents _clientSideEvents = new ClientSideEvents();
        private bool _endCallback;

        protected ASPxWebControl() : base(HtmlTextWriterTag.Span)
        {
        }

        protected ASPxWebControl(HtmlTextWriterTag tag) : base(tag)
        {
        }

        public string ClientInstanceName
        {
            get { return (string)ViewState["ClientInstanceName"] ?? string.Empty; }
            set { ViewState["ClientInstanceName"] = value; }
        }

        /// <summary>Rendered but hidden (display:none) when false, so client code can show it.</summary>
        public bool ClientVisible
        {
            get { return (bool?)ViewState["ClientVisible"] ?? true; }
            set { ViewState["ClientVisible"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ClientSideEvents ClientSideEvents
        {
            get { return _clientSideEvents; }
        }

        public event EventHandler DataBound;

        /// <summary>
        /// Runs the control's data-binding expressions, fills it from its data source and raises DataBound.
        /// Called by the page inside a template (e.g. to rebind a list in a grid's edit form) it only
        /// refills and raises DataBound: the template's expressions run when the template is bound.
        /// </summary>
        public override void DataBind()
        {
            if (!InTemplateOutsideBinding())
                base.DataBind();
            BindData();
            OnDataBound(EventArgs.Empty);
        }

        private bool InTemplateOutsideBinding()
        {
            for (Control parent = Parent; Page != null && parent != null; parent = parent.Parent)
            {
                if (parent is IDataItemContainer)
                {
                    try
                    {
                        Page.GetDataItem();
                        return false;
                    }
                    catch (InvalidOperationException)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Fills the control from its data source once the data-binding expressions ran.</summary>
        protected virtual void BindData()
        {
        }

        protected virtual void OnDataBound(EventArgs e)
        {
            if (DataBound != null)
                DataBound(this, e);
        }

        /// <summary>Marks a postback that stands for a callback, so the client raises EndCallback after it.</summary>
        protected void EndCallback()
        {
            _endCallback = true;
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), new object[] { _clientSideEvents.Save(), SaveState() });
        }

        protected override void LoadViewState(object savedState)
        {
            var pair = savedState as Pair;
            if (pair == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(pair.First);
            var extra = (object[])pair.Second;
            _clientSideEvents.Load(extra[0]);
            LoadState(extra[1]);
        }

        protected virtual object SaveState()
        {
            return null;
        }

        protected virtual void LoadState(object state)
        {
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!ClientVisible)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        /// <summary>Client object kind (see client.js) and its properties as a JavaScript object literal.</summary>
        protected abstract string ClientKind { get; }

        protected virtual void AddClientProperties(StringBuilder properties)
        {
        }

        private string _clientScript;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetPostBackEventReference(this, string.Empty);
            Page.ClientScript.RegisterClientScriptBlock(typeof(ASPxWebControl), "client", Script.Library, true);

            var properties = new StringBuilder("{uid:").Append(Script.String(UniqueID));
            if (_endCallback)
                properties.Append(",endCallback:1");
            AddClientProperties(properties);
            properties.Append("}");
            string name = string.IsNullOrEmpty(ClientInstanceName) ? ClientID : ClientInstanceName;
            _clientScript = string.Format("window.ASPx&&ASPx.c({0},{1},{2},{3},{4});", Script.String(ClientKind),
                Script.String(ClientID), Script.String(name), properties, _clientSideEvents.ToScript());

            // Partial (UpdatePanel) postbacks run scripts only through the ScriptManager.
            var scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager != null && scriptManager.IsInAsyncPostBack)
            {
                ScriptManager.RegisterClientScriptBlock(this, typeof(ASPxWebControl), "client", Script.Library, true);
                ScriptManager.RegisterStartupScript(this, typeof(ASPxWebControl), ClientID, _clientScript, true);
                _clientScript = null;
            }
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            if (_clientScript != null)
                writer.Write("<script type=\"text/javascript\">" + _clientScript + "</script>");
        }

        /// <summary>Writes the script that runs the client object's action, e.g. a postback.</summary>
        internal string ClientCall(string method, string argument)
        {
            return string.Format("ASPx.get({0}).{1}({2})", Script.String(ClientID), method, argument == null ? string.Empty : Script.String(argument));
        }
    }

    internal static class Script
    {
        private static string _library;

        public static string Library
        {
            get
            {
                if (_library == null)
                {
                    using (var stream = typeof(Script).Assembly.GetManifestResourceStream("DevExpress.client.js"))
                    using (var reader = new StreamReader(stream))
                        _library = reader.ReadToEnd();
                }
                return _library;
            }
        }

        public static string String(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value ?? string.Empty, true);
        }
    }

    /// <summary>Reads data sources the way the callers hand them over: a DataTable or DataView, an
    /// IDataReader, any IEnumerable, or the ID of a data source control such as an ObjectDataSource.</summary>
    internal static class DataHelper
    {
        public static IEnumerable Resolve(Control owner, object dataSource, string dataSourceID)
        {
            if (dataSource == null && !string.IsNullOrEmpty(dataSourceID))
            {
                IDataSource source = null;
                for (Control container = owner.NamingContainer; container != null && source == null; container = container.NamingContainer)
                    source = container.FindControl(dataSourceID) as IDataSource;
                if (source == null)
                    throw new HttpException("The data source '" + dataSourceID + "' of '" + owner.ID + "' was not found.");
                source.GetView(string.Empty).Select(DataSourceSelectArguments.Empty, data => dataSource = data);
            }
            var listSource = dataSource as IListSource;
            if (listSource != null)
                return listSource.GetList();
            return dataSource as IEnumerable;
        }

        /// <summary>The field names and values of each record; a reader is read to its end and closed.</summary>
        public static List<Dictionary<string, object>> Records(IEnumerable data, out List<string> fields)
        {
            fields = new List<string>();
            var records = new List<Dictionary<string, object>>();
            if (data == null)
                return records;
            var typedList = data as ITypedList;
            if (typedList != null)
                foreach (PropertyDescriptor property in typedList.GetItemProperties(null))
                    fields.Add(property.Name);
            foreach (object item in data)
            {
                var record = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item))
                {
                    if (records.Count == 0 && typedList == null)
                        fields.Add(property.Name);
                    record[property.Name] = property.GetValue(item);
                }
                records.Add(record);
            }
            var reader = data as IDataReader;
            if (reader != null)
                reader.Close();
            return records;
        }

        public static object Field(IDictionary<string, object> record, string field)
        {
            object value;
            return record != null && field != null && record.TryGetValue(field, out value) ? value : null;
        }

        public static bool SameValue(object a, object b)
        {
            if (a == DBNull.Value) a = null;
            if (b == DBNull.Value) b = null;
            if (a == null || b == null)
                return a == null && b == null;
            return string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
        }
    }
}
