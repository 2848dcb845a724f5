/*
 * Carries the signed-in user's mystery code. ToAppDto fills it, turning the stored JSON Config
 * into the list.
 */
using QuaviNia.XTime.Site.Common.Dtos;
using QuaviNia.XTime.Site.Enum.MysteryCode;

namespace QuaviNia.XTime.Site.Common.App.Dtos;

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
