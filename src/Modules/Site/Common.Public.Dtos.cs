using QuaviNia.XTime.Site.Common.Dtos;
using QuaviNia.XTime.Site.Enum.MysteryCode;

namespace QuaviNia.XTime.Site.Common.Public.Dtos;

/// <summary>
/// A normal mystery code to create for the caller.
/// </summary>
public class MysteryCodesCreateDto
{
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

/// <summary>
/// A mystery code with its settings.
/// </summary>
public class MysteryCodesDto
{
    public Guid Id { get; set; }

    public string Code { get; set; }

    public Guid? UserId { get; set; }

    public MysteryCodeType Type { get; set; }

    public DateTime? ExpirationDate { get; set; }

    public List<MysteryCodesConfigDto> Config { get; set; } = new();
}
