namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Entities;

/// <summary>
/// A media tag, as IMediaTagRepository reads it back.
/// </summary>
public interface ITag
{
}
