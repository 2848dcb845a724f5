/*
 * Store-side staff service that works only on staff of the signed-in user's store. Each method
 * first loads the user's StoreUsers row and uses its StoreId, ignoring any StoreId sent by the
 * caller. After that lookup, reads and deletes use the repository directly, while create and
 * update pass through StaffInfosManager before persisting. A missing StoreUsers row raises a
 * not-found error. GetAsync, UpdateAsync and DeleteAsync let BusinessException through and wrap
 * other errors with the cause kept, while GetPageAsync and InsertAsync replace any error with a
 * bare exception named after the method.
 */
using AutoMapper.Internal.Mappers;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Users;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.User.Manager;
using QuaviNia.XTime.Store.User.Store.Dtos;

namespace QuaviNia.XTime.Store.User
{
    /// <summary>
    /// 员工表服务
    /// </summary>
    public class StaffInfosStoreAppService : StoreAppService, IStaffInfosStoreAppService
    {
        private readonly IStaffInfosRepository _staffInfosRepository;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly StaffInfosManager _staffInfosManager;

        public StaffInfosStoreAppService(IStaffInfosRepository staffInfosRepository, IStoreUsersRepository storeUsersRepository, StaffInfosManager staffInfosManager)
        {
            _staffInfosRepository = staffInfosRepository;
            _storeUsersRepository = storeUsersRepository;
            _staffInfosManager = staffInfosManager;
        }

        /// <summary>
        /// 查询指定的员工表
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns></returns>
        public virtual async Task<StaffInfosDto> GetAsync(Guid id)
        {
            var response = new StaffInfosDto();
            try
            {
                // Loads every StoreUsers row for the current user id and takes the first. A user
                // linked to several stores is therefore served through whichever row comes back
                // first.
                var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false)).FirstOrDefault();
                if (storeUser == null)
                {
                    // A caller with no StoreUsers row cannot read any staff.
                    throw new DataNotExistsErrorException("StoreUser");
                }

                // The id and the store must both match, so a record from another store is reported
                // as not existing.
                var model = await _staffInfosRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false);
                if (model == null)
                {
                    throw new DataNotExistsErrorException(nameof(StaffInfos));
                }

