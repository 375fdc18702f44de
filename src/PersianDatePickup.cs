/*
 * A TextBox web control that stores one selected date in view state and shows it to the user as a
 * Persian calendar string of the form year/month/day. SelectedDateTime and PersianDateString are
 * two views of that stored date, and each setter updates the other. On postback, LoadPostData
 * parses the posted text back into a DateTime through PersianCalendar, and OnPreRender then
 * replaces Text with the Persian form before rendering. OnLoad registers the embedded script and
 * stylesheet, and RenderControl wraps the box in a div followed by a calendar image whose click
 * calls displayDatePicker with the ClientID.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Globalization;
using System.Collections.Specialized;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;

namespace PersianDatePickup
{
    [ToolboxBitmap("PersianDatePickup.ToolboxIcon.bmp")]
    public class PersianDatePickup : TextBox
    {
        #region properties
        [
        Description("Gets or sets whether the popup control (Calendar or TimeView) is displayed when the DateInput textbox is focused."),
        Bindable(true),
        Category("Behavior"),
        DefaultValue(false)]
        public bool ShowPopupOnFocus
        {
            get { return _ShowPopupOnFocus; }
            set { _ShowPopupOnFocus = value; }
        }

        [Category("Appearance")]
        [Bindable(true)]
        public DateTime? SelectedDateTime
        {
            get
            {
                return this._selectedDateTime;
            }
            set
            {
                this._selectedDateTime = value;
                // Text gets the DateTime's default string here, or an empty string for null, but
                // OnPreRender overwrites it with the Persian form, so the Persian form is what
                // renders.
                this.Text = _selectedDateTime.ToString();
                _selectedPersianDate = GetPersianDateString(_selectedDateTime);
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        public string PersianDateString
        {
            get
            {
                return this._selectedPersianDate;
            }
            set
            {
                _selectedPersianDate = value;
                // If the string cannot be parsed, the stored date becomes null while the Persian
                // string keeps the raw value as given.
                _selectedDateTime = GetDateTime(value);
                this.Text = _selectedDateTime.ToString();
            }
        }

        #endregion
        // Kept in view state for a postback that posts no box (disabled or hidden).
        private DateTime? _selectedDateTime { get { return (DateTime?)ViewState["SelectedDateTime"]; } set { ViewState["SelectedDateTime"] = value; } }
        private string _selectedPersianDate { get { return (string)ViewState["PersianDateString"]; } set { ViewState["PersianDateString"] = value; } }

        /// <summary>
        /// This flag is a plain field, not view state, so a value set in code is lost on the next
        /// postback unless it is set again on that request.
        /// </summary>
        private bool _ShowPopupOnFocus;
        /// <summary>
        /// Registers the css and js on client
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Type csType = this.GetType();
            ClientScriptManager cs = this.Page.ClientScript;

            cs.RegisterClientScriptResource(csType, "PersianDatePickup.JsFarsiCalendar.js");

            string cssref;
            cssref = String.Format("<link rel=\"Stylesheet\" type=\"text/css\" href=\"{0}\" />", cs.GetWebResourceUrl(csType, "PersianDatePickup.calendar.css"));
            // The link tag is registered as a startup block, so it is written near the end of the
            // form rather than in the head; the fixed key stops several pickers on one page from
            // emitting duplicate links.
            cs.RegisterStartupScript(csType, "PersianDatePickup.calendar.css", cssref);
        }
        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            bool changed = base.LoadPostData(postDataKey, postCollection);
            // The posted value is the Persian text shown in the box, so it is parsed back into a
            // Gregorian DateTime at midnight; unparseable text stores null. The returned flag
            // comes only from the base text comparison.
            _selectedDateTime = GetDateTime(postCollection[postDataKey]);
            _selectedPersianDate=GetPersianDateString(_selectedDateTime);
            this.Text = _selectedDateTime.ToString();
            return changed;
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A null date, or one before the calendar's supported range, renders as an empty box.
            this.Text = GetPersianDateString(_selectedDateTime);
        }
        protected override void Render(HtmlTextWriter writer)
        {
            if (_ShowPopupOnFocus)
            {
                // Despite the property name, the handler is attached to click, not to focus.
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, string.Format("displayDatePicker('{0}');",this.ClientID));
            }
            base.Render(writer);
        }
        public override void RenderControl(HtmlTextWriter writer)
        {
            // WriteFullBeginTag wraps its argument in angle brackets, so the class attribute is
            // passed inside the tag-name string.
            writer.WriteFullBeginTag("div class=\"divcls\"");
            base.RenderControl(writer);
            RenderPictureButton(writer);
            writer.WriteEndTag("div");
        }
        private void RenderPictureButton(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("img");
            writer.WriteAttribute(HtmlTextWriterAttribute.Id.ToString(), String.Format("{0}imgbt", this.UniqueID));
            writer.WriteAttribute(HtmlTextWriterAttribute.Src.ToString(), Page.ClientScript.GetWebResourceUrl(this.GetType(), "PersianDatePickup.Calendar.png"));
            writer.WriteAttribute(HtmlTextWriterAttribute.Onclick.ToString(), String.Format("displayDatePicker('{0}');", this.ClientID));
            writer.WriteAttribute(HtmlTextWriterAttribute.Class.ToString(), "imgcls");
            // WriteBeginTag leaves the tag open, so it is closed here by hand as a self-closing
            // img.
            writer.Write(" />");
        }

        static private String GetPersianDateString(DateTime? dt)
        {
            // Dates before MinSupportedDateTime would make the PersianCalendar getters throw, so
            // they map to an empty string instead.
            if(!dt.HasValue || dt < new PersianCalendar().MinSupportedDateTime)
                return String.Empty;
                
            PersianCalendar pc;
            pc = new PersianCalendar();
            int year, month, day;
            year = pc.GetYear(dt.Value);
            month = pc.GetMonth(dt.Value);
            day = pc.GetDayOfMonth(dt.Value);
            // Month and day are not zero-padded.
            return string.Format("{0}/{1}/{2}", year, month, day);
        }
        static private DateTime? GetDateTime(string persianDateString)
        {
            PersianCalendar pc;
            pc = new PersianCalendar();
            // A null input leaves items null, and indexing it then throws inside the try. Fewer
            // than three parts, non-numeric parts, or an out-of-range month or day also throw, and
            // all of these return null. Parts after the third are ignored.
            string[] items = persianDateString?.Split('/');
            try
            {
                int year, month, day;
                year = int.Parse(items[0]);
                month = int.Parse(items[1]);
                day = int.Parse(items[2]);
                return pc.ToDateTime(year, month, day, 0, 0, 0, 0);
            }
            catch
            {
                return null;
            }
        }
    }
}
