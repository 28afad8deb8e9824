// Stand-in for the commercial DevExpress ASP.NET controls, written from this application's callers:
// the editors (label, text box, button, check box, hyperlink, combo box, list box, radio button list,
// validation summary), their items and their validation settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    #region Validation settings

    public class RequiredFieldValidationPattern
    {
        [NotifyParentProperty(true)] public bool IsRequired { get; set; }
        [NotifyParentProperty(true)] public string ErrorText { get; set; }
    }

    public class RegularExpressionValidationPattern
    {
        [NotifyParentProperty(true)] public string ValidationExpression { get; set; }
        [NotifyParentProperty(true)] public string ErrorText { get; set; }
    }

    public class ValidationSettings
    {
        private readonly RequiredFieldValidationPattern _requiredField = new RequiredFieldValidationPattern();
        private readonly RegularExpressionValidationPattern _regularExpression = new RegularExpressionValidationPattern();

        public ValidationSettings()
        {
            ValidationGroup = string.Empty;
            ErrorText = "Invalid value";
        }

        [NotifyParentProperty(true)] public string ValidationGroup { get; set; }

        /// <summary>The error shown when a rule fails that has no error text of its own.</summary>
        [NotifyParentProperty(true)] public string ErrorText { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public RequiredFieldValidationPattern RequiredField { get { return _requiredField; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
        public RegularExpressionValidationPattern RegularExpression { get { return _regularExpression; } }

        internal bool HasRules
        {
            get { return RequiredField.IsRequired || !string.IsNullOrEmpty(RegularExpression.ValidationExpression); }
        }

        internal object Save()
        {
            return new object[] { ValidationGroup, ErrorText, RequiredField.IsRequired, RequiredField.ErrorText, RegularExpression.ValidationExpression, RegularExpression.ErrorText };
        }

        internal void Load(object state)
        {
            var values = (object[])state;
            ValidationGroup = (string)values[0];
            ErrorText = (string)values[1];
            RequiredField.IsRequired = (bool)values[2];
            RequiredField.ErrorText = (string)values[3];
            RegularExpression.ValidationExpression = (string)values[4];
            RegularExpression.ErrorText = (string)values[5];
        }
    }

    #endregion

    #region Base editor

    /// <summary>
    /// An editor: a value posted back, and validation by ValidationSettings. A required editor fails
    /// when empty; a regular expression must match the whole text (an empty text is not checked).
    /// The client checks the same rules before a button of the same ValidationGroup posts back, and
    /// the server checks them again before that button's Click.
    /// </summary>
    public abstract class ASPxEdit : ASPxWebControl, IPostBackDataHandler
    {
        private readonly ValidationSettings _validationSettings = new ValidationSettings();
        private string _errorText;

        protected ASPxEdit()
        {
            IsValid = true;
        }

        public abstract object Value { get; set; }

        public bool AutoPostBack
        {
            get { return (bool?)ViewState["AutoPostBack"] ?? false; }
            set { ViewState["AutoPostBack"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ValidationSettings ValidationSettings
        {
            get { return _validationSettings; }
        }

        public bool IsValid { get; set; }

        public string ErrorText
        {
            get { return _errorText ?? ValidationSettings.ErrorText; }
            set { _errorText = value; }
        }

        /// <summary>The text the regular expression is matched against.</summary>
        protected virtual string ValidationText
        {
            get { return Convert.ToString(Value); }
        }

        /// <summary>
        /// Only the required and regular-expression rules are checked here, and no server
        /// Validation event is raised. In DevExpress, Validate also raises the editor's Validation
        /// event, so a handler can set the result and error text itself.
        /// </summary>
        public void Validate()
        {
            IsValid = true;
            string text = ValidationText ?? string.Empty;
            if (ValidationSettings.RequiredField.IsRequired && text.Length == 0)
                Fail(ValidationSettings.RequiredField.ErrorText);
            else if (text.Length > 0 && !string.IsNullOrEmpty(ValidationSettings.RegularExpression.ValidationExpression))
            {
                Match match = Regex.Match(text, ValidationSettings.RegularExpression.ValidationExpression);
                if (!match.Success || match.Index != 0 || match.Length != text.Length)
                    Fail(ValidationSettings.RegularExpression.ErrorText);
            }
        }

        private void Fail(string errorText)
        {
            IsValid = false;
            _errorText = string.IsNullOrEmpty(errorText) ? ValidationSettings.ErrorText : errorText;
        }

        /// <summary>Validates the group's editors under root that are shown (Visible and ClientVisible); true when all are valid.</summary>
        public static bool ValidateGroup(Control root, string validationGroup)
        {
            bool valid = true;
            foreach (ASPxEdit edit in Editors(root))
            {
                if (edit.Visible && edit.ClientVisible && string.Equals(edit.ValidationSettings.ValidationGroup ?? string.Empty, validationGroup ?? string.Empty))
                {
                    edit.Validate();
                    valid &= edit.IsValid;
                }
            }
            return valid;
        }

        internal static IEnumerable<ASPxEdit> Editors(Control root)
        {
            foreach (Control control in root.Controls)
            {
                var edit = control as ASPxEdit;
                if (edit != null)
                    yield return edit;
                foreach (ASPxEdit child in Editors(control))
                    yield return child;
            }
        }

        protected override object SaveState()
        {
            return new object[] { _validationSettings.Save(), SaveEditState() };
        }

        protected override void LoadState(object state)
        {
            var values = (object[])state;
            _validationSettings.Load(values[0]);
            LoadEditState(values[1]);
        }

        protected virtual object SaveEditState()
        {
            return null;
        }

        protected virtual void LoadEditState(object state)
        {
        }

        protected override void AddClientProperties(StringBuilder properties)
        {
            if (AutoPostBack)
                properties.Append(",autoPostBack:1");
            if (ValidationSettings.HasRules || !string.IsNullOrEmpty(ClientSideEvents.Validation))
            {
                properties.AppendFormat(",validation:{{group:{0},required:{1},requiredText:{2},expression:{3},expressionText:{4},errorText:{5}}}",
                    Script.String(ValidationSettings.ValidationGroup), ValidationSettings.RequiredField.IsRequired ? 1 : 0,
                    Script.String(ValidationSettings.RequiredField.ErrorText), Script.String(ValidationSettings.RegularExpression.ValidationExpression),
                    Script.String(ValidationSettings.RegularExpression.ErrorText), Script.String(ValidationSettings.ErrorText));
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, ClientVisible ? "inline-block" : "none");
        }

        /// <summary>The error text beside the editor, shown when it is invalid.</summary>
        protected void RenderError(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_E");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxeErrorText");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "red");
            if (IsValid)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.WriteEncodedText(IsValid ? string.Empty : ErrorText);
            writer.RenderEndTag();
        }

        /// <summary>The client handler an input element calls when its value changes.</summary>
        protected string ChangeScript
        {
            get { return "ASPx.get(" + Script.String(ClientID) + ").changed()"; }
        }

        protected void RequirePostBack()
        {
            if (IsEnabled)
                Page.RegisterRequiresPostBack(this);
        }

        public virtual bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            return false;
        }

        public virtual void RaisePostDataChangedEvent()
        {
        }
    }

    #endregion

    #region Label, hyperlink, button

    public class ASPxLabel : ASPxWebControl
    {
        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        public object Value
        {
            get { return Text; }
            set { Text = Convert.ToString(value); }
        }

        /// <summary>When true (the default) the text is shown as text, else as HTML.</summary>
        public bool EncodeHtml
        {
            get { return (bool?)ViewState["EncodeHtml"] ?? true; }
            set { ViewState["EncodeHtml"] = value; }
        }

        protected override string ClientKind
        {
            get { return "label"; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(EncodeHtml ? HttpUtility.HtmlEncode(Text) : Text);
        }
    }

    public class ASPxHyperLink : ASPxWebControl
    {
        public ASPxHyperLink() : base(HtmlTextWriterTag.A)
        {
        }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        public string NavigateUrl
        {
            get { return (string)ViewState["NavigateUrl"] ?? string.Empty; }
            set { ViewState["NavigateUrl"] = value; }
        }

        public string Target
        {
            get { return (string)ViewState["Target"] ?? string.Empty; }
            set { ViewState["Target"] = value; }
        }

        protected override string ClientKind
        {
            get { return "link"; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (IsEnabled && NavigateUrl.Length > 0)
                writer.AddAttribute(HtmlTextWriterAttribute.Href, NavigateUrl.StartsWith("~") ? ResolveClientUrl(NavigateUrl) : NavigateUrl);
            if (Target.Length > 0)
                writer.AddAttribute(HtmlTextWriterAttribute.Target, Target);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text);
        }
    }

    /// <summary>
    /// A button. A click validates the editors of its ValidationGroup (CausesValidation) and raises the
    /// client Click (e.processOnServer = false keeps it on the client); then, with AutoPostBack, posts back
    /// and raises Click on the server unless an editor of the group is invalid there.
    /// </summary>
    [DefaultEvent("Click")]
    public class ASPxButton : ASPxWebControl, IPostBackEventHandler
    {
        public ASPxButton() : base(HtmlTextWriterTag.Input)
        {
        }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        public bool CausesValidation
        {
            get { return (bool?)ViewState["CausesValidation"] ?? true; }
            set { ViewState["CausesValidation"] = value; }
        }

        public string ValidationGroup
        {
            get { return (string)ViewState["ValidationGroup"] ?? string.Empty; }
            set { ViewState["ValidationGroup"] = value; }
        }

        public bool AutoPostBack
        {
            get { return (bool?)ViewState["AutoPostBack"] ?? true; }
            set { ViewState["AutoPostBack"] = value; }
        }

        public event EventHandler Click;

        protected override string ClientKind
        {
            get { return "button"; }
        }

        protected override void AddClientProperties(StringBuilder properties)
        {
            properties.AppendFormat(",autoPostBack:{0},causesValidation:{1},group:{2}", AutoPostBack ? 1 : 0, CausesValidation ? 1 : 0, Script.String(ValidationGroup));
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ClientCall("DoClick", null) + ";return false;");
            base.AddAttributesToRender(writer);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (CausesValidation && !ASPxEdit.ValidateGroup(Page, ValidationGroup))
                return;
            OnClick(EventArgs.Empty);
        }

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }
    }

    #endregion

    #region Text box, check box

    public class ASPxTextBox : ASPxEdit
    {
        /// <summary>The value: what was set (e.g. a bound number) or the posted text; null when empty.</summary>
        public override object Value
        {
            get { return ViewState["Value"]; }
            set { ViewState["Value"] = value == DBNull.Value || (value as string) == string.Empty ? null : value; }
        }

        public string Text
        {
            get { return Convert.ToString(Value) ?? string.Empty; }
            set { Value = value; }
        }

        public int MaxLength
        {
            get { return (int?)ViewState["MaxLength"] ?? 0; }
            set { ViewState["MaxLength"] = value; }
        }

        protected override string ClientKind
        {
            get { return "text"; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (MaxLength > 0)
                writer.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString(CultureInfo.InvariantCulture));
            if (!IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (!Width.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddAttribute(HtmlTextWriterAttribute.Onchange, ChangeScript);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            RenderError(writer);
        }

        public override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Text)
                return false;
            Value = posted;
            return true;
        }
    }

    public class ASPxCheckBox : ASPxEdit
    {
        public bool Checked
        {
            get { return (bool?)ViewState["Checked"] ?? false; }
            set { ViewState["Checked"] = value; }
        }

        public override object Value
        {
            get { return Checked; }
            set { Checked = value != null && value != DBNull.Value && Convert.ToBoolean(value); }
        }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        protected override string ClientKind
        {
            get { return "check"; }
        }

        protected override string ValidationText
        {
            get { return Checked ? "true" : string.Empty; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RequirePostBack();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, "C");
            if (Checked)
                writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            if (!IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ChangeScript);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (Text.Length > 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.For, ClientID + "_I");
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.WriteEncodedText(Text);
                writer.RenderEndTag();
            }
            RenderError(writer);
        }

        public override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            bool posted = postCollection[postDataKey] != null;
            if (posted == Checked)
                return false;
            Checked = posted;
            return true;
        }
    }

    #endregion

    #region List items

    /// <summary>
    /// An item: Text, Value, and every field of the record it was bound from (GetValue / SetValue).
    /// Value is read converted to the owning editor's ValueType.
    /// </summary>
    public class ListEditItem
    {
        private object _value;
        private Dictionary<string, object> _fields;
        private bool _selected;

        public ListEditItem()
        {
            Text = string.Empty;
        }

        public ListEditItem(string text, object value) : this()
        {
            Text = text;
            _value = value;
        }

        internal ASPxListEdit Owner { get; set; }

        public string Text { get; set; }

        public object Value
        {
            get { return Owner == null ? _value : Owner.ConvertValue(_value); }
            set { _value = value; }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (value && Owner != null && !Owner.MultipleSelection)
                    Owner.ClearSelection();
                _selected = value;
            }
        }

        public int Index
        {
            get { return Owner == null ? -1 : Owner.Items.IndexOf(this); }
        }

        public object GetValue(string fieldName)
        {
            object value;
            if (_fields != null && _fields.TryGetValue(fieldName, out value))
                return value;
            if (Owner != null && string.Equals(fieldName, Owner.TextField, StringComparison.OrdinalIgnoreCase))
                return Text;
            if (Owner != null && string.Equals(fieldName, Owner.ValueField, StringComparison.OrdinalIgnoreCase))
                return Value;
            return null;
        }

        public void SetValue(string fieldName, object value)
        {
            if (_fields == null)
                _fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            _fields[fieldName] = value;
            if (Owner != null && string.Equals(fieldName, Owner.TextField, StringComparison.OrdinalIgnoreCase))
                Text = Convert.ToString(value);
            if (Owner != null && string.Equals(fieldName, Owner.ValueField, StringComparison.OrdinalIgnoreCase))
                _value = value;
        }

        internal object Save()
        {
            var fields = new ArrayList();
            if (_fields != null)
                foreach (var pair in _fields)
                {
                    fields.Add(pair.Key);
                    fields.Add(pair.Value);
                }
            return new object[] { Text, _value, _selected, fields.ToArray() };
        }

        internal static ListEditItem Load(object state)
        {
            var values = (object[])state;
            var item = new ListEditItem((string)values[0], values[1]) { _selected = (bool)values[2] };
            var fields = (object[])values[3];
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                if (item._fields == null)
                    item._fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                item._fields[(string)fields[i]] = fields[i + 1];
            }
            return item;
        }

        internal void SetFields(Dictionary<string, object> fields)
        {
            _fields = fields;
        }
    }

    public class ListEditItemCollection : Collection<ListEditItem>
    {
        private readonly ASPxListEdit _owner;

        internal ListEditItemCollection(ASPxListEdit owner)
        {
            _owner = owner;
        }

        public ListEditItem Add(string text, object value)
        {
            var item = new ListEditItem(text, value);
            Add(item);
            return item;
        }

        public ListEditItem Add(string text)
        {
            return Add(text, text);
        }

        /// <summary>The first item whose value equals the given one (compared as invariant text).</summary>
        public ListEditItem FindByValue(object value)
        {
            return this.FirstOrDefault(item => DataHelper.SameValue(item.Value, value));
        }

        public ListEditItem FindByText(string text)
        {
            return this.FirstOrDefault(item => item.Text == text);
        }

        protected override void InsertItem(int index, ListEditItem item)
        {
            item.Owner = _owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, ListEditItem item)
        {
            item.Owner = _owner;
            base.SetItem(index, item);
        }
    }

    /// <summary>Reads "System.Int32" and the like from markup into the ValueType property.</summary>
    public class ValueTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var name = value as string;
            return name != null ? Type.GetType(name, true, true) : base.ConvertFrom(context, culture, value);
        }
    }

    #endregion

    #region List editors

    public enum ListEditSelectionMode
    {
        Single,
        Multiple,
        CheckColumn
    }

    /// <summary>
    /// An editor with items: declared in markup (Items) or bound (DataSource or DataSourceID, TextField,
    /// ValueField); every field of a bound record is kept on its item. Values are converted to ValueType
    /// (String unless set). Items and selection are kept in view state.
    /// </summary>
    [DefaultEvent("SelectedIndexChanged")]
    public abstract class ASPxListEdit : ASPxEdit
    {
        private readonly ListEditItemCollection _items;
        private Type _valueType = typeof(string);
        private object _pendingValue;
        private bool _hasPendingValue;

        protected ASPxListEdit()
        {
            _items = new ListEditItemCollection(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListEditItemCollection Items
        {
            get { return _items; }
        }

        [Browsable(false)]
        public object DataSource { get; set; }

        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? string.Empty; }
            set { ViewState["DataSourceID"] = value; }
        }

        public string TextField
        {
            get { return (string)ViewState["TextField"] ?? string.Empty; }
            set { ViewState["TextField"] = value; }
        }

        public string ValueField
        {
            get { return (string)ViewState["ValueField"] ?? string.Empty; }
            set { ViewState["ValueField"] = value; }
        }

        [TypeConverter(typeof(ValueTypeConverter))]
        public Type ValueType
        {
            get { return _valueType; }
            set { _valueType = value ?? typeof(string); }
        }

        internal virtual bool MultipleSelection
        {
            get { return false; }
        }

        public event EventHandler SelectedIndexChanged;

        internal object ConvertValue(object value)
        {
            if (value == null || value == DBNull.Value)
                return null;
            if (ValueType.IsInstanceOfType(value))
                return value;
            try
            {
                return Convert.ChangeType(value, ValueType, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return value;
            }
        }

        internal void ClearSelection()
        {
            foreach (ListEditItem item in Items)
                item.Selected = false;
        }

        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Items.Count; i++)
                    if (Items[i].Selected)
                        return i;
                return -1;
            }
            set
            {
                _hasPendingValue = false;
                ClearSelection();
                if (value >= 0 && value < Items.Count)
                    Items[value].Selected = true;
            }
        }

        public ListEditItem SelectedItem
        {
            get { return SelectedIndex < 0 ? null : Items[SelectedIndex]; }
            set { SelectedIndex = value == null ? -1 : Items.IndexOf(value); }
        }

        /// <summary>The selected item's value. A value set before the items are bound is selected once they are.</summary>
        public override object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set
            {
                ListEditItem item = Items.FindByValue(value);
                SelectedItem = item;
                if (item == null && value != null && value != DBNull.Value)
                {
                    _pendingValue = value;
                    _hasPendingValue = true;
                }
            }
        }

        public string Text
        {
            get { return SelectedItem == null ? string.Empty : SelectedItem.Text; }
        }

        protected override string ValidationText
        {
            get { return SelectedIndex < 0 ? string.Empty : ValueText(SelectedItem).Length > 0 ? ValueText(SelectedItem) : " "; }
        }

        protected override void BindData()
        {
            IEnumerable data = DataHelper.Resolve(this, DataSource, DataSourceID);
            if (data == null)
                return;
            object selected = _hasPendingValue ? _pendingValue : Value;
            List<string> fields;
            Items.Clear();
            foreach (Dictionary<string, object> record in DataHelper.Records(data, out fields))
            {
                object text = TextField.Length > 0 ? DataHelper.Field(record, TextField) : (fields.Count > 0 ? record[fields[0]] : null);
                object value = ValueField.Length > 0 ? DataHelper.Field(record, ValueField) : text;
                var item = new ListEditItem(Convert.ToString(text), value == DBNull.Value ? null : value);
                item.SetFields(record);
                Items.Add(item);
            }
            Value = selected;
            _hasPendingValue = false;
        }

        protected override object SaveEditState()
        {
            return new object[] { Items.Select(item => item.Save()).ToArray(), ValueType.Assembly == typeof(int).Assembly ? ValueType.FullName : ValueType.AssemblyQualifiedName };
        }

        protected override void LoadEditState(object state)
        {
            var values = (object[])state;
            Items.Clear();
            foreach (object item in (object[])values[0])
                Items.Add(ListEditItem.Load(item));
            ValueType = Type.GetType((string)values[1]);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RequirePostBack();
        }

        protected override void AddClientProperties(StringBuilder properties)
        {
            base.AddClientProperties(properties);
            var numeric = new[] { typeof(int), typeof(long), typeof(short), typeof(double), typeof(decimal), typeof(float) };
            if (numeric.Contains(ValueType))
                properties.Append(",numeric:1");
        }

        internal static string ValueText(ListEditItem item)
        {
            return Convert.ToString(item.Value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        public override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string[] posted = postCollection.GetValues(postDataKey) ?? new string[0];
            bool changed = false;
            _hasPendingValue = false;
            foreach (ListEditItem item in Items)
            {
                bool selected = posted.Contains(ValueText(item)) && (MultipleSelection || !Items.Take(item.Index).Any(i => ValueText(i) == ValueText(item)));
                changed |= item.Selected != selected;
                item.Selected = selected;
            }
            return changed;
        }

        public override void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, EventArgs.Empty);
        }

        /// <summary>Each item as a radio button or check box (name = UniqueID, value = the item's value).</summary>
        protected void RenderItems(HtmlTextWriter writer, bool checkBoxes, bool inline, bool encodeHtml)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                string id = ClientID + "_I" + i.ToString(CultureInfo.InvariantCulture);
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, inline ? "inline-block" : "block");
                writer.AddStyleAttribute("white-space", "nowrap");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, checkBoxes ? "checkbox" : "radio");
                writer.AddAttribute(HtmlTextWriterAttribute.Id, id);
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, ValueText(Items[i]));
                if (Items[i].Selected)
                    writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                if (!IsEnabled)
                    writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ChangeScript);
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.AddAttribute(HtmlTextWriterAttribute.For, id);
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.Write(encodeHtml ? HttpUtility.HtmlEncode(Items[i].Text) : Items[i].Text);
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>A drop-down list. Callback (PerformCallback on the client, a postback here) lets the server rebind it.</summary>
    public class ASPxComboBox : ASPxListEdit, IPostBackEventHandler
    {
        public event CallbackEventHandlerBase Callback;

        /// <summary>
        /// A callback here is handled inside a full page postback, so the whole page lifecycle
        /// runs. In DevExpress, PerformCallback sends a callback request that refreshes only the
        /// combo box.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument != null && eventArgument.StartsWith("CB|") && Callback != null)
                Callback(this, new CallbackEventArgsBase(eventArgument.Substring(3)));
            EndCallback();
        }

        protected override string ClientKind
        {
            get { return "combo"; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (!Width.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            writer.AddAttribute(HtmlTextWriterAttribute.Onchange, ChangeScript);
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            if (SelectedIndex < 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.RenderEndTag();
            }
            foreach (ListEditItem item in Items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, ValueText(item));
                if (item.Selected)
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(item.Text);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            RenderError(writer);
        }
    }

    public class ASPxListBox : ASPxListEdit
    {
        public ListEditSelectionMode SelectionMode
        {
            get { return (ListEditSelectionMode?)ViewState["SelectionMode"] ?? ListEditSelectionMode.Single; }
            set { ViewState["SelectionMode"] = value; }
        }

        /// <summary>When true (the default) item texts are shown as text, else as HTML.</summary>
        public bool EncodeHtml
        {
            get { return (bool?)ViewState["EncodeHtml"] ?? true; }
            set { ViewState["EncodeHtml"] = value; }
        }

        internal override bool MultipleSelection
        {
            get { return SelectionMode != ListEditSelectionMode.Single; }
        }

        public ArrayList SelectedValues
        {
            get { return new ArrayList(Items.Where(item => item.Selected).Select(item => item.Value).ToArray()); }
        }

        protected override string ClientKind
        {
            get { return "list"; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.OverflowY, "auto");
            if (BorderStyle == BorderStyle.NotSet)
                writer.AddStyleAttribute("border", "1px solid #a0a0a0");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderItems(writer, MultipleSelection, false, EncodeHtml);
            RenderError(writer);
        }
    }

    public class ASPxRadioButtonList : ASPxListEdit
    {
        public RepeatDirection RepeatDirection
        {
            get { return (RepeatDirection?)ViewState["RepeatDirection"] ?? RepeatDirection.Vertical; }
            set { ViewState["RepeatDirection"] = value; }
        }

        protected override string ClientKind
        {
            get { return "list"; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderItems(writer, false, RepeatDirection == RepeatDirection.Horizontal, true);
            RenderError(writer);
        }
    }

    #endregion

    #region Validation summary

    /// <summary>Lists the errors of the invalid editors of its ValidationGroup, on the client and after a server check.</summary>
    public class ASPxValidationSummary : ASPxWebControl
    {
        public ASPxValidationSummary() : base(HtmlTextWriterTag.Div)
        {
        }

        public string ValidationGroup
        {
            get { return (string)ViewState["ValidationGroup"] ?? string.Empty; }
            set { ViewState["ValidationGroup"] = value; }
        }

        public string HeaderText
        {
            get { return (string)ViewState["HeaderText"] ?? string.Empty; }
            set { ViewState["HeaderText"] = value; }
        }

        protected override string ClientKind
        {
            get { return "summary"; }
        }

        protected override void AddClientProperties(StringBuilder properties)
        {
            properties.Append(",group:").Append(Script.String(ValidationGroup));
        }

        private List<string> Errors()
        {
            return ASPxEdit.Editors(Page)
                .Where(edit => !edit.IsValid && edit.Visible && edit.ValidationSettings.ValidationGroup == ValidationGroup)
                .Select(edit => edit.ErrorText).ToList();
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (Errors().Count == 0)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "red");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.WriteEncodedText(HeaderText);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_L");
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (string error in Errors())
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                writer.WriteEncodedText(error);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }

    #endregion
}
