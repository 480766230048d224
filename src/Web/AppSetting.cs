/*
 * Reads the HttpUploadModulePageGoOn app setting: a missing key gives null, and an exception while
 * reading configuration gives an empty string.
 */
namespace Common.Web {
using System;
using System.Web;

/// <summary>
/// 提供在系统级别提供统一的配置管理
/// </summary>
public class AppSetting {
    /// <summary>
    /// 获取配置信息
    /// </summary>
    public static string HttpUploadModulePageGoOn {
        get {
            try {
                return System.Configuration.ConfigurationManager.AppSettings["HttpUploadModulePageGoOn"];
            } catch {
                return "";
            }
        }
    }
}
}
