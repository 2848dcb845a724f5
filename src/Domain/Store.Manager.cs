using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Exceptions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Store.Store.Manager;

/// <summary>
/// Makes and changes stores; the callers save them.
/// </summary>
public class StoresManager : DomainService
{
    /// <summary>A new store with the given fields (not saved).</summary>
    public virtual Task<Stores> CreateAsync(Guid channelId, string code, string name, string epithet, string logo, string thumb, string image,
        string phone, string email, Guid? provinceId, Guid? cityId, Guid? countyId, decimal longitude, decimal latitude, string synopsis,
        StoreStatus status, string businessHours, string address, int principalType, PrincipalCertStatus principalCertStatus,
        string principalName, string principalPhone, string principalCertName, string seoTitle, string seoKeywords, string seoDescription,
        DateTime? establishmentTime, string advantage, bool isTop, bool isHot, decimal score, int virtualViewCount, int virtualShareCount,
        int virtualFavoriteCount, decimal minPrice, decimal maxPrice, int carryingCapacity, int sort)
    {
        var store = new Stores(GuidGenerator.Create(), channelId, code, name);
        Set(store, code, name, epithet, logo, thumb, image, phone, email, provinceId, cityId, countyId, longitude, latitude, synopsis,
            status, businessHours, address, principalType, principalCertStatus, principalName, principalPhone, principalCertName,
            seoTitle, seoKeywords, seoDescription, establishmentTime, advantage, isTop, isHot, score, virtualViewCount, virtualShareCount,
            virtualFavoriteCount, minPrice, maxPrice, carryingCapacity, sort);
        return Task.FromResult(store);
    }

    /// <summary>The store with the given fields (not saved); the channel and counters stay.</summary>
    public virtual Task<Stores> UpdateAsync(Stores store, string code, string name, string epithet, string logo, string thumb, string image,
        string phone, string email, Guid? provinceId, Guid? cityId, Guid? countyId, decimal longitude, decimal latitude, string synopsis,
        StoreStatus status, string businessHours, string address, int principalType, PrincipalCertStatus principalCertStatus,
        string principalName, string principalPhone, string principalCertName, string seoTitle, string seoDescription, string seoKeywords,
        DateTime? establishmentTime, string advantage, bool isTop, bool isHot, decimal score, int virtualViewCount, int virtualShareCount,
        int virtualFavoriteCount, decimal minPrice, decimal maxPrice, int carryingCapacity, int sort)
    {
        Set(store, code, name, epithet, logo, thumb, image, phone, email, provinceId, cityId, countyId, longitude, latitude, synopsis,
            status, businessHours, address, principalType, principalCertStatus, principalName, principalPhone, principalCertName,
            seoTitle, seoKeywords, seoDescription, establishmentTime, advantage, isTop, isHot, score, virtualViewCount, virtualShareCount,
            virtualFavoriteCount, minPrice, maxPrice, carryingCapacity, sort);
        return Task.FromResult(store);
    }

    /// <summary>The store with the hot flag set (not saved).</summary>
    public virtual Task<Stores> UpdateIsHotAsync(Stores store, bool isHot)
    {
        store.IsHot = isHot;
        return Task.FromResult(store);
    }

    /// <summary>The store with the pinned flag set (not saved).</summary>
    public virtual Task<Stores> UpdateIsTopAsync(Stores store, bool isTop)
    {
        store.IsTop = isTop;
        return Task.FromResult(store);
    }

