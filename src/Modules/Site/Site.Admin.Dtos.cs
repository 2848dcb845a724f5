using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Site.Site.Admin.Dtos;

/// <summary>
/// A site category (admin).
/// </summary>
public class CategoriesDto : EntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public int Sort { get; set; }
    /// <summary>Short texts of the category, joined by ','.</summary>
    public string Contents { get; set; }
}

/// <summary>
/// A site category to create.
/// </summary>
public class CategoriesCreateDto
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public int Sort { get; set; }
    /// <summary>Short texts of the category, joined by ','.</summary>
    public string Contents { get; set; }
}

/// <summary>
/// The id of a created site category.
/// </summary>
public class CategoriesCreateResponseDto : EntityDto<Guid>
{
}

/// <summary>
/// New values of a site category.
/// </summary>
public class CategoriesUpdateDto
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public int Sort { get; set; }
    /// <summary>Short texts of the category, joined by ','.</summary>
    public string Contents { get; set; }
}

/// <summary>
/// A site category after its update.
/// </summary>
public class CategoriesUpdateResponseDto : EntityDto<Guid>
{
    public Guid ChannelId { get; set; }
    public string Title { get; set; }
    public int Sort { get; set; }
    /// <summary>Short texts of the category, joined by ','.</summary>
    public string Contents { get; set; }
}
