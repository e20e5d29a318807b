using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;

/// <summary>The shop's answer to a DELETE.</summary>
public class DeleteResultDto : IDto
{
}
