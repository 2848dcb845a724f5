/*
 * Handles advert reads and writes scoped to the current user's store. Each method first loads the
 * store-user row for the current user, then either checks that the advert belongs to that store or
 * attaches it to it. Single-advert work is passed to the admin advert service, while a separate
 * link record ties each advert id to a store id. Create inserts the link after the admin insert,
 * delete removes it after the admin delete, and listing joins adverts to links filtered by store.
 * Every method runs inside a unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.Uow;
using QuaviNia.XTime.Site.Advert;
using QuaviNia.XTime.Site.Advert.Admin.Dtos;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Advert.Store.Dtos;
using QuaviNia.XTime.Store.Store;
using Microsoft.Extensions.Configuration;

namespace QuaviNia.XTime.Store.Advert;

public class AdvertsStoreAppService : StoreAppService, IAdvertsStoreAppService
{
    private readonly IStoreUsersRepository _storeUsersRepository;
    private readonly IStoreAdvertsRepository _storeAdvertsRepository;
    private readonly IAdvertsAdminAppService _advertsAdminAppService;
    private readonly IAdvertsRepository _advertsRepository;
    public AdvertsStoreAppService(
        IStoreUsersRepository storeUsersRepository,
        IStoreAdvertsRepository storeAdvertsRepository,
        IAdvertsAdminAppService advertsAdminAppService,
        IAdvertsRepository advertsRepository)
    {
        _storeUsersRepository = storeUsersRepository;
        _storeAdvertsRepository = storeAdvertsRepository;
        _advertsAdminAppService = advertsAdminAppService;
        _advertsRepository = advertsRepository;
    }

    [UnitOfWork]
    public async Task<AdvertsDto> SelectAsync(Guid id)
    {
        // If the current user has no store-user row, the method throws a business exception before
        // any advert is read.
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id);
        if (storeUser == null)
        {
            throw new BusinessException("StoreUser");
        }

        // The link is looked up by advert id alone, and only the first matching row is checked.
        var storeAdverts = await _storeAdvertsRepository.FirstOrDefaultAsync(x => x.AdvertId == id);
        if (storeAdverts == null)
        {
            throw new BusinessException("StoreArticle");
        }

        // This ownership check lets a user read only adverts that are linked to their own store.
        if (storeUser.StoreId != storeAdverts.StoreId)
        {
            throw new BusinessException("Store");
        }
        var responseAdvert = await _advertsAdminAppService.GetAsync(id);
        return responseAdvert;
    }

    [UnitOfWork]
    public async Task DeleteAsync(Guid id)
    {
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id);
        if (storeUser == null)
        {
            throw new BusinessException("StoreUser");
        }

        var storeAdvert = await _storeAdvertsRepository.FirstOrDefaultAsync(x => x.AdvertId == id);
        if (storeAdvert == null)
        {
            throw new BusinessException("StoreArticle");
        }

        if (storeUser.StoreId != storeAdvert.StoreId)
        {
            throw new BusinessException("Store");
        }


        // The admin delete runs before the link row is removed, and both steps happen in the same
        // unit of work.
        await _advertsAdminAppService.DeleteAsync(id);
        await _storeAdvertsRepository.DeleteAsync(storeAdvert);

    }

    [UnitOfWork]
    public async Task<AdvertsUpdateResponseDto> UpdateAsync(Guid id, AdvertsUpdateDto input)
    {
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id) ?? throw new DataNotExistsErrorException("storeUser");

        // The store filter is part of this query, so an advert that belongs to another store
        // raises the same not-found exception as an advert that does not exist.
        var storeAdvert = await _storeAdvertsRepository.FirstOrDefaultAsync(x => x.AdvertId == id && x.StoreId == storeUser.StoreId) ?? throw new DataNotExistsErrorException("storeAdvert");


        var response = await _advertsAdminAppService.UpdateAsync(id, input);
        return response;
    }

    [UnitOfWork]
    public async Task<AdvertsCreateResponseDto> CreateAsync(AdvertsCreateDto input)
    {
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id) ?? throw new DataNotExistsErrorException("storeUser");

        // The admin insert must come first, because its response supplies the new advert id that
        // the link record needs.
        var response = await _advertsAdminAppService.InsertAsync(input);

        await _storeAdvertsRepository.InsertAsync(new Adverts(CurrentTenant.Id, storeUser.StoreId, response.Id));
        return response;
    }

    [UnitOfWork]
    public async Task<PagedResultDto<AdvertsPageDto>> GetPageAsync(AdvertsPageRequestDto input)
    {
        var storeUser = await _storeUsersRepository.FirstOrDefaultAsync(x => x.UserId == CurrentUser.Id) ?? throw new DataNotExistsErrorException("storeUser");

        // Only the paging and sorting fields are copied, and only Sorting is read from this object
        // below.
        var pagedAndSortedResultRequestDto = new PagedAndSortedResultRequestDto
        {
            MaxResultCount = input.MaxResultCount,
            SkipCount = input.SkipCount,
            Sorting = input.Sorting
        };
        var query = await _advertsRepository.GetQueryableAsync();
        // The inner join keeps only adverts that have a link row for this user's store.
        var joinQuery = from q in query
                        join a in await _storeAdvertsRepository.GetQueryableAsync() on q.Id equals a.AdvertId
                        where a.StoreId == storeUser.StoreId
                        select q;

        if (!string.IsNullOrWhiteSpace(input.Name))
        {
            // This is a substring match, and it is combined with the position filter by AND when
            // both are given.
            joinQuery = joinQuery.Where(x => x.Name.Contains(input.Name));
        }

        if (!string.IsNullOrWhiteSpace(input.PositionName))
        {
            joinQuery = joinQuery.Where(x => x.PositionName.Contains(input.PositionName));
        }

        // 获取总条数
        var count = joinQuery.LongCount();

        // The dynamic LINQ sort string falls back to newest id first when Sorting is null.
        joinQuery = joinQuery.OrderBy(pagedAndSortedResultRequestDto.Sorting ?? "Id desc");
        // The count was taken before paging, so it covers every match. For example, skip 20 with
        // max 10 returns matches 21 to 30.
        var items = joinQuery.PageBy(input.SkipCount, input.MaxResultCount).ToList();
        var articles = new List<AdvertsPageDto>();
        foreach (var item in items)
        {
            // Each entity is mapped one at a time into the page DTO list.
            articles.Add(ObjectMapper.Map<QuaviNia.XTime.Site.Advert.Adverts, AdvertsPageDto>(item));
        }
        return new PagedResultDto<AdvertsPageDto>(count, articles);
    }
}
