/*
 * Exception with no message or data of its own; only its type tells catchers what happened.
 */
using System;

namespace Common.SlickUpload
{
	/// <summary>
	/// 客户端与服务器端连接断开
	/// </summary>
	internal sealed class DisconnectedException : Exception
	{
		public DisconnectedException()
		{
		}
	}
}
