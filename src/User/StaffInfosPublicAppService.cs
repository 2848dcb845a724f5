/*
 * Read-only public staff service that fetches one StaffInfos record by id and pages a store's
 * visible staff, mapping entities to the public DTOs. Both methods query the repository directly.
 * GetAsync lets BusinessException through and wraps other errors with the cause kept. GetPageAsync
 * replaces any error with a bare exception named after the method.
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
using QuaviNia.XTime.Store.User.Public.Dtos;
using QuaviNia.XTime.Store.User.Manager;

namespace QuaviNia.XTime.Store.User
{
    /// <summary>
    /// 员工表服务
    /// </summary>
    public class StaffInfosPublicAppService : StoreAppService, IStaffInfosPublicAppService
    {
        private readonly IStaffInfosRepository _staffInfosRepository;

        public StaffInfosPublicAppService(IStaffInfosRepository staffInfosRepository)
        {
            _staffInfosRepository = staffInfosRepository;
        }

        /// <summary>
        /// 查询指定的员工表
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns></returns>
        public virtual async Task<StaffInfosDto> GetAsync(Guid id)
        {
            try
            {
                // Looked up by id only, with no store or IsShow check, so hidden staff are
                // returned here too.
                var model = await _staffInfosRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
                if (model == null)
                {
                    throw new DataNotExistsErrorException(nameof(StaffInfos));
                }

                return ObjectMapper.Map<StaffInfos, StaffInfosDto>(model);
            }
            catch (Exception ex) when (ex is not BusinessException)
            {
                // Non-business errors are wrapped with the original kept as InnerException.
                throw new UserFriendlyException(nameof(StaffInfos), innerException: ex);
            }
        }

        public virtual async Task<PagedResultDto<StaffInfosPageDto>> GetPageAsync(StaffInfosPageRequestDto input)
        {
            var requestDto = new PagedAndSortedResultRequestDto();
            try
            {
                requestDto.MaxResultCount = input.PageSize;//分页条数
                requestDto.SkipCount = input.GetSkipCount();//每页第一条数据的顺序码
                // Only staff with IsShow true are listed, and no IsShow input filter applies.
                // Keyword narrows by name only when non-empty.
                var query = (await _staffInfosRepository.GetQueryableAsync().ConfigureAwait(false))
                    .Where(staffInfos => staffInfos.StoreId == input.StoreId && staffInfos.IsShow == true)
                    .WhereIf(!string.IsNullOrEmpty(input.Keyword), x => x.Name.Contains(input.Keyword))
                    ;

                // The total is taken before the Sort-then-Id ordering and paging, so it counts
                // every visible match, not just this page.
                var count = query.Count();
                var list = query.OrderBy(x => x.Sort).ThenBy(x => x.Id).PageBy(requestDto).ToList();
                var dtos = ObjectMapper.Map<List<StaffInfos>, List<StaffInfosPageDto>>(list);
                return new PagedResultDto<StaffInfosPageDto>(count, dtos);
            }
            catch (Exception)
            {
                // Any exception, business ones included, is replaced without keeping the inner
                // exception.
                throw new UserFriendlyException(nameof(GetPageAsync));
            }
        }
    }
}