    private static void Set(Stores store, string code, string name, string epithet, string logo, string thumb, string image,
        string phone, string email, Guid? provinceId, Guid? cityId, Guid? countyId, decimal longitude, decimal latitude, string synopsis,
        StoreStatus status, string businessHours, string address, int principalType, PrincipalCertStatus principalCertStatus,
        string principalName, string principalPhone, string principalCertName, string seoTitle, string seoKeywords, string seoDescription,
        DateTime? establishmentTime, string advantage, bool isTop, bool isHot, decimal score, int virtualViewCount, int virtualShareCount,
        int virtualFavoriteCount, decimal minPrice, decimal maxPrice, int carryingCapacity, int sort)
    {
        store.Code = code;
        store.Name = name;
        store.Epithet = epithet;
        store.Logo = logo;
        store.Thumb = thumb;
        store.Image = image;
        store.Phone = phone;
        store.Email = email;
        store.ProvinceId = provinceId;
        store.CityId = cityId;
        store.CountyId = countyId;
        store.Longitude = longitude;
        store.Latitude = latitude;
        store.Synopsis = synopsis;
        store.Status = status;
        store.BusinessHours = businessHours;
        store.Address = address;
        store.PrincipalType = principalType;
        store.PrincipalCertStatus = principalCertStatus;
        store.PrincipalName = principalName;
        store.PrincipalPhone = principalPhone;
        store.PrincipalCertName = principalCertName;
        store.SEOTitle = seoTitle;
        store.SEOKeywords = seoKeywords;
        store.SEODescription = seoDescription;
        store.EstablishmentTime = establishmentTime;
        store.Advantage = advantage;
        store.IsTop = isTop;
        store.IsHot = isHot;
        store.Score = score;
        store.VirtualViewCount = virtualViewCount;
        store.VirtualShareCount = virtualShareCount;
        store.VirtualFavoriteCount = virtualFavoriteCount;
        store.MinPrice = minPrice;
        store.MaxPrice = maxPrice;
        store.CarryingCapacity = carryingCapacity;
        store.Sort = sort;
    }
}

/// <summary>
/// Makes and changes a store's description row; the callers save it.
/// </summary>
public class StoreInfosManager : DomainService
{
    /// <summary>A new description row of the store (not saved).</summary>
    public virtual Task<StoreInfos> CreateAsync(Guid? tenantId, Guid storeId, string description, string description1, string description2,
        string description3, string description4, string description5, string description6, string description7, string description8,
        string description9, string description10)
    {
        var info = new StoreInfos(GuidGenerator.Create(), tenantId, storeId);
        return UpdateAsync(info, description, description1, description2, description3, description4, description5, description6,
            description7, description8, description9, description10);
    }

    /// <summary>The row with the given descriptions (not saved).</summary>
    public virtual Task<StoreInfos> UpdateAsync(StoreInfos info, string description, string description1, string description2,
        string description3, string description4, string description5, string description6, string description7, string description8,
        string description9, string description10)
    {
        info.Description = description;
        info.Description1 = description1;
        info.Description2 = description2;
        info.Description3 = description3;
        info.Description4 = description4;
        info.Description5 = description5;
        info.Description6 = description6;
        info.Description7 = description7;
        info.Description8 = description8;
        info.Description9 = description9;
        info.Description10 = description10;
        return Task.FromResult(info);
    }
}

/// <summary>
/// Links users to stores and reviews the links; the links are saved here.
/// </summary>
public class StoreUsersManager(IStoreUsersRepository storeUsersRepository) : DomainService
{
    /// <summary>Links the user to the store with the given status, and saves the link.</summary>
    public virtual async Task<Users> CreateAsync(Guid userId, Guid storeId, string staffName, string staffNo, string staffPhone, UserStatus status)
    {
        var user = new Users(GuidGenerator.Create(), userId, storeId, staffName, staffNo, staffPhone, status, Clock.Now);
        return await storeUsersRepository.InsertAsync(user, autoSave: true).ConfigureAwait(false);
    }

    /// <summary>Sets the status of the user's link to the store; refused when there is no link.</summary>
    public virtual async Task<Users> UpdateStatusAsync(Guid userId, Guid storeId, UserStatus status)
    {
        var user = await storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == userId && x.StoreId == storeId).ConfigureAwait(false)
            ?? throw new UserNotInTheStoreErrorException(nameof(userId));
        user.Status = status;
        return await storeUsersRepository.UpdateAsync(user, autoSave: true).ConfigureAwait(false);
    }
}

/// <summary>
/// The categories a store is listed under (no operations called yet).
/// </summary>
public class StoreCategoriesManager : DomainService
{
}
