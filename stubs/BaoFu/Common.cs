// Stand-in for the BaoFu payment SDK's common answer type (QuaviNia.BaoFu.Common, not served):
// every SDK call answers Success, an error code and message, and the provider's result.
namespace QuaviNia.BaoFu.Common;

/// <summary>An SDK call's answer: Success, ErrorCode/ErrorMsg on failure, the provider's Result.</summary>
public class ResponseData<T>
{
    public bool Success { get; set; }

    public string ErrorCode { get; set; }

    public string ErrorMsg { get; set; }

    public T Result { get; set; }

    public static ResponseData<T> Ok(T result) => new() { Success = true, Result = result };

    public static ResponseData<T> Fail(string code, string message) => new() { ErrorCode = code, ErrorMsg = message };
}
