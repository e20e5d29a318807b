namespace Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Common;

/// <summary>A decoded <c>extRef</c>: entity type, id and, for global properties, the kind tag.</summary>
public readonly record struct ExtRefDto(string Type, long Id, string? KindTag = null);
