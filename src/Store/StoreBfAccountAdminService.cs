/*
 * Links stores to Bf merchant accounts. CreateAsync checks the store and client, then asks
 * IBfAccountAdminService to open an account with a notify URL that carries a freshly generated
 * local record id, and saves a store register row pointing at the remote register it gets back.
 * The anonymous OpenNotifyAsync endpoint receives the callback on that URL, finds the local row
 * across tenants, switches to its tenant and decrypts the posted form with the certificate named
 * in the matching account config. On success it creates a payment channel and marks the row
 * successful. QueryAsync and ModifyAsync translate the local row id into the remote register id
 * before delegating, while GetPageAsync and GetAsync read rows back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;
using QuaviNia.BaoFu.Payment;
using QuaviNia.BaoFu.Payment.Dtos;
using QuaviNia.XTime.Common.Helper;
using QuaviNia.XTime.Enum;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Shop.Service;
using QuaviNia.XTime.Shop.Service.Dto.Admin;
using QuaviNia.XTime.Shop.Service.Manager;
using QuaviNia.XTime.Site.Application;
using QuaviNia.XTime.Site.Application.Admin.Dtos;
using QuaviNia.XTime.Store.Enum.Store;
using QuaviNia.XTime.Store.Site;
using QuaviNia.XTime.Store.Store.Admin.Dtos;
using QuaviNia.XTime.Store.Store.App.Dtos;
using QuaviNia.XTime.Store.Store.Manager;


namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// Every public method except OpenNotifyAsync logs an exception and rethrows it. OpenNotifyAsync
/// instead catches it and answers the caller with status 500 and the body FAIL.
/// </summary>
public class StoreBfAccountAdminService: ApplicationService,IStoreBfAccountAdminService
{
    private readonly IBfAccountAdminService _bfAccountAdminService;
    private readonly IBfMerchantRegisterRepository _bfMerchantRegisterRepository;
    private readonly BfMerchantRegisterManager _bfMerchantRegisterManager;
    private readonly IBfAccountConfigRepository _bfAccountConfigRepository;
    private readonly IStoreBfAccountRegisterRepository _storeBfAccountRegisterRepository;
    private readonly StoreBfAccountRegisterManager _storeBfAccountRegisterManager;
    private readonly IApplicationClientsRepository _applicationClientsRepository;
    private readonly IStoresRepository _storesRepository;
    private readonly IStorePaymentChannelsRepository _storePaymentChannelsRepository;
    private readonly PaymentChannelsManager _paymentChannelsManager;
    /// <summary>
    /// Gives OpenNotifyAsync the raw request form and lets it write its plain-text OK or FAIL body
    /// directly, since that method returns no value.
    /// </summary>
    private readonly IHttpContextAccessor _httpContextAccessor;
    /// <summary>
    /// Lets OpenNotifyAsync switch off the multi-tenant filter: the callback arrives anonymously,
    /// so the store register row must be found before any tenant is known.
    /// </summary>
    private readonly IDataFilter _dataFilter;
    

    public StoreBfAccountAdminService(IBfAccountAdminService bfAccountAdminService, IBfMerchantRegisterRepository bfMerchantRegisterRepository, BfMerchantRegisterManager bfMerchantRegisterManager, IBfAccountConfigRepository bfAccountConfigRepository, IStoreBfAccountRegisterRepository storeBfAccountRegisterRepository, StoreBfAccountRegisterManager storeBfAccountRegisterManager, IApplicationClientsRepository applicationClientsRepository, IStoresRepository storesRepository, IStorePaymentChannelsRepository storePaymentChannelsRepository, PaymentChannelsManager paymentChannelsManager, IHttpContextAccessor httpContextAccessor, IDataFilter dataFilter)
    {
        _bfAccountAdminService = bfAccountAdminService;
        _bfMerchantRegisterRepository = bfMerchantRegisterRepository;
        _bfMerchantRegisterManager = bfMerchantRegisterManager;
        _bfAccountConfigRepository = bfAccountConfigRepository;
        _storeBfAccountRegisterRepository = storeBfAccountRegisterRepository;
        _storeBfAccountRegisterManager = storeBfAccountRegisterManager;
        _applicationClientsRepository = applicationClientsRepository;
        _storesRepository = storesRepository;
        _storePaymentChannelsRepository = storePaymentChannelsRepository;
        _paymentChannelsManager = paymentChannelsManager;
        _httpContextAccessor = httpContextAccessor;
        _dataFilter = dataFilter;
    }
    
    /// <summary>
    /// 门店申请开户
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<ResponseData<StoreBfAccountCreateResponseDto>> CreateAsync( StoreBfAccountCreateRequestDto input)
    {
       
        // The response starts empty; each early return fills only Status and Message and leaves
        // Data unset.
        ResponseData<StoreBfAccountCreateResponseDto> response = new ResponseData<StoreBfAccountCreateResponseDto>();
        try
        {
            var store = await _storesRepository.FindAsync(x => x.Id == input.StoreId).ConfigureAwait(false);
            if (store == null)
            {
                response.Status = ResponseStatus.ShopNotExist;
                response.Message = "门店不存在";
                return response;
            }

            // A missing client returns the same ShopNotExist status as a missing store, so callers
            // can tell the two cases apart only by the message.
            var client = await _applicationClientsRepository.FindAsync(x => x.Id == input.ClientId).ConfigureAwait(false);
            if (client == null)
            {
                response.Status = ResponseStatus.ShopNotExist;
                response.Message = "客户端不存在";
                return response;
            }

            // Any existing row for this store and client blocks a new application unless its
            // status is Failure, so a failed application can be retried while a pending or
            // successful one cannot.
            var register = await _storeBfAccountRegisterRepository.FindAsync(x => x.StoreId == input.StoreId && x.ApplicationClientId == client.Id && x.Status != BfAccountRegisterStatus.Failure).ConfigureAwait(false);
            if (register != null)
            {
                response.Status = ResponseStatus.AlreadyBfAccountRegister;
                response.Message = "已经申请开户";
                return response;
            }

            // The id is generated before the remote call because it is embedded in the notify URL.
            // The same id is then passed to the manager, so the id arriving in the callback
            // matches the saved row.
            var storeAccountRegisterId = GuidGenerator.Create();
            BfAccountCreateRequestDto createRequestDto = new BfAccountCreateRequestDto();
            // NotifyUrl is assigned after the property copy, so whatever the copy wrote there is
            // replaced.
            JsonHelper.CopyProperties(input,createRequestDto);
            // With a configured base B and generated id G, the URL is
            // B/api/store/admin/bf-account/register-call-back/G, which is the route declared on
            // OpenNotifyAsync.
            createRequestDto.NotifyUrl = $"{ConfigHelper.Configuration["App:BfPayCallbackUrl"]}/api/store/admin/bf-account/register-call-back/{storeAccountRegisterId.ToString()}";
            var createResponse = await _bfAccountAdminService.OpenAsync(createRequestDto).ConfigureAwait(false);
            // A remote failure passes its status and message through unchanged. No local row is
            // saved in that case, so the duplicate check above does not block the next attempt.
            if (createResponse.Status != ResponseStatus.Success)
            {
                response.Status = createResponse.Status;
                response.Message = createResponse.Message;
                return response;
            }
            Logger.LogInformation("门店申请开户成功");
            // The row is saved only after the remote call succeeds. Its RegisterId comes from the
            // remote response and links it to the merchant register that later callbacks, queries
            // and edits look up.
            var storeBfAccountRegister = await _storeBfAccountRegisterManager.CreateAsync(storeAccountRegisterId,input.StoreId,createResponse.Data.RegisterId, Guid.Empty,client.Id).ConfigureAwait(false);
    
            response.Status = ResponseStatus.Success;
            response.Data = new StoreBfAccountCreateResponseDto()
            {
                RegisterId = storeBfAccountRegister.Id
            };
            return response;
            
            
        }
        catch (Exception e)
        {
            Logger.LogError(e, "门店申请开户失败");
            throw;
        }
    }
    /// <summary>
    /// 门店开户结果回调 
    /// </summary>
    /// <param name="registerId"></param>
    [AllowAnonymous]
    [Microsoft.AspNetCore.Mvc.HttpPost("api/store/admin/bf-account/register-call-back/{registerId}")]
    public async Task OpenNotifyAsync(string registerId)
    {
        try
        {
            
            // StringValues.ToString joins a multi-valued field with commas, so each form key maps
            // to one string.
            Dictionary<string,string> parameters = _httpContextAccessor.HttpContext!.Request.Form.ToDictionary(f => f.Key,f => f.Value.ToString());

            var jsonParameters = JsonHelper.SerializeObject(parameters);
            
            Logger.LogInformation("-----App：OpenNotifyAsync，门店宝付开户结果回调，registerId：{RegisterId}，content：{Content}！",registerId,jsonParameters);


            BfAccountRegister storeBfRegister;
            // The tenant filter is off only inside this using block; lookups after the block run
            // with tenant filtering again.
            using (_dataFilter.Disable<IMultiTenant>())
            {
                // Guid.Parse throws FormatException for a non-GUID route value, which the catch
                // below turns into a 500 FAIL reply.
                storeBfRegister = await _storeBfAccountRegisterRepository.FindAsync(x => x.Id == Guid.Parse(registerId)).ConfigureAwait(false);
                // An unknown id is acknowledged with 200 OK rather than an error reply.
                if (storeBfRegister == null)
                {
                    Logger.LogInformation("门店宝付开户结果回调未找到对应的开户记录");
                    _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                    await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                    return;
                }

                // A row already marked Success is acknowledged without reprocessing, so a repeated
                // notification cannot create a second payment channel.
                if (storeBfRegister.Status == BfAccountRegisterStatus.Success)
                {
                    Logger.LogInformation("门店宝付开户结果回调已经处理成功");
                    _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                    await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                    return;
                }

            }
            // Switches to the row's tenant so the following repository lookups are scoped to it.
            // This must come after the using block, because the tenant filter is active again
            // there.
            CurrentTenant.Change(storeBfRegister.TenantId);

            // Uses the remote register id stored by CreateAsync.
            var bfMerchantRegister =
                await _bfMerchantRegisterRepository.FindAsync(x => x.Id == storeBfRegister.RegisterId).ConfigureAwait(false);
            if (bfMerchantRegister == null)
            {
                Logger.LogInformation("门店宝付开户结果回调未找到对应的宝付开户记录");
                _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                return;
            }
            // The account config is matched on the merchant number and terminal number pair. Its
            // JSON Config holds the certificate and key file names and the pay API settings used
            // below.
            var bfAccountConfig = await _bfAccountConfigRepository.FindAsync(x => x.MerchantNo == bfMerchantRegister.MerchantNo && x.TerminalNo == bfMerchantRegister.TerminalNo).ConfigureAwait(false);
            var bfAccountConfigDto = JsonHelper.Deserialize<BfAccountConfigDto>(bfAccountConfig.Config);
            // Decryption works on the whole posted form, not on a single field, and uses the
            // certificate file named in the config.
            CreateAccountNotifyRequestDto requestDto = new CreateAccountNotifyRequestDto()
            {
                Content = parameters,
                CerFileName = bfAccountConfigDto.CerFileName,
            };
            Logger.LogInformation("门店宝付开户结果回调解密");
            var decryptResponse = QuaviNia.BaoFu.Payment.AccountInfoManager.NotifyAccountDecrypt(requestDto);

            // If decryption fails, the reply is 500 FAIL and the row keeps its current status.
            if (decryptResponse.Success)
            {
                Logger.LogInformation("门店宝付开户结果回调解密成功,Content:{Content}",JsonHelper.SerializeObject(decryptResponse.Result));

                // State "1" is handled as a successful opening.
                if (decryptResponse.Result.State == "1")
                {
                    Logger.LogInformation("门店宝付开户结果回调解密成功,State:{State}",decryptResponse.Result.State);
                    
                    // A channel is created only when no Effective channel exists for this store
                    // and client. If one already exists, the row is left untouched and the reply
                    // is still OK.
                    var paymentChannels = await _storePaymentChannelsRepository.FindAsync(x => x.StoreId == storeBfRegister.StoreId && x.ApplicationClientId == storeBfRegister.ApplicationClientId && x.Status == PaymentChannelStatus.Effective).ConfigureAwait(false);

                    if (paymentChannels == null)
                    {
                        Logger.LogInformation("新增门店支付配置");
                        var client = await _applicationClientsRepository.FindAsync(x => x.Id == storeBfRegister.ApplicationClientId).ConfigureAwait(false);
                        // SubMchId comes from the client's own JSON Config, not from the account
                        // config.
                        var clientConfigDto = JsonHelper.Deserialize<ApplicationClientConfigDto>(client.Config);
                        // Combines the account config's pay settings, the merchant register's
                        // merchant and terminal numbers, and the ContractNo from the decrypted
                        // result, which is stored as SharingMerId.
                        var paymentConfigDto = new StorePaymentChannelsConfigDto()
                        {
                            ApiUrl = bfAccountConfigDto.PayApiUrl,
                            MerId = bfMerchantRegister.MerchantNo,
                            TerId = bfMerchantRegister.TerminalNo,
                            PfxFileName = bfAccountConfigDto.PfxFileName,
                            PrivatePw = bfAccountConfigDto.PrivatePw,
                            CerFileName = bfAccountConfigDto.CerFileName,
                            SubMchId = clientConfigDto.SubMchId,
                            SharingMerId = decryptResponse.Result.ContractNo,
                        };
                        var paymentConfigDtoStr = JsonHelper.SerializeObject(paymentConfigDto);
                        Logger.LogInformation("新增门店支付配置,MerId:{MerId},TerId:{TerId}",paymentConfigDto.MerId,paymentConfigDto.TerId);
                        // The channel code is a fixed prefix plus RandomStr(8), and the whole
                        // config object is saved as one serialized JSON string.
                        var paymentChannel = await _paymentChannelsManager.CreateAsync(storeBfRegister.StoreId,storeBfRegister.ApplicationClientId,Guid.Empty,
                            "宝付支付",$"BaoFuPay-{RandomHelper.RandomStr(8)}",string.Empty,string.Empty,paymentConfigDtoStr).ConfigureAwait(false);
                        // The channel is created first so that its id can be stored on the row.
                        // Marking the row Success is what makes the earlier check skip later
                        // repeats. The ContractNo is then written back to the merchant register.
                        await _storeBfAccountRegisterManager.UpdateAsync(storeBfRegister,paymentChannel.Id,BfAccountRegisterStatus.Success).ConfigureAwait(false);
                        Logger.LogInformation("更新门店开户记录成功");
                        await _bfMerchantRegisterManager.UpdateContractNoAsync(bfMerchantRegister,decryptResponse.Result.ContractNo).ConfigureAwait(false);
                        Logger.LogInformation("宝付开户结果回调更新商户客户号成功");
                       
                    }
                    
                    _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                    await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                    
                }
                else if (decryptResponse.Result.State == "-1" || decryptResponse.Result.State == "0")
                {
                    // States "-1" and "0" mark the row Failure, which lets the store apply again
                    // through CreateAsync.
                    Logger.LogWarning("门店开户结果回调，开户失败,ErrMsg:{ErrMsg}",decryptResponse.Result.ErrorMsg);
                    await _storeBfAccountRegisterManager.UpdateStatusAsync(storeBfRegister,BfAccountRegisterStatus.Failure).ConfigureAwait(false);
                    _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                    await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                    
                }
                else
                {
                    // Any other state is acknowledged without changing the row, so it keeps its
                    // current status until a later callback arrives.
                    _httpContextAccessor.HttpContext.Response.StatusCode = 200;
                    await _httpContextAccessor.HttpContext.Response.WriteAsync("OK").ConfigureAwait(false);
                    return;
                }
               
            }
            else
            {
                Logger.LogInformation("门店宝付开户结果回调解密失败,ErrorMsg:{ErrorMsg}",decryptResponse.ErrorMsg);
                
                _httpContextAccessor.HttpContext.Response.StatusCode = 500;
                await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false);
                
            }
     
                
        }
        catch (Exception e)
        {
            // Any exception, including a bad id or a missing config or client, is logged and
            // answered with 500 FAIL; it is not rethrown.
            Logger.LogError(e, "宝付开户结果回调异常");
            _httpContextAccessor.HttpContext.Response.StatusCode = 500;
            await _httpContextAccessor.HttpContext.Response.WriteAsync("FAIL").ConfigureAwait(false);
        }

    }
    /// <summary>
    /// 宝付开户查询
    /// </summary>
    /// <param name="registerId"></param>
    /// <returns></returns>
    public async Task<ResponseData<CreateAccountQueryResponseDto>> QueryAsync(Guid registerId)
    {
        ResponseData<CreateAccountQueryResponseDto> response = new ResponseData<CreateAccountQueryResponseDto>();
        try
        {
            
            // The argument is the local store register id, not the remote register id.
            var storeBfRegister = await _storeBfAccountRegisterRepository.FindAsync(x => x.Id == registerId).ConfigureAwait(false);
            if (storeBfRegister == null)
            {
                response.Status = ResponseStatus.ShopNotExist;
                response.Message = "门店开户记录不存在";
                return response;
            }
            
            // The downstream response is returned as is, so its status, message and data reach the
            // caller unchanged.
            var queryResponse = await _bfAccountAdminService.QueryAsync(storeBfRegister.RegisterId).ConfigureAwait(false);
            return queryResponse;

        }
        catch (Exception e)
        {
            // Unlike the other methods, this one logs the exception at information level before
            // rethrowing it.
            Logger.LogInformation(e, "门店宝付开户查询异常");
            throw;
        }
    }
    /// <summary>
    /// 门店开户信息修改
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<ResponseData<AccountModifyResponseDto>> ModifyAsync(StoreBfAccountModifyRequestDto input)
    {
        ResponseData<AccountModifyResponseDto> response = new ResponseData<AccountModifyResponseDto>();
        try
        {
            // input.RegisterId is the local row id; it is translated to the remote id below.
            var storeBfRegister = await _storeBfAccountRegisterRepository.FindAsync(x => x.Id == input.RegisterId).ConfigureAwait(false);
            if (storeBfRegister == null)
            {
                response.Status = ResponseStatus.ShopNotExist;
                response.Message = "门店开户记录不存在";
                return response;
            }
            BfAccountModifyRequestDto bfAccountModifyRequestDto = new BfAccountModifyRequestDto();
            JsonHelper.CopyProperties(input,bfAccountModifyRequestDto);
            // Set after the copy, so the remote register id always replaces any local id the copy
            // may have carried across.
            bfAccountModifyRequestDto.RegisterId = storeBfRegister.RegisterId;
            var modifyResponse = await _bfAccountAdminService.ModifyAsync(bfAccountModifyRequestDto).ConfigureAwait(false);
            return modifyResponse;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "门店宝付开户信息修改异常");
            throw;
        }
    }

    /// <summary>
    /// 门店开户记录分页查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<ResponseData<PagedResultDto<StoreBfAccountRegisterPageResponseDto>>> GetPageAsync(StoreBfAccountRegisterPageRequestDto input)
    {
       
        ResponseData<PagedResultDto<StoreBfAccountRegisterPageResponseDto>> response = new ResponseData<PagedResultDto<StoreBfAccountRegisterPageResponseDto>>();
        
        try
        {
            // Only paging and sorting are taken into this object; the filters are read straight
            // from input.
            PagedAndSortedResultRequestDto pagedInput = new PagedAndSortedResultRequestDto(){MaxResultCount= input.MaxResultCount, SkipCount = input.SkipCount, Sorting = input.Sorting};
          
            // Inner joins drop any register row whose store or client row is missing, so such rows
            // never appear or count. Each result carries the row as F, its store as S and its
            // client as Ac.
            var query = from f in (await _storeBfAccountRegisterRepository.GetQueryableAsync().ConfigureAwait(false))
                join s in await _storesRepository.GetQueryableAsync().ConfigureAwait(false) on f.StoreId equals s.Id
                join ac in await _applicationClientsRepository.GetQueryableAsync().ConfigureAwait(false) on f.ApplicationClientId equals ac.Id
                select new { F = f, S = s, Ac =ac };
            
            // An empty Guid means no filter for that field. A status of Audit means no status
            // filter at all, so Audit rows are returned along with every other status.
            var filteredFees = query
                .WhereIf(Guid.Empty != input.StoreTenantId, x => x.F.TenantId == input.StoreTenantId)
                .WhereIf(Guid.Empty != input.StoreId, x => x.F.StoreId == input.StoreId)
                .WhereIf(Guid.Empty != input.ApplicationClientId, x => x.F.ApplicationClientId == input.ApplicationClientId)
                .WhereIf(BfAccountRegisterStatus.Audit != input.BfAccountRegisterStatus, x => x.F.Status == input.BfAccountRegisterStatus);

            // The count is taken before paging, so it is the total number of matches, not the page
            // size.
            var count = await AsyncExecuter.CountAsync(filteredFees).ConfigureAwait(false);

            // Sorting is a dynamic LINQ string evaluated against the joined shape, so field names
            // need an F., S. or Ac. prefix. With SkipCount 20 and MaxResultCount 10, rows 21 to 30
            // of the sorted set are returned.
            var result = await AsyncExecuter.ToListAsync(
                filteredFees.OrderBy(pagedInput.Sorting ?? "F.CreationTime desc").PageBy(pagedInput.SkipCount, pagedInput.MaxResultCount)).ConfigureAwait(false);
            
            
            List<StoreBfAccountRegisterPageResponseDto> dtos = new List<StoreBfAccountRegisterPageResponseDto>();
            foreach (var r in result)
            {
                // TenantName is filled from the store's Holder, and the code and name come from
                // the store row.
                var dto = new StoreBfAccountRegisterPageResponseDto()
                {
                    TenantId = r.F.TenantId,
                    TenantName = r.S.Holder,
                    StoreId = r.F.StoreId,
                    StoreCode = r.S.Code,
                    StoreName = r.S.Name,
                    ApplicationClientId = r.F.ApplicationClientId,
                    ApplicationClientName = r.Ac.Name,
                };
                // The copy runs after the initializer, so any property that also exists on the
                // register row takes the row's value.
                JsonHelper.CopyProperties(r.F,dto);
                dtos.Add(dto);
            }
            
            // Pairs the pre-paging total with the current page's items.
            var responsePagedResult = new PagedResultDto<StoreBfAccountRegisterPageResponseDto>(count, dtos);
            response.Status = ResponseStatus.Success;
            response.Data = responsePagedResult;
            return response;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "门店开户记录分页查询异常");
            throw;
        }
    }
    /// <summary>
    /// 门店开户记录查询
    /// </summary>
    /// <param name="registerId"></param>
    /// <returns></returns>
    public async Task<ResponseData<StoreBfAccountDto>> GetAsync(Guid registerId)
    {
       
        ResponseData<StoreBfAccountDto> response = new ResponseData<StoreBfAccountDto>();
        
        try
        {
            // Looks up by the local row id and returns ShopNotExist when no row matches.
            var storeBfAccountRegister = await _storeBfAccountRegisterRepository.FindAsync(x => x.Id == registerId).ConfigureAwait(false);
            if (storeBfAccountRegister == null)
            {
                response.Status = ResponseStatus.ShopNotExist;
                response.Message = "门店开户记录不存在";
                return response;
            }
            
            
            // A local row whose remote merchant register is missing is reported as not found, with
            // its own message.
            var bfAccountRegister = await _bfMerchantRegisterRepository.FindAsync(x => x.Id == storeBfAccountRegister.RegisterId).ConfigureAwait(false);
            
            if (bfAccountRegister == null)
            {
                response.Status = ResponseStatus.ShopNotExist;
                response.Message = "宝付开户记录不存在";
                return response;
            }

            var responseDto = new StoreBfAccountDto();
            // The returned data is copied from the remote merchant register, not from the store
            // register row.
            JsonHelper.CopyProperties(bfAccountRegister,responseDto);
            response.Status = ResponseStatus.Success;
            response.Data = responseDto;
            return response;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "门店开户记录查询异常");
            throw;
        }
    }
    
}
