using System.ServiceModel;
using System.Threading.Tasks;

namespace RpcCommon.Interfaces;

/// <summary>
/// The service that a program hosts on a named pipe, so that other programs can send it commands.
/// </summary>
[ServiceContract]
public interface IRpcService
{
    [OperationContract]
    Task<string> SendAsync(string msg);
}
