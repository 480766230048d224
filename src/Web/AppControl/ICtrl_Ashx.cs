using System.Web;

namespace Common.Web.AppControl
{
	/// <summary>
	/// 把一个用户控件前台那部分抽出来作为一个新页面
	/// 让原用户控件来继承这个接口
	/// </summary>
	public interface ICtrl_Ashx
	{
		/// <summary>
		/// 输出内容
		/// </summary>
		/// <param name="response"></param>
		/// <param name="request"></param>
		void WriteContent(HttpResponse response, HttpRequest request);

	    /// <summary>
	    /// 内容类型
	    /// </summary>
	    string ContentType { get; }

	}
}
