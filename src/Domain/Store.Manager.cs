using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Exceptions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Store.Store.Manager;

/// <summary>
/// Makes and changes stores; the callers save them.
/// </summary>
public class StoresManager(QuaviNia.XTime.Site.Site.IChannelsRepository channelsRepository) : DomainService
{
    /// <summary>A new store with the given fields (not saved), on its channel's site.</summary>
    public virtual async Task<Stores> CreateAsync(Guid channelId, string code, string name, string epithet, string logo, string thumb, string image,
        string phone, string email, Guid? provinceId, Guid? cityId, Guid? countyId, decimal longitude, decimal latitude, string synopsis,
        StoreStatus status, string businessHours, string address, int principalType, PrincipalCertStatus principalCertStatus,
        string principalName, string principalPhone, string principalCertName, string seoTitle, string seoKeywords, string seoDescription,
        DateTime? establishmentTime, string advantage, bool isTop, bool isHot, decimal score, int virtualViewCount, int virtualShareCount,
        int virtualFavoriteCount, decimal minPrice, decimal maxPrice, int carryingCapacity, int sort)
    {
        var store = new Stores(GuidGenerator.Create(), channelId, code, name);
        store.SiteId = (await channelsRepository.FindAsync(channelId).ConfigureAwait(false))?.SiteId ?? Guid.Empty;
        Set(store, code, name, epithet, logo, thumb, image, phone, email, provinceId, cityId, countyId, longitude, latitude, synopsis,
            status, businessHours, address, principalType, principalCertStatus, principalName, principalPhone, principalCertName,
            seoTitle, seoKeywords, seoDescription, establishmentTime, advantage, isTop, isHot, score, virtualViewCount, virtualShareCount,
            virtualFavoriteCount, minPrice, maxPrice, carryingCapacity, sort);
        return store;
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
public class StoreUsersManager(IStoreUsersRepository storeUsersRepository, IStoresRepository storesRepository) : DomainService
{
    /// <summary>Links the user to the store (in the store's channel) with the given status, and saves the link.</summary>
    public virtual async Task<Users> CreateAsync(Guid userId, Guid storeId, string staffName, string staffNo, string staffPhone, UserStatus status)
    {
        var user = new Users(GuidGenerator.Create(), userId, storeId, staffName, staffNo, staffPhone, status, Clock.Now);
        user.ChannelId = (await storesRepository.GetAsync(storeId).ConfigureAwait(false)).ChannelId;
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

/// <summary>
/// Makes and changes BaoFu account applications. The Create...NoSave and Update...Result calls
/// only change the entity (the caller inserts or updates); UpdateContractNoAsync saves it.
/// </summary>
public class BfMerchantRegisterManager(IBfMerchantRegisterRepository repository) : DomainService
{
    public Task<BfMerchantRegister> CreateNoSaveAsync(Guid id, string orgNo, string merchantNo, string terminalNo, string loginNo, string email,
        string contactMobile, string merchantName, string applyNo, string corporateName, string corporateIdCard, string regNo, string contractNo,
        bool isOpenAccount, bool isUpload, bool authResult, bool payResult)
        => Task.FromResult(new BfMerchantRegister(id, orgNo, merchantNo, terminalNo, loginNo, email, contactMobile, merchantName, applyNo,
            corporateName, corporateIdCard, regNo, contractNo, isOpenAccount, isUpload, authResult, payResult));

    /// <summary>Records where the provider posts this application's result.</summary>
    public Task UpdateNotifyUrlAsync(BfMerchantRegister register, string notifyUrl)
    {
        register.NotifyUrl = notifyUrl;
        return Task.CompletedTask;
    }

    /// <summary>Takes the given (non-empty) applicant details.</summary>
    public Task UpdateApplyInfoAsync(BfMerchantRegister register, string email, string contactMobile, string merchantName, string corporateName,
        string corporateIdCard, string regNo)
    {
        register.Email = string.IsNullOrEmpty(email) ? register.Email : email;
        register.ContactMobile = string.IsNullOrEmpty(contactMobile) ? register.ContactMobile : contactMobile;
        register.MerchantName = string.IsNullOrEmpty(merchantName) ? register.MerchantName : merchantName;
        register.CorporateName = string.IsNullOrEmpty(corporateName) ? register.CorporateName : corporateName;
        register.CorporateIdCard = string.IsNullOrEmpty(corporateIdCard) ? register.CorporateIdCard : corporateIdCard;
        register.RegNo = string.IsNullOrEmpty(regNo) ? register.RegNo : regNo;
        return Task.CompletedTask;
    }

    public Task UpdatePayResultAsync(BfMerchantRegister register, bool payResult)
    {
        register.PayResult = payResult;
        return Task.CompletedTask;
    }

    public Task UpdateAuthResultAsync(BfMerchantRegister register, string contractNo, bool authResult)
    {
        register.ContractNo = contractNo;
        register.AuthResult = authResult;
        return Task.CompletedTask;
    }

    public Task UpdateIsOpenAccountAsync(BfMerchantRegister register, bool isOpenAccount)
    {
        register.IsOpenAccount = isOpenAccount;
        return Task.CompletedTask;
    }

    public Task UpdateApplyNoAsync(BfMerchantRegister register, string applyNo)
    {
        register.ApplyNo = applyNo;
        return Task.CompletedTask;
    }

    public Task UpdateIsUploadAsync(BfMerchantRegister register, bool isUpload)
    {
        register.IsUpload = isUpload;
        return Task.CompletedTask;
    }

    /// <summary>Stores the contract number of the opened account and saves the application.</summary>
    public async Task UpdateContractNoAsync(BfMerchantRegister register, string contractNo)
    {
        register.ContractNo = contractNo;
        await repository.UpdateAsync(register).ConfigureAwait(false);
    }
}

/// <summary>Makes and changes BaoFu merchant filings; the caller inserts or updates them.</summary>
public class BfMerchantReportManager : DomainService
{
    /// <summary>A new filing; an empty auth type is kept as none (null), since no binding has been made.</summary>
    public Task<BfMerchantReport> CreateNoSaveAsync(string orgNo, string merchantNo, string terminalNo, string loginNo, string simId, string uniqueId,
        string authType, string authContent)
        => Task.FromResult(new BfMerchantReport(GuidGenerator.Create(), orgNo, merchantNo, terminalNo, loginNo, simId, uniqueId,
            string.IsNullOrEmpty(authType) ? null : authType, string.IsNullOrEmpty(authContent) ? null : authContent));

    /// <summary>Records the bound authorisation.</summary>
    public Task UpdateAuthBindAsync(BfMerchantReport report, string authType, string authContent)
    {
        report.AuthType = authType;
        report.AuthContent = authContent;
        return Task.CompletedTask;
    }
}

/// <summary>Makes and changes the stores' BaoFu account applications; each call saves.</summary>
public class StoreBfAccountRegisterManager(IStoreBfAccountRegisterRepository repository) : DomainService
{
    /// <summary>A new application in Audit state, in the current tenant, saved at once.</summary>
    public async Task<BfAccountRegister> CreateAsync(Guid id, Guid storeId, Guid registerId, Guid paymentChannelId, Guid applicationClientId)
        => await repository.InsertAsync(new BfAccountRegister(id, storeId, registerId, paymentChannelId, applicationClientId, CurrentTenant?.Id), autoSave: true).ConfigureAwait(false);

    /// <summary>Sets the payment channel and state.</summary>
    public async Task UpdateAsync(BfAccountRegister register, Guid paymentChannelId, BfAccountRegisterStatus status)
    {
        register.PaymentChannelId = paymentChannelId;
        register.Status = status;
        await repository.UpdateAsync(register).ConfigureAwait(false);
    }

    /// <summary>Sets the state.</summary>
    public async Task UpdateStatusAsync(BfAccountRegister register, BfAccountRegisterStatus status)
    {
        register.Status = status;
        await repository.UpdateAsync(register).ConfigureAwait(false);
    }
}

/// <summary>
/// Binds users to stores as customers and changes their customer name and number.
/// </summary>
public class StoreCustomersManager(IStoreCustomersRepository repository) : DomainService
{
    /// <summary>
    /// The user's customer row of the store: the existing one when the user is a customer of the
    /// store already, else a new one added to the repository (saved with the unit of work).
    /// </summary>
    public virtual async Task<Customers> CreateAsync(Guid userId, Guid storeId, string customerName, string customerNo)
    {
        var existing = await repository.FirstOrDefaultAsync(x => x.UserId == userId && x.StoreId == storeId).ConfigureAwait(false);
        if (existing != null)
        {
            return existing;
        }

        var customer = new Customers(GuidGenerator.Create(), userId, storeId, customerName, customerNo, Clock.Now);
        return await repository.InsertAsync(customer).ConfigureAwait(false);
    }

    /// <summary>
    /// Changes the name and number of the user's customer row of the store and saves it.
    /// </summary>
    public virtual async Task<Customers> UpdateAsync(Guid userId, Guid storeId, string customerName, string customerNo)
    {
        var customer = await repository.FirstOrDefaultAsync(x => x.UserId == userId && x.StoreId == storeId).ConfigureAwait(false)
            ?? throw new UserNotStoreCustomerErrorException(nameof(userId));
        customer.CustomerName = customerName;
        customer.CustomerNo = customerNo;
        return await repository.UpdateAsync(customer, autoSave: true).ConfigureAwait(false);
    }
}

/// <summary>
/// Builds a store's category links.
/// </summary>
public class CategoriesManager : DomainService
{
    /// <summary>
    /// A new link of the store to the category, counting <paramref name="quantity"/> contents; the
    /// caller inserts it.
    /// </summary>
    public virtual Task<Categories> CreateAsync(Guid? tenantId, Guid storeId, Guid categoryId, int quantity)
        => Task.FromResult(new Categories(tenantId, storeId, categoryId, quantity));
}

