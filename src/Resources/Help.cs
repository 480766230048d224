/*
 * Holds the manifest resource names of the embedded calendar script, two calendar images and the
 * upload progress page, which the assembly's WebResource attributes register.
 */
namespace Common.Resources {
internal class Help {
    /// <summary>
    /// 日期控件背景图
    /// </summary>
    public const string Img_calendarDrop = "Common.Resources.Image.calendarDrop.gif";
    public const string Img_calendarDrop1 = "Common.Resources.Image.calendarDrop1.gif";

    /// <summary>
    /// 日期控件js源码
    /// </summary>
    public const string Js_calendar = "Common.Resources.Js.calendar.js";

    /// <summary>
    /// 作废
    /// </summary>
    public const string Htm_UploadProgressBar = "Common.Resources.Htm.UploadProgressBar.htm";
}
}
