/*
 * Admin-side staff service that reads, pages, creates, updates and deletes StaffInfos records,
 * taking the target store from the caller's input rather than from the signed-in user. Create and
 * update first go through StaffInfosManager to build or change the entity, then through the
 * repository to persist it, and results are mapped to DTOs with ObjectMapper. GetAsync,
 * UpdateAsync and DeleteAsync let BusinessException through and wrap other errors with the cause
 * kept. GetPageAsync and InsertAsync replace any error with a bare UserFriendlyException named
 * after the method.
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
using QuaviNia.XTime.Store.User.Admin.Dtos;
using QuaviNia.XTime.Store.User.Manager;

namespace QuaviNia.XTime.Store.User
{
    /// <summary>
    /// 员工表服务
    /// </summary>
    public class StaffInfosAdminAppService : StoreAppService, IStaffInfosAdminAppService
    {
        private readonly IStaffInfosRepository _staffInfosRepository;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly StaffInfosManager _staffInfosManager;

        public StaffInfosAdminAppService(IStaffInfosRepository staffInfosRepository, IStoreUsersRepository storeUsersRepository, StaffInfosManager staffInfosManager)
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
                // The lookup is by id alone, so a staff record from any store can be returned
                // here.
                var model = await _staffInfosRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
                if (model == null)
                {
                    // Thrown inside the try. If it derives from BusinessException the catch filter
                    // lets it out unchanged; otherwise it is wrapped like any other error.
                    throw new DataNotExistsErrorException(nameof(StaffInfos));
                }

                response = ObjectMapper.Map<StaffInfos, StaffInfosDto>(model);
                return response;
            }
            catch (Exception ex) when (ex is not BusinessException)
            {
                // Wraps any non-business error and keeps the original as InnerException, so the
                // cause is not lost.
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
            // ABP paging request built from the page-style input. Only MaxResultCount and
            // SkipCount are set, because sorting is applied explicitly below.
            var requestDto = new PagedAndSortedResultRequestDto();
            try
            {
                requestDto.MaxResultCount = input.PageSize;//分页条数
                requestDto.SkipCount = input.GetSkipCount();//每页第一条数据的顺序码

                // The StoreId filter always applies. IsShow filters only when it has a value, and
                // Keyword matches names containing it only when non-empty, so a null IsShow and an
                // empty Keyword list the whole store.
                var query = (await _staffInfosRepository.GetQueryableAsync().ConfigureAwait(false))
                    .Where(staffInfos => staffInfos.StoreId == input.StoreId)
                    .WhereIf(input.IsShow.HasValue, x => x.IsShow == input.IsShow)//是否显示
                    .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Name.Contains(input.Keyword));

                // Counted on the filtered query before ordering and paging, so TotalCount covers
                // all matches. For example, 45 matches with PageSize 20 give TotalCount 45 and at
                // most 20 items per page.
                var count = query.Count();
                // Ordered by Sort, then id, before PageBy, so pages neither repeat nor skip rows.
                var list = query.OrderBy(x => x.Sort).ThenBy(x => x.Id).PageBy(requestDto).ToList();
                var dtos = ObjectMapper.Map<List<StaffInfos>, List<StaffInfosPageDto>>(list);
                response = new PagedResultDto<StaffInfosPageDto>(count, dtos);
                return response;
            }
            catch (Exception)
            {
                // Every exception, business ones included, ends here. It is replaced by one
                // carrying only the method name, without the inner exception.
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
                // The manager builds the entity from the input, including the input's StoreId.
                // Nothing is stored until the insert below.
                var staffInfo = await _staffInfosManager.CreateAsync(
                    input.StoreId,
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
                // autoSave true saves at once, so save failures are raised inside this try instead
                // of at the end of the unit of work.
                staffInfo = await _staffInfosRepository.InsertAsync(staffInfo, true).ConfigureAwait(false);
                response = ObjectMapper.Map<StaffInfos, StaffInfosCreateResponseDto>(staffInfo);
                return response;
            }
            catch (Exception)
            {
                // Any failure, including one raised by the manager, becomes a bare exception named
                // after the method.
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
                // The record must match both the id and the input StoreId. An id that belongs to
                // another store is reported as not existing.
                var staffInfo = await _staffInfosRepository.FirstOrDefaultAsync(x => x.Id == id && x.StoreId == input.StoreId).ConfigureAwait(false);
                if (staffInfo == null)
                {
                    throw new DataNotExistsErrorException(nameof(StaffInfos));
                }

                // The manager applies the new values, StoreId included, to the loaded entity.
                staffInfo = await _staffInfosManager.UpdateAsync(
                    staffInfo,
                    input.StoreId,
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
                // autoSave false leaves saving to the unit of work, so database errors can arise
                // after this method returns, outside the catch.
                staffInfo = await _staffInfosRepository.UpdateAsync(staffInfo, autoSave: false).ConfigureAwait(false);
                response = ObjectMapper.Map<StaffInfos, StaffInfosUpdateResponseDto>(staffInfo);
                return response;
            }
            catch (Exception ex) when (ex is not BusinessException)
            {
                throw new UserFriendlyException(nameof(UpdateAsync), innerException: ex);
            }
        }

        /// <summary>
        /// Deletes by id with no store check and no existence check; the repository decides what an
        /// unknown id does.
        /// </summary>
        public virtual async Task DeleteAsync(Guid id)
        {
            try
            {
                await _staffInfosRepository.DeleteAsync(id).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not BusinessException)
            {
                throw new UserFriendlyException(nameof(DeleteAsync), innerException: ex);
            }
        }
    }
}
