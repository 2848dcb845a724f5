using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Store.User.Store.Dtos;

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
    public bool? IsShow { get; set; }
    public string Keyword { get; set; }

    /// <summary>The number of rows before the requested page.</summary>
    public int GetSkipCount() => Math.Max(PageIndex - 1, 0) * PageSize;
}

/// <summary>The fields of a new staff member.</summary>
public class StaffInfosCreateDto
{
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

/// <summary>The fields of a staff member to change.</summary>
public class StaffInfosUpdateDto : StaffInfosCreateDto
{
}

/// <summary>The staff member as created.</summary>
public class StaffInfosCreateResponseDto : StaffInfosDto
{
}

/// <summary>The staff member as changed.</summary>
public class StaffInfosUpdateResponseDto : StaffInfosDto
{
}

/// <summary>A store manager's sign-up: phone, password, the SMS code sent to the phone and an optional inviter's code.</summary>
public class RegisterStoreManagerRequestDto
{
    public string Phone { get; set; }
    public string Password { get; set; }
    public string Code { get; set; }
    public string Inviter { get; set; }
}

/// <summary>The answer of a store manager's sign-up.</summary>
public class RegisterStoreManagerResponseDto
{
}
