/*
 * Data shapes for a public paged query of navigation entries. The request carries a page number
 * counted from 1, a page size, the store and application client to read from, an optional parent
 * and a keyword, and the response repeats one navigation entry per row.
 */
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.Application.Public.Dtos;

/// <summary>A page request for navigation entries: page number (from 1), page size, filters.</summary>
public class NavigationsPageRequestDto
{
    /// <summary>
    /// Pages count from 1, and GetSkipCount clamps anything below 1 to the first page: PageIndex 3
    /// with PageSize 10 skips 20 rows, while PageIndex 0 or -2 skips 0.
    /// </summary>
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid StoreId { get; set; }
    public Guid ApplicationClientId { get; set; }
    /// <summary>
    /// Nullable, unlike StoreId and ApplicationClientId, which always carry a value, even an empty
    /// Guid when unset.
    /// </summary>
    public Guid? ParentId { get; set; }
    public string Keyword { get; set; }

    /// <summary>The number of rows before the requested page.</summary>
    public int GetSkipCount() => Math.Max(PageIndex - 1, 0) * PageSize;
}

/// <summary>A navigation entry.</summary>
public class NavigationsDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public Guid ApplicationClientId { get; set; }
    public Guid? ParentId { get; set; }
    public string Title { get; set; }
    public string Code { get; set; }
    public string ICO { get; set; }
    public string Url { get; set; }
    public string Parameter { get; set; }
    public string Permission { get; set; }
    public string PageFilePath { get; set; }
    public string TargetType { get; set; }
    public bool IsShow { get; set; }
    public bool IsRecommend { get; set; }
    public bool Highlight { get; set; }
    public string Meta { get; set; }
    public string MetaUrl { get; set; }
    public string SEOTitle { get; set; }
    public string SEODescription { get; set; }
    public string SEOKeywords { get; set; }
    public int Sort { get; set; }
}

/// <summary>A navigation entry in a page.</summary>
public class NavigationsPageResponseDto : NavigationsDto
{
}
