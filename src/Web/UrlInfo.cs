/*
 * Builds URLs for the current application and reads known query-string keys, all through
 * HttpContext.Current, so every member needs an active request. UrlBase joins scheme, host with
 * any port, and application path without a trailing slash. The handler URLs are built on UrlBase.
 * Query-string readers return a fallback when their key is absent.
 */
using System;
using System.Web;
using Common.SlickUpload;

namespace Common.Web
{
	/// <summary>
	/// 获取、设置Url信息
	/// </summary>
	public class UrlInfo
	{
		#region Url Static Const String

		/// <summary>
		/// 附件上传ID
		/// </summary>
		internal const string Key_UploadId = "CommonUploadID";

		/// <summary>
		/// 指定弹出框控件的编号
		/// </summary>
		public const string Key_Ctrl_Identity = "Ctrl";

		/// <summary>
		/// WebCheckCode方式
		/// </summary>
		public const string Value_WebCheckCode_Identity = "WebCheckCode";

		/// <summary>
		/// 提交链接时WebCheckCode加密设置
		/// </summary>
		public const string Key_WebCheckCode_Param = "RKWCword";

		#endregion




		#region Url Prefix Const String 前缀网址

		public static string UrlSuffix
		{
			get
			{
				// Authority includes a non-default port. ApplicationPath is "/" at the site root,
				// or a path such as "/app" otherwise.
				return HttpContext.Current.Request.Url.Authority
					+ HttpContext.Current.Request.ApplicationPath;
			}
		}

		public static string UrlBase
		{
			get
			{
				string strUrl = HttpContext.Current.Request.Url.Scheme + "://" + UrlSuffix;

				if (strUrl[strUrl.Length - 1] == '/')
				{
					strUrl = strUrl.Substring(0, strUrl.Length - 1);
				}

				return strUrl;
			}
		}

		#endregion




		#region 

		/// <summary>
		/// 指定的Common类
		/// </summary>
		public static string Url_CommonToolsASHX
		{
			get
			{
				return String.Format("{0}/CommonToolsASHX.ashx", UrlBase);
			}
		}


		/// <summary>
		/// 指定的Common类 针对返回数据是XML格式
		/// </summary>
		public static string Url_CommonToolsASHX_XML
		{
			get
			{
				return String.Format("{0}/CommonToolsASHX_XML.ashx", UrlBase);
			}
		}



		/// <summary>
		/// 上传附件时CommonUploadID值
		/// </summary>
		public static string Value_UploadId
		{
			get
			{
				string value = HttpContext.Current.Request.QueryString[Key_UploadId];

				return null == value ? "" : value;
			}
		}



		/// <summary>
		/// 上传附件时CommonUploadID=值
		/// </summary>
		public static string KeyValue_NewUploadId
		{
			get
			{
				// Reads UpLoadFile.ValueUploadId on each access and pairs it with the upload key
				// as name=value.
				return String.Format("{0}={1}", Key_UploadId, UpLoadFile.ValueUploadId);
			}
		}


		/// <summary>
		/// 查看上传进度条URL
		/// </summary>
		public static string Url_UploadProgressBar
		{
			get
			{
				return Url_CommonToolsASHX_XML;
			}
		}



		/// <summary>
		/// 指定弹出框控件的编号
		/// </summary>
		public static string Value_Ctrl_Identity
		{
			get
			{
				string value = HttpContext.Current.Request.QueryString[Key_Ctrl_Identity];

				return null == value ? "" : value;
			}
		}






		/// <summary>
		/// 参数传递中加密的参数及值
		/// </summary>
		public static string Value_WebCheckCode_Param
		{
			get
			{
				string value = HttpContext.Current.Request.QueryString[Key_WebCheckCode_Param];

				// A missing key yields the literal text "Null", not null. A present value goes
				// through the reversible decryptor from Common.DEncrypt.Factory, and any exception
				// it raises reaches the caller.
				return null == value ? "Null" : Common.DEncrypt.Factory.GetInstanceRe().DecryptString(value);
			}
		}

		#endregion
	}
}
