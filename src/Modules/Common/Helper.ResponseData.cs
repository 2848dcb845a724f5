using QuaviNia.XTime.Enum;

namespace QuaviNia.XTime.Helper;

/// <summary>
/// An answer that carries its own status and message beside the data.
/// </summary>
public class ResponseData<T>
{
    public ResponseStatus Status { get; set; }

    public string Message { get; set; }

    public T Data { get; set; }
}