                response = ObjectMapper.Map<StaffInfos, StaffInfosDto>(model);
                return response;
            }
            catch (Exception ex) when (ex is not BusinessException)
            {
                throw new UserFriendlyException(nameof(StaffInfos), innerException: ex);
            }
        }

        /// <summary>
        /// 分页条件查询员工表
        /// </summary>
        /// <param name="input">搜索参数</param>
        /// <returns></returns>
        public virtual async Task<PagedResultDto<StaffInfosPageDto>> GetPageAsync(StaffInfosPageRequestDto input)
        {
            var response = new PagedResultDto<StaffInfosPageDto>();
            var requestDto = new PagedAndSortedResultRequestDto();
            try
            {
                // Same store lookup as GetAsync; it runs before any paging input is read.
                var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false)).FirstOrDefault();
                if (storeUser == null)
                {
                    throw new DataNotExistsErrorException("StoreUser");
                }

                requestDto.MaxResultCount = input.PageSize;//分页条数
                requestDto.SkipCount = input.GetSkipCount();//每页第一条数据的顺序码

                // StoreId comes from the login, not from the input, so a request cannot list
                // another store. IsShow and Keyword filter as in the admin listing.
                var query = (await _staffInfosRepository.GetQueryableAsync().ConfigureAwait(false))
                    .Where(staffInfos => staffInfos.StoreId == storeUser.StoreId)
                    .WhereIf(input.IsShow.HasValue, x => x.IsShow == input.IsShow)//是否显示
                    .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Name.Contains(input.Keyword));

                // Counted before ordering and paging, so TotalCount spans all matches, not just
                // this page.
                var count = query.Count();
                var list = query.OrderBy(x => x.Sort).ThenBy(x => x.Id).PageBy(requestDto).ToList();
                var dtos = ObjectMapper.Map<List<StaffInfos>, List<StaffInfosPageDto>>(list);
                response = new PagedResultDto<StaffInfosPageDto>(count, dtos);
                return response;
            }
            catch (Exception)
            {
                // This catch has no BusinessException filter, so the missing-StoreUser error also
                // turns into this bare exception.
                throw new UserFriendlyException(nameof(GetPageAsync));
            }
        }

        /// <summary>
        /// 插入门店员工
        /// </summary>
        /// <param name="input">包含员工信息的请求DTO</param>
        /// <returns>员工创建后的响应DTO</returns>
        public virtual async Task<StaffInfosCreateResponseDto> InsertAsync(StaffInfosCreateDto input)
        {
            var response = new StaffInfosCreateResponseDto();
            try
            {
                var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false)).FirstOrDefault();
                if (storeUser == null)
                {
                    throw new DataNotExistsErrorException("StoreUser");
                }

                // storeUser.StoreId is used instead of any store in the input, so new staff are
                // created under the caller's store.
                var staffInfo = await _staffInfosManager.CreateAsync(
                    storeUser.StoreId,
                    input.UserId,
                    input.PersonageId,
                    input.Name,
                    input.Position,
                    input.Avatar,
                    input.Synopsis,
                    input.Desctription,
                    input.Sort,
                    input.IsShow
                    ).ConfigureAwait(false);
                // autoSave true saves at once, so save errors reach the catch below.
                staffInfo = await _staffInfosRepository.InsertAsync(staffInfo, true).ConfigureAwait(false);
                response = ObjectMapper.Map<StaffInfos, StaffInfosCreateResponseDto>(staffInfo);
                return response;
            }
            catch (Exception)
            {
                // Any failure, the store lookup's included, becomes an exception named after the
                // method with no inner exception.
                throw new UserFriendlyException(nameof(InsertAsync));
            }
        }

        /// <summary>
        /// 更新员工信息
        /// </summary>
        /// <param name="id">员工ID</param>
        /// <param name="input">包含更新信息的请求DTO</param>
        /// <returns>更新后的员工信息DTO</returns>
        public virtual async Task<StaffInfosUpdateResponseDto> UpdateAsync(Guid id, StaffInfosUpdateDto input)
        {
            var response = new StaffInfosUpdateResponseDto();
            try
            {
                var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false)).FirstOrDefault();
                if (storeUser == null)
                {
                    throw new DataNotExistsErrorException("StoreUser");
                }
                // The record must belong to the caller's store before any change is applied.
                var staffInfo = await _staffInfosRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false);
                if (staffInfo == null)
                {
                    throw new DataNotExistsErrorException(nameof(StaffInfos));
                }

                // The manager receives the caller's store, not a StoreId taken from the input.
                staffInfo = await _staffInfosManager.UpdateAsync(
                    staffInfo,
                    storeUser.StoreId,
                    input.UserId,
                    input.PersonageId,
                    input.Name,
                    input.Position,
                    input.Avatar,
                    input.Synopsis,
                    input.Desctription,
                    input.Sort,
                    input.IsShow
                    ).ConfigureAwait(false);
                // Not saved here. The unit of work commits later, outside this catch.
                staffInfo = await _staffInfosRepository.UpdateAsync(staffInfo, autoSave: false).ConfigureAwait(false);
                response = ObjectMapper.Map<StaffInfos, StaffInfosUpdateResponseDto>(staffInfo);
                return response;
            }
            catch (Exception ex) when (ex is not BusinessException)
            {
                throw new UserFriendlyException(nameof(UpdateAsync), innerException: ex);
            }
        }

        public virtual async Task DeleteAsync(Guid id)
        {
            try
            {
                var storeUser = (await _storeUsersRepository.GetListAsync(x => x.UserId == CurrentUser.Id).ConfigureAwait(false)).FirstOrDefault();
                if (storeUser == null)
                {
                    throw new DataNotExistsErrorException("StoreUser");
                }

                // Loading the record first, scoped to the caller's store, turns an id from another
                // store into a not-found error instead of a delete.
                var info = await _staffInfosRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == storeUser.StoreId).ConfigureAwait(false);
                if (info == null)
                {
                    throw new DataNotExistsErrorException(nameof(StaffInfos));
                }

                // Deletes the loaded entity rather than deleting by id, so only the checked record
                // is affected.
                await _staffInfosRepository.DeleteAsync(info).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not BusinessException)
            {
                // Non-business errors are wrapped with the original kept as InnerException.
                throw new UserFriendlyException(nameof(DeleteAsync), innerException: ex);
            }
        }
    }
}
