using System.Text;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Represents paging parameters for paginated queries.
/// </summary>
public class Paging : IPaging
{
	/// <summary>
	/// Gets the zero-based page number.
	/// </summary>
	public int Page { get; protected set; }

	/// <summary>
	/// Gets the number of items per page.
	/// </summary>
	public int PageSize { get; protected set; }

	/// <summary>
	/// Gets a value indicating whether paging is disabled (PageSize == 0).
	/// </summary>
	public bool IsDisabled { get; protected set; }

	/// <summary>
	/// Gets a paging instance that represents no paging (all items).
	/// </summary>
	public static IPaging NoPaging => new Paging(0, 0);

	/// <summary>
	/// Initializes a new instance of the <see cref="Paging"/> class.
	/// </summary>
	/// <param name="page">The zero-based page number.</param>
	/// <param name="pageSize">The number of items per page. Use 0 to disable paging.</param>
	public Paging(int page, int pageSize)
	{
		// Page and PageSize are not range-checked; only PageSize == 0 switches paging off.
		Page = page;
		PageSize = pageSize;
		IsDisabled = PageSize == 0;
	}

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("Paging:")
            .Append(IsDisabled ? "Disabled" : "Enabled")
            .Append(";Page=").Append(Page)
            .Append(";PageSize=").Append(PageSize);

        return sb.ToString();
    }
}
