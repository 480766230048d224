using System.Web.UI;

// The resources that the controls ask WebResource.axd for; the names are those of Resources.Help.
[assembly: WebResource("Common.Resources.Js.calendar.js", "text/javascript")]
[assembly: WebResource("Common.Resources.Image.calendarDrop.gif", "image/gif")]
[assembly: WebResource("Common.Resources.Image.calendarDrop1.gif", "image/gif")]
[assembly: WebResource("Common.Resources.Htm.UploadProgressBar.htm", "text/html")]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Common.Tests")]
