using QuaviNia.XTime.Store.Enum.Store;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace QuaviNia.XTime.Store.Store.Manager;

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
