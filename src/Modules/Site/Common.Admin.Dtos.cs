using QuaviNia.XTime.Site.Common.Dtos;
using QuaviNia.XTime.Site.Enum.MysteryCode;

namespace QuaviNia.XTime.Site.Common.Admin.Dtos;

/// <summary>
/// A mystery code to create for a user.
/// </summary>
public class MysteryCodesCreateDto
{
    public Guid? UserId { get; set; }

    public DateTime? ExpirationDate { get; set; }

    public MysteryCodeType Type { get; set; }

    public List<MysteryCodesConfigDto> Config { get; set; } = new();
}

/// <summary>
/// The created mystery code.
/// </summary>
public class MysteryCodesCreateResponseDto
{
    public Guid Id { get; set; }

    public string Code { get; set; }
}
