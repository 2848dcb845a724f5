/*
 * Serves store staff administration. It returns the signed-in user's store membership together
 * with their user profile and store, and issues invite codes tied to a store. It also pages store
 * staff by joining membership rows to user rows under optional filters, reads one member with
 * identity and organization-unit details, and reviews a member by setting a status and adding
 * organization units. Each method reads through the injected repositories or services and maps
 * entities to DTOs with ObjectMapper, so calls share no state beyond those dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Common;
using QuaviNia.XTime.Site.Common.Dtos;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Exceptions;
using QuaviNia.XTime.Site.User;
using QuaviNia.XTime.Store.Store.Admin.Dtos;

namespace QuaviNia.XTime.Store.Store;

/// <summary>
/// 门店用户应用服务
/// </summary>
public class StoreUsersAdminAppService : ApplicationService, IStoreUsersAdminAppService
{
	/// <summary>
	/// Holds store membership rows of type Users, keyed by UserId and StoreId; these are separate
	/// from the user accounts in _usersRepository.
	/// </summary>
	private readonly IStoreUsersRepository _storeUsersRepository;
	private readonly IUsersAppService _usersAppService;
	private readonly IStoresRepository _storesRepository;
	private readonly IMysteryCodesAdminAppService _mysteryCodesAdminAppService;
	/// <summary>
	/// Its entities are joined by Id to membership UserId in GetPageAsync and mapped as
	/// IdentityUser in GetAsync.
	/// </summary>
	private readonly QuaviNia.XTime.Store.User.IUsersRepository _usersRepository;
	private readonly Manager.StoreUsersManager _storeUsersManager;
	private readonly Volo.Abp.Identity.IdentityUserManager _identityUserManager;
	private readonly Company.User.IUsersAdminAppService _usersAdminAppService;
	public StoreUsersAdminAppService(
		IStoreUsersRepository storeUsersRepository,
		IUsersAppService usersAppService,
		IStoresRepository storesRepository,
		IMysteryCodesAdminAppService mysteryCodesAdminAppService,
		QuaviNia.XTime.Store.User.IUsersRepository usersRepository,
		Manager.StoreUsersManager storeUsersManager,
		Volo.Abp.Identity.IdentityUserManager identityUserManager,
		Company.User.IUsersAdminAppService usersAdminAppService
		)
	{
		_storeUsersRepository = storeUsersRepository;
		_usersAppService = usersAppService;
		_storesRepository = storesRepository;
		_mysteryCodesAdminAppService = mysteryCodesAdminAppService;
		_usersRepository = usersRepository;
		_storeUsersManager = storeUsersManager;
		_identityUserManager = identityUserManager;
		_usersAdminAppService = usersAdminAppService;
	}

	/// <summary>
	/// 获取当前用户
	/// </summary>
	/// <returns></returns>
	public virtual async Task<StoreUsersDto?> GetCurrentUserAsync()
	{
		var response = new StoreUsersDto();
		try
		{
			// Only the first membership row is used, so if the caller belongs to several stores,
			// which store is returned depends on the repository's row order.
			var list = await _storeUsersRepository.GetListAsync(x => x.UserId == this.CurrentUser.Id).ConfigureAwait(false);
			Users? model = list.FirstOrDefault();
			if (model == null)
			{
				throw new DataNotExistsErrorException("GetCurrentUser");
			}
			// A membership with an empty StoreId cannot lead to a store, so it is rejected before
			// any mapping.
			if (model.StoreId == Guid.Empty)
			{
				throw new ParameterValueErrorException("GetCurrentUser");
			}
			response = ObjectMapper.Map<Users, StoreUsersDto>(model);
			// 登录人员信息
			var user = await _usersAppService.GetCurrentUserAsync().ConfigureAwait(false);
			response.User = user;
			// 门店信息
			var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == model.StoreId).ConfigureAwait(false);
			if (store == null)
			{
				throw new DataNotExistsErrorException(nameof(store));
			}
			response.Store = ObjectMapper.Map<Stores, StoreUsersStoreDto>(store);
			return response;
		}
		catch (Exception ex) when (ex is not BusinessException)
		{
			// Any exception that is not a BusinessException is wrapped in a UserFriendlyException
			// named after this method, with the original as inner exception; BusinessException
			// instances propagate unchanged.
			throw new UserFriendlyException(nameof(GetCurrentUserAsync), innerException: ex);
		}
	}

	/// <summary>
	/// 生成邀请码
	/// </summary>
	/// <param name="storeId">门店Id</param>
	/// <returns></returns>
	public virtual async Task<StoreInviteCodeCreateResponseDto> CreateStoreInviteCodeAsync(Guid storeId)
	{
		var response = new StoreInviteCodeCreateResponseDto();
		// The store must be given and must exist before a code is created, so no code is ever
		// bound to a missing store.
		if (storeId == Guid.Empty)
		{
			throw new ParameterValueErrorException(nameof(storeId));
		}
		var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == storeId).ConfigureAwait(false);
		if (store == null)
		{
			throw new DataNotExistsErrorException(nameof(store));
		}
		// The code's config holds a single StoreId entry carrying the store's Id as text, which is
		// the only link stored between the code and the store.
		List<MysteryCodesConfigDto> Config = new List<MysteryCodesConfigDto>();
		Config.Add(
			new MysteryCodesConfigDto()
			{
				Key="StoreId",
				Value=store.Id.ToString(),
			}
			);
		// The code is recorded against the calling user and typed as a store code.
		var code=await _mysteryCodesAdminAppService.InsertAsync(new QuaviNia.XTime.Site.Common.Admin.Dtos.MysteryCodesCreateDto()
		{ 
			UserId=this.CurrentUser.Id,
			Config=Config,
			Type=QuaviNia.XTime.Site.Enum.MysteryCode.MysteryCodeType.StoreCode,
		}).ConfigureAwait(false);
		// A null result or an empty code string is reported as missing data instead of returning
		// an unusable code.
		if (code==null||string.IsNullOrEmpty(code.Code))
		{
			throw new DataNotExistsErrorException(nameof(code));
		}
		response.Code = code.Code;
		return response;
	}
	/// <summary>
	/// 分页获取门店员工数据
	/// </summary>
	/// <param name="input">查询条件</param>
	/// <returns></returns>
	public virtual async Task<PagedResultDto<StoreUsersPageResponseDto>> GetPageAsync(StoreUsersPageRequestDto input)
	{
		var response = new PagedResultDto<StoreUsersPageResponseDto>();
		var query = new PagedAndSortedResultRequestDto();
		query.MaxResultCount = input.PageSize;
		query.SkipCount = input.GetSkipCount();
		//所有的门店员工信息
		var storeUsers = await _storeUsersRepository.GetQueryableAsync().ConfigureAwait(false);
		// The store filter applies only when StoreId is present and not Guid.Empty; otherwise
		// staff from every store are listed.
		if (input.StoreId.HasValue)
		{
			storeUsers = storeUsers.WhereIf(input.StoreId != Guid.Empty, x => x.StoreId == input.StoreId);
		}
		//所有的用户
		var users = await _usersRepository.GetQueryableAsync().ConfigureAwait(false);
		//条件查询
		var storeUserList = from storeUsersItem in storeUsers
							join usersItem in users on storeUsersItem.UserId equals usersItem.Id
							orderby storeUsersItem.CreateDate descending
							select new
							{
								storeUsers = storeUsersItem,
								users = usersItem
							};
		// Staff number and phone must match exactly, while the date bounds are inclusive at both
		// ends and the name is a substring match. Each filter is skipped when its input is empty
		// or null.
		storeUserList = storeUserList.WhereIf(!string.IsNullOrEmpty(input.StaffNo), x => x.storeUsers.StaffNo == input.StaffNo)
						.WhereIf(!string.IsNullOrEmpty(input.PhoneNumber), x => x.users.PhoneNumber == input.PhoneNumber)
						.WhereIf(input.Status.HasValue, x => x.storeUsers.Status == input.Status)
						.WhereIf(input.StartCreateDate.HasValue, x => x.storeUsers.CreateDate >= input.StartCreateDate)
						.WhereIf(input.EndCreateDate.HasValue, x => x.storeUsers.CreateDate <= input.EndCreateDate)
						.WhereIf(!string.IsNullOrEmpty(input.StaffName), x => x.storeUsers.StaffName.Contains(input.StaffName))
						;
		// The total is counted after filtering and before paging, so with 23 matches and PageSize
		// 10 the result carries 23 and at most 10 items.
		var count = storeUserList.Count();
		// Id is the user's Id, not the membership row's, which is the key GetAsync and ReviewAsync
		// expect.
		var dtoItem = storeUserList.PageBy(query).Select(x => new StoreUsersPageResponseDto
		{
			StoreId = x.storeUsers.StoreId,
			CreateDate = x.storeUsers.CreateDate,
			StaffName = x.storeUsers.StaffName,
			StaffNo = x.storeUsers.StaffNo,
			Id = x.users.Id,
			StaffPhone = x.storeUsers.StaffPhone,
			Status = x.storeUsers.Status,
		}).ToList();
		response = new PagedResultDto<StoreUsersPageResponseDto>(count, dtoItem);
		return response;
	}

	/// <summary>
	/// 根据主键获取数据
	/// </summary>
	/// <param name="id">要获取的数据的主键</param>
	/// <returns></returns>
	public virtual async Task<StoreUsersDto> GetAsync(Guid id, StoreUsersRequest input)
	{
		var response = new StoreUsersDto();
		// The id is a user Id, and it must be a member of the requested store; a user in a
		// different store gets UserNotInTheStore.
		var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == id && x.StoreId == input.StoreId).ConfigureAwait(false);
		if (storeUser == null)
		{
			throw new UserNotInTheStoreErrorException(nameof(storeUser));
		}
		response = ObjectMapper.Map<Users, StoreUsersDto>(storeUser);
		var user = (await _usersRepository.GetListAsync(x => x.Id == storeUser.UserId).ConfigureAwait(false)).FirstOrDefault();
		if (user == null)
		{
			throw new DataNotExistsErrorException(nameof(storeUser));
		}
		response.User = ObjectMapper.Map<Volo.Abp.Identity.IdentityUser, QuaviNia.XTime.Site.User.App.Dtos.CurrentUserDto>(user);
		// Organization units are looked up by the member's user Id and returned as-is.
		var organizationResponse=await _usersAdminAppService.GetCurrentUserOrganizationAsync(storeUser.UserId).ConfigureAwait(false);
		response.OrganizationUnits = organizationResponse;
		return response;
	}

	/// <summary>
	/// 门店审核
	/// </summary>
	/// <param name="id"></param>
	/// <param name="input"></param>
	/// <returns></returns>
	public virtual async Task<StoreUsersUpdateResponseDto> ReviewAsync(Guid id,StoreUsersUpdateDto input) 
	{
		var response = new StoreUsersUpdateResponseDto();
		// The manager applies the new status to the user's membership in the given store and
		// returns the updated row.
		var storeUser=await _storeUsersManager.UpdateStatusAsync(id,input.StoreId, input.Status).ConfigureAwait(false);
		if (input.Organizations.Any())
		{
			foreach (var org in input.Organizations)
			{
				// Units are only added, never removed, so earlier memberships stay in place.
				await _identityUserManager.AddToOrganizationUnitAsync(id, org).ConfigureAwait(false);
			}
		}
		response = ObjectMapper.Map<Users, StoreUsersUpdateResponseDto>(storeUser);
		// The response echoes the requested units, not the user's full set of organization units.
		response.Organizations = input.Organizations;
		return response;
	}
}
