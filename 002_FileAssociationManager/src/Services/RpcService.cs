/*
 * Echoes each non-empty message back to the pipe caller and returns an empty string for null or
 * empty input; "AppExit" also shuts the application down first.
 */
using System.Threading.Tasks;

using RpcCommon.Interfaces;

namespace FileAssociationManager.Services;

public class RpcService : IRpcService
{
    /// <summary>
    /// 写入指令
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public Task<string> SendAsync(string msg)
	{
		if (string.IsNullOrEmpty(msg))
			return Task.FromResult("");
		switch (msg)
		{
			case "AppExit":
                System.Windows.Application.Current.Shutdown();
				break;
		}
		return Task.FromResult(msg);
	}
}
