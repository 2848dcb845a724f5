/*
 * Manages appointment SKUs for administrators: bulk creation from attribute combinations, a
 * filtered paged list, a detail view, and three single-field updates. InsertAsync checks the store
 * and the selected attributes against the attribute and category tables. It then builds the SKU,
 * SKU-attribute, SKU-info and SKU-category rows in memory and inserts them all once the loop ends.
 * GetPageAsync and SelectAsync only read, joining SKUs with stores, attributes and categories.
 * UpdateIsHot, UpdateIsTop and UpdateSort share one pattern: check the id, load the row, do
 * nothing if the value is unchanged, otherwise set it and update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviNia.XTime.Store.Appointment.Admin.Dtos;
using QuaviNia.XTime.Store.Appointment.Manager;
using QuaviNia.XTime.Store.Enum.Appointment;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Site.Exceptions;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;

namespace QuaviNia.XTime.Store.Appointment
{
    public class AppointmentSKUsAdminAppService : StoreAppService, IAppointmentSKUsAdminAppService
    {
        private readonly IAppointmentSKUsRepository _appointmentSKUsRepository;
        private readonly IAppointmentCategoriesRepository _appointmentCategoriesRepository;
        private readonly IAppointmentAttributesRepository _appointmentAttributesRepository;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly IAppointmentSKUAttributesRepository _appointmentSKUAttributesRepository;
        private readonly IStoresRepository _storesRepository;
        private readonly IAppointmentSKUInfosRepository _appointmentSKUInfosRepository;
        private readonly AppointmentSKUsManager _appointmentSKUsManager;
        private readonly AppointmentSKUAttributesManager _appointmentSKUAttributesManager;
        private readonly AppointmentSKUInfosManager _appointmentSKUInfosManager;
        private readonly IAppointmentSKUCategoriesRepository _appointmentSKUCategoriesRepository;

        public AppointmentSKUsAdminAppService(
            IAppointmentSKUsRepository appointmentSKUsRepository,
            IAppointmentCategoriesRepository appointmentCategoriesRepository,
            IAppointmentAttributesRepository appointmentAttributesRepository,
            IStoreUsersRepository storeUsersRepository,
            IAppointmentSKUAttributesRepository appointmentSKUAttributesRepository,
            IStoresRepository storesRepository,
            IAppointmentSKUInfosRepository appointmentSKUInfosRepository,
            AppointmentSKUsManager appointmentSKUsManager,
            AppointmentSKUAttributesManager appointmentSKUAttributesManager,
            AppointmentSKUInfosManager appointmentSKUInfosManager,
            IAppointmentSKUCategoriesRepository appointmentSKUCategoriesRepository)
        {
            _appointmentSKUsRepository = appointmentSKUsRepository;
            _appointmentCategoriesRepository = appointmentCategoriesRepository;
            _appointmentAttributesRepository = appointmentAttributesRepository;
            _storeUsersRepository = storeUsersRepository;
            _appointmentSKUAttributesRepository = appointmentSKUAttributesRepository;
            _storesRepository = storesRepository;
            _appointmentSKUInfosRepository = appointmentSKUInfosRepository;
            _appointmentSKUsManager = appointmentSKUsManager;
            _appointmentSKUAttributesManager = appointmentSKUAttributesManager;
            _appointmentSKUInfosManager = appointmentSKUInfosManager;
            _appointmentSKUCategoriesRepository = appointmentSKUCategoriesRepository;
        }

        /// <summary>
        /// Each entry of input.Data is one attribute combination. The code of each new SKU is built
        /// from its Spec-category attribute codes. No row is written until every entry has been
        /// processed, so a validation exception thrown for a later entry stops the method before
        /// any of the four InsertManyAsync calls run.
        /// </summary>
        [UnitOfWork]
        public virtual async System.Threading.Tasks.Task InsertAsync(AppointmentSKUsCreateDto input)
        {
            // A null or empty Data list is rejected up front, so every later step can assume at
            // least one entry.
            if (input.Data == null || !input.Data.Any())
                throw new ParameterValueErrorException(nameof(input));

            //查询门店信息
            var store = await _storesRepository
                .FirstOrDefaultAsync(x => x.Id == input.StoreId);
            // The store is needed twice: its ChannelId limits which attributes are valid, and its
            // Id is stamped on every row created below.
            if (store == null)
                throw new ParameterValueErrorException(nameof(input.StoreId));


            //获取选中的属性
            var attributeLists = input.Data
                .Select(x => x.Attributes).ToList();

            var selectedAttributes = new List<Guid>();
            if (attributeLists.Any() == false)
                throw new ParameterValueErrorException(nameof(AppointmentSKUsCreateDtoData.Attributes));

            // All entries' attribute id lists are flattened into one list so they can be checked
            // against the database in a single query.
            attributeLists.ForEach(x =>
            {
                x.ForEach(s =>
                {
                    selectedAttributes.Add(s);
                });
            });

            //获取选中的属性
            selectedAttributes = selectedAttributes
                 .Distinct()
                 .ToList();

            // The attribute and category queryables are only composed here. Nothing is fetched
            // until attributeList is materialized below.
            var attributes = await _appointmentAttributesRepository
                .GetQueryableAsync();

            var categories = await _appointmentCategoriesRepository
                .GetQueryableAsync();

            // An attribute survives the join only if its category exists and has Status 1, the
            // attribute belongs to the store's channel, and the attribute is among the selected
            // ids. This yields one row per valid attribute, carrying its category.
            var categoryAttributes = attributes.Join(
                    categories,
                    attribute => attribute.CategoryId,
                    category => category.Id,
                    (attribute, category) => new { attribute, category })
                .Where(x =>
                    x.attribute.ChannelId == store.ChannelId &&
                    x.category.Status == 1 &&
                    selectedAttributes.Contains(x.attribute.Id))
                .Select(x => new { Category = x.category, Attribute = x.attribute });
            var attributeList = categoryAttributes.ToList();

            // Any selected id that was filtered out makes the counts differ. For example, entries
            // [A,B] and [A,C] give the distinct set {A,B,C}. If B's category has Status 0, only 2
            // rows come back, 2 != 3, and the whole request fails.
            if (attributeList.Count != selectedAttributes.Count)
                throw new ParameterValueErrorException(nameof(AppointmentSKUsCreateDtoData.Attributes));

            var skus = new List<AppointmentSKUs>();
            var skuAttributes = new List<AppointmentSKUAttributes>();
            var skuInfos = new List<AppointmentSKUInfos>();
            var skuCategories = new List<AppointmentSKUCategories>();

            // Each entry is resolved against the attributes already loaded, so the loop makes no
            // further attribute queries.
            foreach (var x in input.Data)
            {
                //获取属性
                var orderedAttributes = attributeList
                    .Where(s => x.Attributes.Contains(s.Attribute.Id))
                    .OrderByDescending(s => s.Category.Sort)
                    .ThenByDescending(s => s.Attribute.Sort)
                    .ToList();

                // This also rejects an entry that repeats an id. For [A,A], orderedAttributes
                // holds one row against a count of 2, so it throws.
                if (orderedAttributes.Count != x.Attributes.Count)
                    throw new ParameterValueErrorException(nameof(AppointmentSKUsCreateDtoData.Attributes));
                //获取编码
                var attributeCodes = orderedAttributes
                    .Where(s => s.Category.Type == AppointmentCategoriesType.Spec)
                    .Select(s => s.Attribute.Code)
                    .ToList();

                // Example: attribute X (code C1) is in a category with Sort 5 and attribute Y
                // (code C2) in a category with Sort 3, both Spec. The descending order puts X
                // first, giving "C1_C2".
                var code = string.Join("_", attributeCodes);

                var sku = await _appointmentSKUsRepository
                    .FirstOrDefaultAsync(s =>
                        s.StoreId == store.Id &&
                        s.Code == code);

                // The store plus the code identifies a variant, so a combination that already
                // exists in this store, or earlier in this batch, is skipped. The batch still goes
                // on to the next combination.
                if (sku != null || skus.Any(s => s.Code == code)) continue;

                //创建SKU
                var newSKU = await _appointmentSKUsManager.CreateAsync(
                    store.Id,
                    x.Title,
                    x.Synopsis,
                    code,
                    x.BarCode,
                    x.Price,
                    x.MarketPrice,
                    x.Thumb,
                    x.Images,
                    x.IsTop,
                    x.IsHot,
                    x.Sort,
                    x.Status,
                    x.IsDefault,
                    x.SEOTitle,
                    x.SEODescription,
                    x.SEOKeywords,
                    false,
                    false,
                    0);

                // The attribute links use x.Attributes as sent, not the sorted list. Each one
                // becomes its own row with the current tenant and the store.
                foreach (var s in x.Attributes)
                {
                    skuAttributes.Add(await _appointmentSKUAttributesManager
                        .Create(CurrentTenant.Id, store.Id, newSKU.Id, s));
                }

                // The SKU is added to skus only after its links are built. This still happens
                // before the next entry runs, so the in-batch duplicate check above sees this
                // code.
                skus.Add(newSKU);
                skuInfos.Add(await _appointmentSKUInfosManager.CreateAsync(CurrentTenant.Id,
                    store.Id,
                    store.ChannelId,
                    store.Id,
                    newSKU.Id,
                    x.Description));
                // Category ids are linked as given. They are not checked against the category
                // table here.
                foreach (var s in x.Categories)
                {
                    skuCategories.Add(new AppointmentSKUCategories(CurrentTenant.Id, store.Id, newSKU.Id, s));
                }
            }

            // SKUs are inserted before the rows that reference their Ids. All four lists are
            // written inside the method's unit of work.
            await _appointmentSKUsRepository.InsertManyAsync(skus);
            await _appointmentSKUAttributesRepository.InsertManyAsync(skuAttributes);
            await _appointmentSKUInfosRepository.InsertManyAsync(skuInfos);
            await _appointmentSKUCategoriesRepository.InsertManyAsync(skuCategories);
        }

        /// <summary>
        /// Returns active SKUs (Status 1) of a channel, narrowed by optional store, attribute,
        /// category and keyword filters. It pages the result and attaches each SKU's store name.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<Volo.Abp.Application.Dtos.PagedResultDto<AppointmentSKUsPageResponseDto>>
            GetPageAsync(AppointmentSKUsPageRequestDto input)
        {
            // The request's page size and skip count are copied into an ABP paging request, which
            // PageBy below consumes.
            var query = new Volo.Abp.Application.Dtos.PagedAndSortedResultRequestDto
            {
                MaxResultCount = input.PageSize,
                SkipCount = input.GetSkipCount()
            };

            var appointmentSKUs = await _appointmentSKUsRepository.GetQueryableAsync();

            var store = await _storesRepository.GetQueryableAsync();
            // The join with stores makes the store's Id and Name available for every row. Sorting
            // by Sort descending is part of the query before the optional filters are added.
            var baseQuery = appointmentSKUs
                .Join(
                    store,
                    appointmentSKUs => appointmentSKUs.StoreId,
                    store => store.Id,
                    (appointmentSKUs, store) => new { appointmentSKUs, store }
                )
                .OrderByDescending(x => x.appointmentSKUs.Sort)
                .Where(x => x.appointmentSKUs.ChannelId == input.ChannelId &&
                            x.appointmentSKUs.Status == 1
                )
                .Select(x => new { x.appointmentSKUs, x.store });

            // A null or empty StoreId leaves the query unrestricted by store.
            baseQuery = baseQuery.WhereIf(input.StoreId != null && input.StoreId != Guid.Empty,
                x => x.appointmentSKUs.StoreId == input.StoreId);

            // The attribute filter works as an OR: a SKU qualifies if it has at least one of the
            // listed attributes. With Attributes [A,B], a SKU linked only to A is included. The
            // matching SKU ids are loaded into memory first and then used as a Contains filter.
            if (input.Attributes != null && input.Attributes.Any())
            {
                var appointmentSKUAttributes = await _appointmentSKUAttributesRepository.GetQueryableAsync();
                var skuIds = appointmentSKUAttributes
                    .Where(x => input.Attributes.Contains(x.AttributeId)).Select(x => x.SKUId)
                    .ToList();
                baseQuery = baseQuery.Where(x => skuIds.Contains(x.appointmentSKUs.Id));
            }

            // The category filter joins SKU-category links and keeps rows whose link points at the
            // requested category. It then projects back to the SKU/store pair so the later steps
            // see the same shape.
            if (input.CategoryId != null && input.CategoryId != Guid.Empty)
            {
                var skuCategories = await _appointmentSKUCategoriesRepository.GetQueryableAsync();
                var baseQuery1 = baseQuery
                    .Join(
                        skuCategories,
                        sku => sku.appointmentSKUs.Id,
                        category => category.SKUId,
                        (sku, category) => new { sku, category }
                    )
                    .Where(x => x.category.CategoryId == input.CategoryId);
                baseQuery = baseQuery1.Select(x => x.sku);
            }

            baseQuery = baseQuery
                .WhereIf(!string.IsNullOrEmpty(input.Keyword),
                    x => x.appointmentSKUs.Title.Contains(input.Keyword));
            // Counting before PageBy makes TotalCount the number of all filtered rows, not just
            // the rows on this page.
            var count = baseQuery.Count();
            var items = baseQuery
                .PageBy(query)
                .Select(x => new AppointmentSKUsPageResponseDto
                {
                    Code = x.appointmentSKUs.Code,
                    Id = x.appointmentSKUs.Id,
                    Images = x.appointmentSKUs.Images,
                    IsDefault = x.appointmentSKUs.IsDefault,
                    IsHot = x.appointmentSKUs.IsHot,
                    IsTop = x.appointmentSKUs.IsTop,
                    MarketPrice = x.appointmentSKUs.MarketPrice,
                    Price = x.appointmentSKUs.Price,
                    Sort = x.appointmentSKUs.Sort,
                    Synopsis = x.appointmentSKUs.Synopsis,
                    Thumb = x.appointmentSKUs.Thumb,
                    Title = x.appointmentSKUs.Title,
                    Store = new AppointmentSKUsPageResponseDtoStore
                    {
                        Id = x.store.Id,
                        Name = x.store.Name
                    }
                })
                .ToList();

            return new Volo.Abp.Application.Dtos.PagedResultDto<AppointmentSKUsPageResponseDto>
                { TotalCount = count, Items = items };
        }

        /// <summary>
        /// GetAsync throws when the SKU or its store does not exist. The SEO fields come from the
        /// SKU itself. A missing info row is allowed and leaves the description unset.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<AppointmentSKUsDto> SelectAsync(Guid id)
        {
            // GetAsync is used for both the SKU and its store, while the info row is read with
            // FirstOrDefaultAsync.
            var sku = await _appointmentSKUsRepository.GetAsync(id);

            var store = await _storesRepository.GetAsync(sku.StoreId);
            var skuInfo = await _appointmentSKUInfosRepository.FirstOrDefaultAsync(x => x.SKUId == id);
            var skuAttributes = await _appointmentSKUAttributesRepository.GetQueryableAsync();
            // This query is not executed on its own. It serves as the Any subquery below, so only
            // attributes linked to this SKU are joined with their categories.
            var baseQuery = skuAttributes.Where(x => x.SKUId == id);

            var attributeQuery = await _appointmentAttributesRepository.GetQueryableAsync();
            var category = await _appointmentCategoriesRepository.GetQueryableAsync();
            var categoryAttributeQuery = attributeQuery
                .Join(
                    category,
                    attribute => attribute.CategoryId,
                    category => category.Id,
                    (attribute, category) => new { attribute, category }
                )
                .Where(x => baseQuery.Any(s => s.AttributeId == x.attribute.Id))
                .Select(x => new { Category = x.category, Attribute = x.attribute });

            var attributes = categoryAttributeQuery.ToList();
            // Categories are taken from the attributes actually found, with one entry per category
            // Id, highest Sort first. A category with no linked attribute on this SKU never
            // appears.
            var categories = attributes
                .Select(x => x.Category)
                .DistinctBy(x => x.Id)
                .OrderByDescending(x => x.Sort)
                .ToList();

            var dto = new AppointmentSKUsDto
            {
                CategoryId = store.CategoryId,
                ChannelId = store.ChannelId,
                Code = sku.Code,
                Id = sku.Id,
                Images = sku.Images,
                IsActive = sku.IsActive,
                IsDefault = sku.IsDefault,
                IsHot = sku.IsHot,
                IsTop = sku.IsTop,
                IsVisable = sku.IsVisable,
                MarketPrice = sku.MarketPrice,
                OrderCount = sku.OrdersCount,
                Price = sku.Price,
                Sort = sku.Sort,
                Attributes = new List<AppointmentSKUsDtoCategory>(),
                Stock = sku.Stock,
                Synopsis = sku.Synopsis,
                Thumb = sku.Thumb,
                TimeEnd = sku.TimeEnd,
                TimeStart = sku.TimeStart,
                Title = sku.Title,
                IsOnce = store.IsOnce,
                SEODescription = sku.SEODescription,
                SEOKeywords = sku.SEOKeywords,
                SEOTitle = sku.SEOTitle
            };

            if (skuInfo != null)
            {
                dto.Description = skuInfo.Description;
            }

            // For each category, in the sorted order above, its attributes are gathered from the
            // loaded list and nested under it. Attributes within a category keep the order the
            // query returned them in.
            categories.ForEach(x =>
            {
                var attributeList = new List<AppointmentSKUsDtoAttribute>();
                var attributeItems = attributes
                    .Where(s => s.Category.Id == x.Id)
                    .Select(m => m.Attribute)
                    .ToList();
                if (attributeItems.Any())
                {
                    attributeItems.ForEach(r =>
                    {
                        attributeList.Add(new AppointmentSKUsDtoAttribute
                        {
                            Id = r.Id,
                            Code = r.Code,
                            Name = r.Name
                        });
                    });
                }

                dto.Attributes.Add(new AppointmentSKUsDtoCategory()
                {
                    Id = x.Id,
                    Name = x.Name,
                    type = x.Type,
                    Attributes = attributeList
                });
            });

            return dto;
        }

        /// <summary>
        /// An empty Guid is rejected before any lookup. A missing row raises
        /// DataNotExistsErrorException. When IsHot already matches, the method returns without
        /// calling UpdateAsync.
        /// </summary>
        public virtual async System.Threading.Tasks.Task UpdateIsHot(UpdateIsHotRequestDto input)
        {
            if (input.Id == Guid.Empty)
            {
                throw new ParameterValueErrorException(nameof(input.Id));
            }
            var model = await _appointmentSKUsRepository.FirstOrDefaultAsync(x => x.Id == input.Id);
            if (model == null) throw new DataNotExistsErrorException(nameof(model));

            if (model.IsHot == input.IsHot) return;
            
            model.SetIsHot(input.IsHot);

            await _appointmentSKUsRepository.UpdateAsync(model);
        }

        /// <summary>
        /// Follows the same steps as UpdateIsHot for the IsTop flag: empty id check, existence
        /// check, an early return when unchanged, then SetIsTop and UpdateAsync.
        /// </summary>
        public virtual async System.Threading.Tasks.Task UpdateIsTop(UpdateIsTopRequestDto input)
        {
            if (input.Id == Guid.Empty)
            {
                throw new ParameterValueErrorException(nameof(input.Id));
            }
            var model = await _appointmentSKUsRepository.FirstOrDefaultAsync(x => x.Id == input.Id);
            if (model == null) throw new DataNotExistsErrorException(nameof(model));

            if (model.IsTop == input.IsTop) return;
            
            model.SetIsTop(input.IsTop);

            await _appointmentSKUsRepository.UpdateAsync(model);
        }

        /// <summary>
        /// Follows the same steps for Sort. The new value goes through SetSort and is written only
        /// when it differs from the stored one.
        /// </summary>
        public virtual async System.Threading.Tasks.Task UpdateSort(UpdateSortRequestDto input)
        {
            if (input.Id == Guid.Empty)
            {
                throw new ParameterValueErrorException(nameof(input.Id));
            }
            var model = await _appointmentSKUsRepository.FirstOrDefaultAsync(x => x.Id == input.Id);
            if (model == null) throw new DataNotExistsErrorException(nameof(model));

            if (model.Sort == input.Sort) return;
            
            model.SetSort(input.Sort);

            await _appointmentSKUsRepository.UpdateAsync(model);
        }
    }
}
