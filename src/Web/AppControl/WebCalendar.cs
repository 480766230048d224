/*
 * A date text box that renders a dropdown image next to the input; clicking the image opens a
 * client-side Calendar script against this box, and the script file is added to the page as a web
 * resource. IsContainTime, kept in view state, switches both the input length and the text format
 * between date only and date with time.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Common.Web.AppControl
{
    /// <summary>
    /// 日历控件
    /// </summary>
    public class WebCalendar:TextBox
    {
        #region protected method

        /// <summary>
        /// Runs before render, so MaxLength and the size attribute follow the current
        /// IsContainTime: 19 fits yyyy-MM-dd HH:mm:ss and 10 fits yyyy-MM-dd.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            //计算长度
            MaxLength = IsContainTime ? 19 : 10;

            //设置长度
            this.Attributes.Add("size", MaxLength.ToString());
        }

        /// <summary>
        /// The calendar script tag is appended to the page's controls while view state is saved,
        /// which happens after pre-render and before rendering.
        /// </summary>
        protected override object SaveViewState()
        {
            string calendarJsUrl = Page.ClientScript.GetWebResourceUrl(this.GetType(), Common.Resources.Help.Js_calendar);

            LiteralControl lc = new LiteralControl();
            lc.Text = String.Format("<script language='javascript' type='text/javascript' src='{0}'></script>", calendarJsUrl);

            Page.Controls.Add(lc);

            return base.SaveViewState();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            string srcUrl = Page.ClientScript.GetWebResourceUrl(this.GetType(), Common.Resources.Help.Img_calendarDrop);
            string onMouseOverUrl = Page.ClientScript.GetWebResourceUrl(this.GetType(), Common.Resources.Help.Img_calendarDrop1);
            
            // The image's src and onmouseover swap between two embedded images, and ClientID tells
            // the script which input element to fill.
            writer.Write(String.Format("<img border='0' " +
                "src={0} " +
                "onclick='new Calendar(null, null, 0).show(document.getElementById({1}));' " +
                "onmouseover='this.src={2}' " +
                "onmouseout='this.src={0}'" +
                ">", "\"" + srcUrl + "\"", "\"" + this.ClientID + "\"", "\"" + onMouseOverUrl + "\""));

        }

        #endregion

        #region 属性

        public DateTime? Value
        {
            get
            {
                DateTime aValue;

                // Any text that DateTime.TryParse rejects, including an empty box, reads back as
                // null.
                if (DateTime.TryParse(Text, out aValue))
                {
                    return aValue;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (!value.HasValue)
                {
                    this.Text = "";
                }
                else
                {
                    //计算格式
                    string dateFormat = IsContainTime ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd";

                    this.Text = value.Value.ToString(dateFormat);
                }
            }

        }

        public bool IsContainTime
        {
            get
            {
                if (ViewState["IsContainTime"] == null)
                {
                    return false;
                }
                else
                {
                    return (bool)ViewState["IsContainTime"];
                }
            }
            set
            {
                ViewState["IsContainTime"] = value;
            }

        }

        #endregion            

    }
}
