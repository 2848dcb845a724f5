/*
 * Returns one page of tag counters for a channel. The caller can limit the results to top tags and
 * can order them by sort value or by content count, highest first. The total is counted on the
 * filtered query before paging, so TotalCount gives every match while the items hold only the
 * requested page. The rows are then mapped to page DTOs.
 */
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Common.Public.Dtos;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;
using QuaviNia.XTime.Store.Enum.Common;

namespace QuaviNia.XTime.Store.Common
{
    /// <summary>
    /// 栏目标签
    /// </summary>
    public class ChannelTagsPublicAppService: StoreAppService, IChannelTagsPublicAppService
    {
        private readonly IChannelTagsRepository _channelTagsRepository;

        public ChannelTagsPublicAppService(IChannelTagsRepository channelTagsRepository)
        {
            _channelTagsRepository = channelTagsRepository;
        }

        /// <summary>
        /// 获取分页列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<ChannelTagsPageDto>> GetPageAsync(ChannelTagsPageRequestDto input)
        {
            PagedResultDto<ChannelTagsPageDto> response = new PagedResultDto<ChannelTagsPageDto>();

            // Only the paging fields are filled in; the order comes solely from the switch below.
            PagedAndSortedResultRequestDto requestDto = new PagedAndSortedResultRequestDto()
            {
                MaxResultCount = input.PageSize,
                SkipCount = input.GetSkipCount(),
            };

            var query = (await _channelTagsRepository.GetQueryableAsync().ConfigureAwait(false)).Where(tags => tags.ChannelId == input.ChannelId);

            // Any other SortType adds no ordering, so the rows keep whatever order the data store
            // returns.
            switch (input.SortType)
            {
                case SortType.SORT:
                    query = query.OrderByDescending(tags => tags.Sort);
                    break;
                case SortType.QUANTITY:
                    query = query.OrderByDescending(tags => tags.ContentQuantity);
                    break;
            }

            

            // The filter is added only when IsTop has a value; a null IsTop returns both top and
            // non-top tags.
            query = query.WhereIf(input.IsTop.HasValue, x => x.IsTop == input.IsTop);

            // Counted before PageBy, so this is the full number of matches, not the page size.
            long count = query.Count();
			List<ChannelTags> list = query.PageBy(requestDto).ToList();

            List<ChannelTagsPageDto> dtos = ObjectMapper.Map<List<ChannelTags>, List<ChannelTagsPageDto>>(list);

            response = new PagedResultDto<ChannelTagsPageDto>(count, dtos);

            return response;
		}
    }
}
