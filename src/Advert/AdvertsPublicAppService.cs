/*
 * Returns one page of adverts that have at least one matching store-advert row, newest Id first,
 * as response DTOs. GetPageAsync joins the two repository queryables, counts the joined rows, then
 * orders, pages and materialises them before mapping each advert in memory. The count and the page
 * are two separate query executions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Uow;
using QuaviNia.XTime.Store.Advert.Public.Dtos;

namespace QuaviNia.XTime.Store.Advert
{
    public class AdvertsPublicAppService : StoreAppService,IAdvertsPublicAppService
    {
        private readonly IStoreAdvertsRepository _storeAdvertsRepository;
        private readonly IAdvertsRepository _advertsRepository;
        public AdvertsPublicAppService(IStoreAdvertsRepository storeAdvertsRepository, IAdvertsRepository advertsRepository)
        {
            _storeAdvertsRepository = storeAdvertsRepository;
            _advertsRepository = advertsRepository;
        }

        /// <summary>
        /// Runs the method inside one ABP unit of work, so both the count and the page query are
        /// issued within it.
        /// </summary>
        [UnitOfWork]
        public async Task<PagedResultDto<AdvertsPageResponseDto>> GetPageAsync(AdvertsPageRequestDto input)
        {
            // Only the two paging values are copied from input, and the ordering below is fixed.
            var storeInput = new PagedAndSortedResultRequestDto
            {

                MaxResultCount=input.MaxResultCount,
                SkipCount=input.SkipCount
            };

            var advertsQuery = await _advertsRepository.GetQueryableAsync();
            var storeAdvertsQuery = await _storeAdvertsRepository.GetQueryableAsync();

            // Each store-advert row whose AdvertId equals an advert's Id yields one row, so an
            // advert linked by three such rows appears three times and is counted three times.
            var query = from b in advertsQuery
                        from a in storeAdvertsQuery
                        where a.AdvertId == b.Id
                        select b;

            // The count is taken before Skip and Take, so it covers every page: 25 joined rows
            // with MaxResultCount 10 give a total of 25 and a page of 10.
            var totalCount = query.LongCount();

            // Descending Id gives Skip and Take a fixed order, so SkipCount 10 and MaxResultCount
            // 10 return rows 11 to 20. The first ToList runs the query, and the mapping then
            // happens in memory, where DeleteIdentifer becomes true only for a non-null, non-empty
            // string.
            var list = query
                .OrderByDescending(b => b.Id)
                .Skip(storeInput.SkipCount)
                .Take(storeInput.MaxResultCount)
                .ToList()
                .Select(b => new AdvertsPageResponseDto
                        {
                            Title=b.Title,
                            Code = b.Code,
                            Comment = b.Comment,
                            ComponentId=b.ComponentId,
                            CreationTime = b.CreationTime,
                            CreatorId = b.CreatorId,
                            DataSource = b.DataSource,
                            DataSourceType = b.DataSourceType,
                            DeleteIdentifer = (b.DeleteIdentifer ==null|| b.DeleteIdentifer =="")?false:true,
                            DisplayType = b.DisplayType,
                            DynamicAreaId = b.DynamicAreaId,
                            ExtraProperties = b.ExtraProperties,
                            Id = b.Id,
                            ImagesType = b.ImagesType,
                            IsStatic = b.IsStatic,
                            LastModificationTime = b.LastModificationTime,
                            LastModifierId = b.LastModifierId,
                            LimitedNumber = b.LimitedNumber,
                            LinkObject = b.LinkObject,
                            LinkObjectMapInfo = b.LinkObjectMapInfo,
                            LinkType = b.LinkType,
                            LinkUrl = b.LinkUrl,
                            SequenceNumber = b.SequenceNumber,
                            StopValue = b.StopValue,
                            StoreId=b.StoreId,
                        })
                .ToList();

            // The total and the page travel together so the caller can work out the page count.
            return new PagedResultDto<AdvertsPageResponseDto>(totalCount, list);


        }
    }
}
