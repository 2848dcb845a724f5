using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Store.User.Manager;

/// <summary>
/// Builds and changes staff rows; the callers save them.
/// </summary>
public class StaffInfosManager : DomainService
{
    /// <summary>A new staff row of the store with a fresh id (not yet saved).</summary>
    public virtual Task<StaffInfos> CreateAsync(Guid storeId, Guid? userId, Guid? personageId, string name, string position,
        string avatar, string synopsis, string desctription, int sort, bool isShow)
    {
        return Task.FromResult(new StaffInfos(GuidGenerator.Create(), storeId, userId, personageId, name, position, avatar,
            synopsis, desctription, sort, isShow));
    }

    /// <summary>Writes the given fields onto the staff row (not saved here).</summary>
    public virtual Task<StaffInfos> UpdateAsync(StaffInfos staffInfo, Guid storeId, Guid? userId, Guid? personageId, string name,
        string position, string avatar, string synopsis, string desctription, int sort, bool isShow)
    {
        staffInfo.StoreId = storeId;
        staffInfo.UserId = userId;
        staffInfo.PersonageId = personageId;
        staffInfo.Name = name;
        staffInfo.Position = position;
        staffInfo.Avatar = avatar;
        staffInfo.Synopsis = synopsis;
        staffInfo.Desctription = desctription;
        staffInfo.Sort = sort;
        staffInfo.IsShow = isShow;
        return Task.FromResult(staffInfo);
    }
}
