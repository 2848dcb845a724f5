using Newtonsoft.Json;
using QuaviNia.XTime.Site.Common.Dtos;
using QuaviNia.XTime.Site.Enum.MysteryCode;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace QuaviNia.XTime.Site.Common;

/// <summary>
/// A mystery code: a short code a user hands on (an own invite code or a store invite), with its
/// settings kept as JSON.
/// </summary>
public class MysteryCodes : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; protected set; }

    public virtual string Code { get; protected set; }

    public virtual Guid? UserId { get; protected set; }

    public virtual MysteryCodeType Type { get; protected set; }

    public virtual DateTime? ExpirationDate { get; protected set; }

    /// <summary>JSON list of <see cref="MysteryCodesConfigDto"/>.</summary>
    public virtual string Config { get; protected set; }

    protected MysteryCodes()
    {
    }

    public MysteryCodes(Guid id, Guid? tenantId, string code, Guid? userId, MysteryCodeType type, DateTime? expirationDate, string config)
        : base(id)
    {
        TenantId = tenantId;
        Code = code;
        UserId = userId;
        Type = type;
        ExpirationDate = expirationDate;
        Config = config;
    }
}

/// <summary>
/// The mystery codes.
/// </summary>
public interface IMysteryCodesRepository : IRepository<MysteryCodes, Guid>
{
}

/// <summary>
/// Admin side of mystery codes.
/// </summary>
public interface IMysteryCodesAdminAppService : IApplicationService
{
    Task<Admin.Dtos.MysteryCodesCreateResponseDto> InsertAsync(Admin.Dtos.MysteryCodesCreateDto input);
}

/// <summary>
/// Public side of mystery codes.
/// </summary>
public interface IMysteryCodesPublicAppService : IApplicationService
{
    Task<Public.Dtos.MysteryCodesDto> GetAsync(string code);

    Task<Public.Dtos.MysteryCodesCreateResponseDto> InsertNormalAsync(Public.Dtos.MysteryCodesCreateDto input);
}

/// <summary>
/// The signed-in user's mystery codes.
/// </summary>
public interface IMysteryCodesAppService : IApplicationService
{
    Task<App.Dtos.MysteryCodesDto> GetCurrentUserCodeAsync();
}

/// <summary>
/// Makes unique codes and stores them; serves the admin and public sides too.
/// </summary>
[Volo.Abp.DependencyInjection.ExposeServices(typeof(IMysteryCodesAdminAppService), typeof(IMysteryCodesPublicAppService), IncludeDefaults = true, IncludeSelf = true)]
public class MysteryCodesAppService(IMysteryCodesRepository repository)
    : ApplicationService, IMysteryCodesAdminAppService, IMysteryCodesPublicAppService, IMysteryCodesAppService
{
    private const string Alphabet = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";

    public virtual async Task<Admin.Dtos.MysteryCodesCreateResponseDto> InsertAsync(Admin.Dtos.MysteryCodesCreateDto input)
    {
        var code = await CreateAsync(input.UserId, input.Type, input.ExpirationDate, input.Config).ConfigureAwait(false);
        return new Admin.Dtos.MysteryCodesCreateResponseDto { Id = code.Id, Code = code.Code };
    }

    public virtual async Task<Public.Dtos.MysteryCodesCreateResponseDto> InsertNormalAsync(Public.Dtos.MysteryCodesCreateDto input)
    {
        var code = await CreateAsync(CurrentUser.Id, MysteryCodeType.NormalUser, null, input.Config).ConfigureAwait(false);
        return new Public.Dtos.MysteryCodesCreateResponseDto { Id = code.Id, Code = code.Code };
    }

    public virtual async Task<Public.Dtos.MysteryCodesDto> GetAsync(string code)
    {
        var entity = await repository.FirstOrDefaultAsync(x => x.Code == code).ConfigureAwait(false);
        return entity == null ? null : ToPublicDto(entity);
    }

    public virtual async Task<App.Dtos.MysteryCodesDto> GetCurrentUserCodeAsync()
    {
        var userId = CurrentUser.Id;
        var query = (await repository.GetQueryableAsync().ConfigureAwait(false))
            .Where(x => x.UserId == userId && x.Type == MysteryCodeType.NormalUser)
            .OrderBy(x => x.CreationTime);
        var entity = await AsyncExecuter.FirstOrDefaultAsync(query).ConfigureAwait(false);
        return entity == null ? null : ToAppDto(entity);
    }

    private async Task<MysteryCodes> CreateAsync(Guid? userId, MysteryCodeType type, DateTime? expirationDate, List<MysteryCodesConfigDto> config)
    {
        string code;
        do
        {
            code = new string(Enumerable.Range(0, 8).Select(_ => Alphabet[Random.Shared.Next(Alphabet.Length)]).ToArray());
        }
        while (await repository.AnyAsync(x => x.Code == code).ConfigureAwait(false));

        var entity = new MysteryCodes(GuidGenerator.Create(), CurrentTenant.Id, code, userId, type, expirationDate,
            JsonConvert.SerializeObject(config ?? new List<MysteryCodesConfigDto>()));
        return await repository.InsertAsync(entity, autoSave: true).ConfigureAwait(false);
    }

    private static List<MysteryCodesConfigDto> ReadConfig(MysteryCodes entity)
        => JsonConvert.DeserializeObject<List<MysteryCodesConfigDto>>(entity.Config ?? "[]");

    private static Public.Dtos.MysteryCodesDto ToPublicDto(MysteryCodes entity) => new()
    {
        Id = entity.Id, Code = entity.Code, UserId = entity.UserId, Type = entity.Type, ExpirationDate = entity.ExpirationDate, Config = ReadConfig(entity)
    };

    private static App.Dtos.MysteryCodesDto ToAppDto(MysteryCodes entity) => new()
    {
        Id = entity.Id, Code = entity.Code, UserId = entity.UserId, Type = entity.Type, ExpirationDate = entity.ExpirationDate, Config = ReadConfig(entity)
    };
}
