/*
 * Serves read-only public views of appointment SKUs. GetListAsync builds one store's selectable
 * attribute tree and its SKU list. GetPageAsync pages a channel's SKUs joined to their stores.
 * SelectAsync assembles one SKU's detail. Each method loads related rows from separate
 * repositories in batches keyed by id lists, then joins them in memory. Nothing is shared between
 * calls except the injected repositories, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Store;
using QuaviNia.XTime.Store.Appointment.Public.Dtos;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Site.Exceptions;
using QuaviNia.XTime.Site.Site;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Store.Appointment
{
    public class AppointmentSKUsPublicAppService : StoreAppService, IAppointmentSKUsPublicAppService
    {
        private readonly IAppointmentSKUsRepository _appointmentSKUsRepository;
        private readonly IAppointmentCategoriesRepository _appointmentCategoriesRepository;
        private readonly IAppointmentAttributesRepository _appointmentAttributesRepository;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IAppointmentSKUAttributesRepository _appointmentSKUAttributesRepository;
        private readonly IStoresRepository _storesRepository;
        private readonly IAppointmentSKUInfosRepository _appointmentSKUInfosRepository;
        private readonly IAppointmentSKUCategoriesRepository _appointmentSKUCategoriesRepository;
        /// <summary>
        /// This is the Site categories repository, not the appointment categories one. GetPageAsync
        /// and SelectAsync read it for categories reached through SKU-category link rows.
        /// </summary>
        private readonly QuaviNia.XTime.Store.Site.ICategoriesRepository _categoriesRepository;
        private readonly IStoreInfosRepository _storeInfosRepository;

        /// <summary>
        /// Only stores the injected repositories; nothing is checked or loaded here.
        /// </summary>
        public AppointmentSKUsPublicAppService(
            IAppointmentSKUsRepository appointmentSKUsRepository,
            IAppointmentCategoriesRepository appointmentCategoriesRepository,
            IAppointmentAttributesRepository appointmentAttributesRepository,
            IStoreUsersRepository storeUsersRepository,
            IAppointmentSKUAttributesRepository appointmentSKUAttributesRepository,
            IStoresRepository storesRepository,
            IAppointmentSKUInfosRepository appointmentSKUInfosRepository,
            IAppointmentSKUCategoriesRepository appointmentSKUCategoriesRepository,
            QuaviNia.XTime.Store.Site.ICategoriesRepository categoriesRepository,
            IStoreInfosRepository storeInfosRepository)
        {
            _appointmentSKUsRepository = appointmentSKUsRepository;
            _appointmentCategoriesRepository = appointmentCategoriesRepository;
            _appointmentAttributesRepository = appointmentAttributesRepository;
            _storeUsersRepository = storeUsersRepository;
            _appointmentSKUAttributesRepository = appointmentSKUAttributesRepository;
            _storesRepository = storesRepository;
            _appointmentSKUInfosRepository = appointmentSKUInfosRepository;
            _appointmentSKUCategoriesRepository = appointmentSKUCategoriesRepository;
            _categoriesRepository = categoriesRepository;
            _storeInfosRepository = storeInfosRepository;
        }

        #region 预约项目
        /// <summary>
        /// 获取预约项目前台选择列表
        /// </summary>
        /// <param name="storeId"></param>
        /// <returns></returns>
        public virtual async Task<AppointmentSKUsListDto> GetListAsync(Guid storeId)
        {

            AppointmentSKUsListDto response = new AppointmentSKUsListDto();

            // A missing store throws DataNotExistsErrorException. Each later empty step instead
            // returns the response as filled so far.
            var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == storeId).ConfigureAwait(false);
            if (store == null)
            {
                throw new DataNotExistsErrorException(nameof(storeId));
            }

            // Only categories in the store's channel with type BaseAttribute and Status 1 count.
            // If there are none, the response is returned with Categories and SKUs left as the
            // DTO's defaults.
            var categories = await _appointmentCategoriesRepository.GetListAsync(x => x.ChannelId == store.ChannelId && x.Type == Enum.Appointment.AppointmentCategoriesType.BaseAttribute && x.Status == 1).ConfigureAwait(false);
            if (!categories.Any())
            {
                return response;
            }
            // Higher Sort values come first, and response.Categories is mapped from this sorted
            // list.
            categories = categories.OrderByDescending(x => x.Sort).ToList();
            var categoryIds = categories.Select(x => x.Id).ToList();

            // Attributes are loaded for the whole channel, limited to the enabled categories
            // above; the store's own links narrow them down later.
            var attributes = await _appointmentAttributesRepository.GetListAsync(x => x.ChannelId == store.ChannelId && categoryIds.Contains(x.CategoryId)).ConfigureAwait(false);
            if (!attributes.Any())
            {
                return response;
            }

            // Link rows are filtered by StoreId only and act as the set of attribute ids the store
            // offers. If the store has none, this returns before Categories and SKUs are set, even
            // when the store has SKUs.
            var skuAttributes = await _appointmentSKUAttributesRepository.GetListAsync(x => x.StoreId == storeId).ConfigureAwait(false);
            if (!skuAttributes.Any())
            {
                return response;
            }

            var skuAttributeIds = skuAttributes.Select(x => x.AttributeId).ToList();
            // Example: the channel has attributes A, B and C in enabled categories, and the store
            // links B and D. The result is [B]. D drops out because it is not in an enabled
            // category.
            attributes = attributes.Where(x => skuAttributeIds.Contains(x.Id)).ToList();

            // Every enabled category is kept, even one left with no attributes. Each category gets
            // only its own attributes, sorted by Sort descending.
            response.Categories = ObjectMapper.Map<List<AppointmentCategories>, List<AppointmentSKUsListDtoCategory>>(categories);
            response.Categories.ForEach(x =>
            {
                var categoryAttributes = attributes.Where(s => s.CategoryId == x.Id).OrderByDescending(a => a.Sort).ToList();
                x.Attributes = ObjectMapper.Map<List<AppointmentAttributes>, List<AppointmentSKUsListDtoAttribute>>(categoryAttributes);
            });

            // SKUs are read only after categories are built. With no enabled SKUs, the response
            // keeps its categories but SKUs stays at the default.
            var skus = await _appointmentSKUsRepository.GetListAsync(x => x.StoreId == storeId && x.Status == 1).ConfigureAwait(false);
            if (!skus.Any())
            {
                return response;
            }
            skus = skus.OrderByDescending(x => x.Sort)?.ToList();
            response.SKUs = ObjectMapper.Map<List<AppointmentSKUs>, List<AppointmentSKUsListDtoSKU>>(skus);

            return response;
        }

        /// <summary>
        /// 获取预约项目前台选择分页列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<PagedResultDto<AppointmentSKUsPageResponseDto>> GetPageAsync(AppointmentSKUsPageRequestDto input)
        {
            PagedResultDto<AppointmentSKUsPageResponseDto> response = new();
            // The inner join drops SKUs with no matching store row. The filter uses
            // input.ChannelId, and rows come ordered by Sort descending.
            IQueryable<AppointmentSKUs> queryable = await _appointmentSKUsRepository.GetQueryableAsync().ConfigureAwait(false);
            var query = from p in queryable
                        join d in await _storesRepository.GetQueryableAsync().ConfigureAwait(false) on p.StoreId equals d.Id
                        where p.ChannelId == input.ChannelId
                        orderby p.Sort descending
                        select new { sku = p, store = d };
            // The count runs before paging, so it is the total across all pages. A count of 0
            // skips every further query and returns empty Items with TotalCount 0.
            long count = await AsyncExecuter.CountAsync(query).ConfigureAwait(false);
            List<AppointmentSKUsPageResponseDto> gameList = new();
            if (count != 0)
            {
                // The query is passed by ref, so the helper can replace it; the list below reads
                // whatever query it leaves.
                ApplySortingAndPaging(ref query, input);
                var data = await AsyncExecuter.ToListAsync(query).ConfigureAwait(false);
                // The id lists come from the loaded page only. The batch queries below use
                // Contains, so each related table is read once per page rather than once per row.
                var skuIds = data.Select(x => x.sku.Id).ToList();
                var storeIds = data.Select(x => x.sku.StoreId).ToList();
                var skuAttributes = await _appointmentSKUAttributesRepository.GetListAsync(x => skuIds.Contains(x.SKUId));
                var skuCategories = await _appointmentSKUCategoriesRepository.GetListAsync(x => skuIds.Contains(x.SKUId));
                var selectCategoryIds = skuCategories.Select(x => x.CategoryId).ToList();
                var categories = await _categoriesRepository.GetListAsync(x => selectCategoryIds.Contains(x.Id));
                var storeInfos = await _storeInfosRepository.GetListAsync(x => storeIds.Contains(x.StoreId));
                // This joins in memory per row. Because of First, every store on the page must
                // have a store info row, or an InvalidOperationException is thrown.
                var list = (from d in data
                            let sSkuAttributes = skuAttributes.Where(x => x.SKUId == d.sku.Id).ToList()
                            let sSkuCategories = skuCategories.Where(x => x.SKUId == d.sku.Id).ToList()
                            let sCategories = categories.Where(x => sSkuCategories.Select(x => x.CategoryId).Contains(x.Id)).ToList()
                            let sStoreInfo = storeInfos.First(x => x.StoreId == d.sku.StoreId)
                            select new { d.sku, d.store, sSkuCategories, sCategories, sSkuAttributes, storeInfo = sStoreInfo }).ToList();
                list.ForEach(d =>
                {
                    // SKUImageUrl is the first pipe-separated segment of Images, so "a.jpg|b.jpg"
                    // gives "a.jpg", and null Images gives null. The price range comes from Price
                    // and MarketPrice, and UserResidualTimes is always 0.
                    var dto = new AppointmentSKUsPageResponseDto
                    {
                        Id = d.sku.Id,
                        SKUName = d.sku.Title,
                        SKUImageUrl = d.sku.Images?.Split('|').FirstOrDefault(),
                        StoreName = d.store.Name,
                        SKUPriceMin = d.sku.Price,
                        SKUPriceMax = d.sku.MarketPrice,
                        StoreResidualTimes = d.storeInfo.ResidualTimes,
                        UserResidualTimes = 0,
                    };
                    dto.Categories = new List<AppointmentSKUsPageResponseSKUCategory>();
                    // Each SKU-category link adds one entry, so duplicate links produce duplicate
                    // entries. Every linked category must exist and have non-null Contents,
                    // because Id and Contents are read without a null check. Contents "x,y"
                    // becomes ["x","y"].
                    d.sSkuCategories.ForEach(sc =>
                    {
                        var category = d.sCategories.FirstOrDefault(x => x.Id == sc.CategoryId);
                        dto.Categories.Add(new AppointmentSKUsPageResponseSKUCategory
                        {
                            Id = category.Id,
                            Title = category.Title,
                            Contents = category.Contents.Split(','),
                        });
                    });
                    gameList.Add(dto);
                });
            }

            response.Items = gameList;
            // The long count is narrowed to int for the DTO.
            response.TotalCount = (int)count;

            return response;
        }

        /// <summary>
        /// Builds the full detail of one SKU. It adds store data, optional booking info, attributes
        /// grouped by their category, and related Site categories.
        /// </summary>
        public virtual async Task<AppointmentSKUsDto> SelectAsync(Guid id)
        {
            AppointmentSKUsDto skuDto = new();
            // An unknown id throws DataNotExistsErrorException naming id.
            var sku = await _appointmentSKUsRepository.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
            if (sku is null)
            {
                throw new DataNotExistsErrorException(nameof(id));
            }
            // The mapped object replaces the empty instance created above.
            skuDto = ObjectMapper.Map<AppointmentSKUs, AppointmentSKUsDto>(sku);

            #region 门店信息
            // Store and store info are looked up by the SKU's StoreId and used without a null
            // check, so both must exist. MainImages and LicenseImages must be non-null, since each
            // is split on '|' into a list.
            var store = await _storesRepository.FirstOrDefaultAsync(x => x.Id == sku.StoreId).ConfigureAwait(false);
            var storeInfo = await _storeInfosRepository.FirstOrDefaultAsync(x => x.StoreId == sku.StoreId).ConfigureAwait(false);
            skuDto.Store = new()
            {
                Id = store.Id,
                BusinessStartTime = store.BusinessStartTime,
                BusinessEndTime = store.BusinessEndTime,
                Name = store.Name,
                Address = store.Address,
                MainImages = store.MainImages.Split('|').ToList(),
                LicenseImages = store.LicenseImages.Split('|').ToList(),
                Status = (int)store.Status,
                ResidualTimes = storeInfo.ResidualTimes,
            };
            #endregion

            #region 项目属性

            var skuInfo = await _appointmentSKUInfosRepository.FirstOrDefaultAsync(x => x.SKUId == id).ConfigureAwait(false);

            // SKUInfos is set to an empty object first, so callers get an object even when no info
            // row exists.
            skuDto.SKUInfos = new();
            if (skuInfo is not null)
            {
                // The numeric fields are turned into strings, for example a DurationMinutes of 30
                // becomes "30".
                skuDto.SKUInfos = new()
                {
                    DurationMinutes = skuInfo!.DurationMinutes.ToString(),
                    PriceMin = skuInfo.PriceMin.ToString(),
                    PriceMax = skuInfo.PriceMax.ToString(),
                    AppointmentStartTime = skuInfo.AppointmentStartTime,
                    AppointmentEndTime = skuInfo.AppointmentEndTime,
                    AadvanceAppointmentDays = skuInfo.AadvanceAppointmentDays.ToString(),
                };
            }

            // These are the attribute links for this SKU alone, unlike GetListAsync, which filters
            // by store.
            var skuAttributes = await _appointmentSKUAttributesRepository.GetListAsync(x => x.SKUId == id).ConfigureAwait(false);
            if (skuAttributes is not null && skuAttributes.Count() > 0)
            {
                var attributeIds = skuAttributes.Select(x => x.AttributeId).ToList();
                var attributes = await _appointmentAttributesRepository.GetListAsync(x => attributeIds.Contains(x.Id)).ConfigureAwait(false);
                var categoryIds = attributes.Select(x => x.CategoryId).ToList();
                var categories = await _appointmentCategoriesRepository.GetListAsync(x => categoryIds.Contains(x.Id)).ConfigureAwait(false);

                // The inner join drops attributes whose category row is missing. LINQ to Objects
                // Join keeps the order of the attributes list.
                var query = from a in attributes
                            join c in categories on a.CategoryId equals c.Id
                            select new
                            {
                                Category = c,
                                Attribute = a
                            };

                var items = query.ToList();
                // Categories are made distinct by Id and sorted by Sort descending, and each keeps
                // its attributes in join order. Example: a1 and a3 in category X (Sort 5) and a2
                // in Y (Sort 9) gives Y:[a2], then X:[a1, a3].
                var categoryList = items.Select(x => x.Category).DistinctBy(x => x.Id).OrderByDescending(x => x.Sort).ToList();
                categoryList.ForEach(x =>
                {
                    List<AppointmentSKUsDtoAttribute> attributeList = new List<AppointmentSKUsDtoAttribute>();
                    var sameCategoryAttribute = items.Where(s => s.Category.Id == x.Id).Select(m => m.Attribute).ToList();
                    if (sameCategoryAttribute.Any())
                    {
                        sameCategoryAttribute.ForEach(r =>
                        {
                            attributeList.Add(new() { Id = r.Id, Code = r.Code, Name = r.Name });
                        });
                    }
                    // Each category is added with its type and the Id, Code and Name of its
                    // attributes.
                    skuDto.Attributes.Add(new()
                    {
                        Id = x.Id,
                        Name = x.Name,
                        type = x.Type,
                        Attributes = attributeList,
                    });
                });
            }
            #endregion

            #region 相关菜谱

            // Related categories come from the Site categories repository. They are added with Id
            // and Title only, in the order the repository returns them, with no sorting.
            var skuCategories = await _appointmentSKUCategoriesRepository.GetListAsync(x => x.SKUId == id).ConfigureAwait(false);
            if (skuCategories is not null && skuCategories.Count() > 0)
            {
                var skuCategoryIds = skuCategories.Select(x => x.CategoryId).ToList();
                // Link rows whose category id has no match are simply absent from the result, so
                // no null check is needed here.
                var categories = await _categoriesRepository.GetListAsync(x => skuCategoryIds.Contains(x.Id)).ConfigureAwait(false);
                categories.ForEach(category =>
                {
                    skuDto.Categories.Add(new()
                    {
                        Id = category.Id,
                        Title = category.Title,
                    });
                });
            }

            #endregion

            return skuDto;
        }

        #endregion
    }
}
