using System.Web.UI;
using Common.Resources;

// The resources that the controls ask WebResource.axd for.
[assembly: WebResource(Help.Js_calendar, "text/javascript")]
[assembly: WebResource(Help.Img_calendarDrop, "image/gif")]
[assembly: WebResource(Help.Img_calendarDrop1, "image/gif")]
[assembly: WebResource(Help.Htm_UploadProgressBar, "text/html")]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Common.Tests")]
