/*
 * Returns one page of advert spaces for a given application client and site, optionally narrowed
 * by a keyword in the space name. The request's page size and skip count are copied into an ABP
 * paging request. The repository queryable is then filtered and ordered newest first, counted in
 * full, cut to the page and mapped to DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Uow;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.Advert.Store.Dtos;
namespace QuaviNia.XTime.Store.Advert
{
    /// <summary>
    /// 广告位并应用于客户端表AppService
    /// </summary>
    public class AdvertSpacesStoreAppService : StoreAppService, IAdvertSpacesStoreAppService
    {
        /// <summary>
        /// 仓储
        /// </summary>
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IAdvertSpacesRepository _advertSpacesRepository;
        #region 构造函数
        public AdvertSpacesStoreAppService(IStoreUsersRepository storeUsersRepository, IAdvertSpacesRepository advertSpacesRepository)
        {
            _storeUsersRepository = storeUsersRepository;
            _advertSpacesRepository = advertSpacesRepository;
        }
        #endregion
        /// <summary>
        /// 获取分页列表
        /// </summary>
        [UnitOfWork]
        public async Task<PagedResultDto<AdvertSpacesPageDto>> GetPageAsync(AdvertSpacesPageRequestDto input)
        {
            var requestDto = new PagedAndSortedResultRequestDto();
            requestDto.MaxResultCount = input.PageSize;
            requestDto.SkipCount = input.GetSkipCount();
            var advertSpacesQueryable = await _advertSpacesRepository.GetQueryableAsync().ConfigureAwait(false);

            // Neither ApplicationClientId nor SiteId is checked for an empty Guid here, so an
            // unmatched id simply yields a zero count and an empty page.
            var query = advertSpacesQueryable.Where(x => x.ApplicationClientId == input.ApplicationClientId);

            query = query.Where(x => x.SiteId == input.SiteId)
                .WhereIf(!string.IsNullOrEmpty(input.Keyword),
                    s => s.AdvertSpaceName.Contains(input.Keyword));
            query = query.OrderByDescending(x => x.CreationTime);
            // The total is taken from the filtered query before paging, so it reports all matches,
            // not just the rows on this page.
            var count = query.Count();
            var data = query.PageBy(requestDto).ToList();
            var dtos = ObjectMapper.Map<List<QuaviNia.XTime.Site.Advert.AdvertSpaces>, List<AdvertSpacesPageDto>>(data);
            return new PagedResultDto<AdvertSpacesPageDto>(count, dtos);
        }
    }
}
