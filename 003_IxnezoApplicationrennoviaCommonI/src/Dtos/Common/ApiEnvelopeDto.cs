namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;

/// <summary>The envelope around every shop reply: <c>{ ok, value, errors }</c>.</summary>
public class ApiEnvelopeDto<TValue>
{
    public bool Ok { get; set; }
    public TValue? Value { get; set; }
    public List<ApiErrorDto>? Errors { get; set; }
    public string? WpErrorMessage { get; set; }
    public string? WpErrorCode { get; set; }
}
