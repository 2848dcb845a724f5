using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.User.Public.Dtos;

/// <summary>A staff member.</summary>
public class StaffInfosDto : EntityDto<Guid>
{
    public Guid StoreId { get; set; }
    public Guid? UserId { get; set; }
    public Guid? PersonageId { get; set; }
    public string Name { get; set; }
    public string Position { get; set; }
    public string Avatar { get; set; }
    public string Synopsis { get; set; }
    public string Desctription { get; set; }
    public int Sort { get; set; }
    public bool IsShow { get; set; }
}

/// <summary>A staff member in a page.</summary>
public class StaffInfosPageDto : StaffInfosDto
{
}

/// <summary>A page request for staff: page number (from 1), page size, filters.</summary>
public class StaffInfosPageRequestDto
{
    public int PageIndex { get; set; } = 1;
    public int PageSize { get; set; } = 10;
    public Guid StoreId { get; set; }
    public string Keyword { get; set; }

    /// <summary>The number of rows before the requested page.</summary>
    public int GetSkipCount() => Math.Max(PageIndex - 1, 0) * PageSize;
}
