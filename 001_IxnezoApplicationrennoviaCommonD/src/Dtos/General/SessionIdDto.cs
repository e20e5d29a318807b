namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Represents a DTO for returning a single session id.
/// </summary>
public class SessionIdDto : IDto
{
	/// <summary>
	/// 0 is the value set by the parameterless constructor.
	/// </summary>
	public long SessionId { get; set; }
    
	public SessionIdDto()
	{
		SessionId = 0;
	}
    
	public SessionIdDto(long sessionId)
	{
		SessionId = sessionId;
	}
}
