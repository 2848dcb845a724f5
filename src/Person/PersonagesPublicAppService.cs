/*
 * Serves two paged, tenant-scoped listings of personages. Both methods build one query over
 * Personages from the optional request fields, count the matches, then sort and page the query and
 * map that page to response DTOs. Each method then loads the tenant's live store links, home
 * categories and specialities into memory. It fills each DTO with the entries whose PersonageId
 * equals the DTO's Id. The special-column listing also loads published top-details records for the
 * page's personages and deserializes one of them into each matching DTO's Details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using QuaviNia.XTime.Helper;
using QuaviNia.XTime.Personage.Person;
using QuaviNia.XTime.Personage.Person.Models;
using QuaviNia.XTime.Site.Site;
using QuaviNia.XTime.Store.Person.Public;
using QuaviNia.XTime.Store.Person.Public.Dtos;
using QuaviNia.XTime.Store.Site;
using QuaviNia.XTime.Store.Store;
using QuaviNia.XTime.Store.User;
using Categories = QuaviNia.XTime.Site.Site.Categories;
using ICategoriesRepository = QuaviNia.XTime.Store.Site.ICategoriesRepository;

namespace QuaviNia.XTime.Store.Person
{

    /// <summary>
    /// The class keeps no state beyond the injected repositories, and every query reads
    /// CurrentTenant.Id at call time, so results depend on the tenant that is current for the
    /// request.
    /// </summary>
    public class PersonagesPublicAppService : StoreAppService, IPersonagesPublicAppService
    {
        /// <summary>
        /// The repositories are used only to obtain IQueryable sources; all filtering and joining
        /// happens in the LINQ queries built in the methods below.
        /// </summary>
        private readonly IPersonagesRepository _personagesRepository;
        private readonly IStoresRepository _storesRepository;
        private readonly IStaffInfosRepository _staffInfosRepository;
        private readonly IPersonageCategoriesRepository _personageCategoriesRepository;
        private readonly IPersonageTopDetailsRepository _personageTopDetailsRepository;
        private readonly IStoreUsersRepository _storeUsersRepository;
        private readonly ICategoriesRepository _categoriesRepository;
        private readonly IPersonageSpecialitiesRepository _personageSpecialitiesRepository;
        private readonly ISpecialitiesRepository _specialitiesRepository;

        /// <summary>
        /// Receives each repository by injection and stores it; no query runs here.
        /// </summary>
        public PersonagesPublicAppService(
            IPersonagesRepository personagesRepository,
            IStoresRepository storesRepository,
            IStaffInfosRepository staffInfosRepository,
            IPersonageCategoriesRepository personageCategoriesRepository,
            IPersonageTopDetailsRepository personageTopDetailsRepository,
            IStoreUsersRepository storeUsersRepository,
            ICategoriesRepository categoriesRepository,
            IPersonageSpecialitiesRepository personageSpecialitiesRepository,
            ISpecialitiesRepository specialitiesRepository
        ) {

            _personagesRepository = personagesRepository;
            _storesRepository = storesRepository;
            _staffInfosRepository = staffInfosRepository;
            _personageCategoriesRepository = personageCategoriesRepository;
            _personageTopDetailsRepository = personageTopDetailsRepository;
            _storeUsersRepository = storeUsersRepository;
            _categoriesRepository = categoriesRepository;
            _personageSpecialitiesRepository = personageSpecialitiesRepository;
            _specialitiesRepository = specialitiesRepository;

        }

        /// <summary>
        /// Returns the full match count and one page of personages, each with its stores, home
        /// categories and specialities. Example: with SkipCount 20 and MaxResultCount 10 over 45
        /// matches, totalCount is 45 and the list holds matches 21 to 30 in the chosen order.
        /// </summary>
        public virtual async Task<PagedResultDto<PersonagesPageResponseDto>> GetPageAsync(PersonagesPageRequestDto input)
        {
            // Copies the paging and sorting fields into an ABP request object, which the
            // sort-and-page step further down reads instead of input.
            var input1 = new PagedAndSortedResultRequestDto
            {
                MaxResultCount = input.MaxResultCount,
                SkipCount = input.SkipCount,
                Sorting = input.Sorting
            };
            IQueryable<Personages> queryable = await _personagesRepository.GetQueryableAsync();
            // Base filter for everything that follows: current tenant only and State 0. Each later
            // filter narrows this query, and nothing runs against the database until LongCount.
            queryable = from x in queryable where x.TenantId == CurrentTenant.Id && x.State == 0 select x;

            // When IsOptio is set, only personages whose Published equals FeatureOption.是 remain;
            // when it is false, Published is not checked at all.
            if (input.IsOptio)
            {
                queryable = from x in queryable where x.Published == FeatureOption.是 select x;
            }

            if (input.Type.HasValue)
            {
                queryable = from x in queryable where x.Type == input.Type.Value select x;
            }

            // A null Ids leaves the set unfiltered, but an empty list matches no personage, giving
            // a zero count and an empty page.
            if (input.Ids != null)
            {
                queryable = from x in queryable where input.Ids.Contains(x.Id) select x;
            }

            if (input.StoreId.HasValue)
            {
                IQueryable<Stores> queryable2 = await _storesRepository.GetQueryableAsync();
                queryable2 = from x in queryable2 where x.Id == input.StoreId.Value select x;
                IQueryable<StaffInfos> queryable3 = await _staffInfosRepository.GetQueryableAsync();
                queryable3 = from x in queryable3 where x.StoreId == input.StoreId.Value && x.State == 0 select x;
                // A store filter keeps personages that have a live staff record for that store,
                // matched through StaffInfos.PersonageId; several records list a personage once.
                queryable = from s in queryable where queryable3.Any(u => u.PersonageId == (Guid?)s.Id) && s.TenantId == CurrentTenant.Id && s.State == 0 select s;
            }

            // The category filter is an inner join on live PersonageCategories rows for that
            // category, so a personage with two such rows comes out twice and counts twice in
            // totalCount.
            if (input.CategoryId.HasValue)
            {
                IQueryable<PersonageCategories> queryable4 = await _personageCategoriesRepository.GetQueryableAsync();
                queryable4 = from x in queryable4 where x.TenantId == CurrentTenant.Id && x.State == 0 && x.CategoryId == input.CategoryId.Value select x;
                queryable = from s in queryable join u in queryable4 on s.Id equals u.PersonageId
                            select new { s, u } into xu
                            orderby xu.u.OrderNum
                            select xu.s;
            }

            // Keyword keeps personages whose Name or Tel contains it as a substring; a null or
            // empty Keyword skips this filter.
            if (!string.IsNullOrEmpty(input.Keyword))
            {
                queryable = queryable.Where(x => x.Name.Contains(input.Keyword) || x.Tel.Contains(input.Keyword));
            }

            // Counted before sorting and paging, so totalCount is the number of all matches, not
            // the size of the returned page.
            long totalCount = queryable.LongCount();
            if (input1 != null)
            {
                // With blank Sorting, newest CreationTime comes first; otherwise Sorting is parsed
                // by System.Linq.Dynamic.Core as a text ordering such as "Name desc". PageBy then
                // skips SkipCount rows and takes MaxResultCount.
                queryable = ((input1.Sorting.IsNullOrWhiteSpace() && input1 is PagedAndSortedResultRequestDto) ? queryable.OrderByDescending((Personages x) => x.CreationTime).PageBy(input1.SkipCount, input1.MaxResultCount) : queryable.OrderBy(input1.Sorting).PageBy(input1.SkipCount, input1.MaxResultCount));
            }

            // The page is materialised here; the lookups that follow run as separate queries.
            List<Personages> list = queryable.ToList();
            List<PersonagesPageResponseDto> list2 = ObjectMapper.Map<List<Personages>, List<PersonagesPageResponseDto>>(list);
            // Store links start from this tenant's live users that carry a PersonageId and have
            // IsStore false.
            IQueryable<Users> queryable5 = await _storeUsersRepository.GetQueryableAsync();
            queryable5 = from s in queryable5 where s.TenantId == CurrentTenant.Id && s.PersonageId.HasValue && s.State == 0 && s.IsStore == false select s;
            IQueryable<StaffInfos> queryable6 = await _staffInfosRepository.GetQueryableAsync();
            queryable6 = from x in queryable6 where x.TenantId == CurrentTenant.Id && x.PersonageId.HasValue && x.State == 0 select x;
            IQueryable<Stores> queryable7 = await _storesRepository.GetQueryableAsync();
            queryable7 = from x in queryable7 where x.TenantId == CurrentTenant.Id && x.State == 0 select x;
            // Users are joined to live staff records by UserId and then to live stores, and the
            // whole tenant-wide result is loaded, not only rows for this page. The cast lets
            // Users.UserId be compared with StaffInfos.UserId. A user with several staff records
            // yields one pair per store.
            var stores = (from s in queryable5 join u in queryable6 on (Guid?)s.UserId equals u.UserId join t in queryable7 on u.StoreId equals t.Id select new { StoreUser = s, Store = t }).ToList();

            IQueryable<PersonageCategories> queryable8 = await _personageCategoriesRepository.GetQueryableAsync();
            // Only links with IsHome true are kept, so each DTO's Categories lists its home
            // categories rather than every category it belongs to.
            queryable8 = from x in queryable8 where x.TenantId == CurrentTenant.Id && x.State == 0 && x.IsHome == true select x;
            IQueryable<Categories> queryable9 = await _categoriesRepository.GetQueryableAsync();
            queryable9 = from x in queryable9 where x.TenantId == CurrentTenant.Id && x.State == 0 select x;
            // Links are paired with live categories by CategoryId, and the pairs for the whole
            // tenant are loaded into memory.
            var categories = (from s in queryable8 join u in queryable9 on s.CategoryId equals u.Id select new { PeronsCategory = s, Category = u }).ToList();

            IQueryable<PersonageSpecialities> queryable10 = await _personageSpecialitiesRepository.GetQueryableAsync();
            queryable10 = from x in queryable10 where x.TenantId == CurrentTenant.Id && x.State == 0 select x;
            IQueryable<Specialities> queryable11 = await _specialitiesRepository.GetQueryableAsync();
            queryable11 = from x in queryable11 where x.TenantId == CurrentTenant.Id && x.State == 0 select x;
            // Speciality links are paired with live specialities by SpecialId; each pair becomes
            // one entry for the linked personage.
            var specials = (from s in queryable10 join u in queryable11 on s.SpecialId equals u.Id select new { PersonageSpecial = s, Special = u }).ToList();

            var personIds = list2.Select(x => x.Id).ToList();
            // Each DTO is filled by scanning the three in-memory lists for rows whose PersonageId
            // equals its Id. A personage with no match gets an empty list, never null, because
            // ToList always returns a list.
            list2.ForEach(delegate (PersonagesPageResponseDto x)
            {
                // Stores are matched through the user's PersonageId, not the staff record's, so a
                // store appears once for each staff record that links that user to it.
                List<PersonagesPageResponseDtoStore> stores2 = (from s in stores 
                                                            where s.StoreUser.PersonageId == x.Id 
                                                            select new PersonagesPageResponseDtoStore
                                                            {
                                                                Id = s.Store.Id,
                                                                Name = s.Store.Name
                                                             }).ToList();
                x.Stores = stores2;

                // A personage with two home links to the same category gets that category twice.
                List<PersonagesPageResponseDtoCategory> Categoriesss = (from s in categories
                                                                    where s.PeronsCategory.PersonageId == x.Id
                                                                    select new PersonagesPageResponseDtoCategory
                                                                    {
                                                                        Id = s.Category.Id,
                                                                        Title = s.Category.Title
                                                                    }).ToList();
                x.Categories = Categoriesss;

                List<PersonagesPageResponseDtoSpeciality> Specialss = (from s in specials
                                                                       where s.PersonageSpecial.PersonageId == x.Id
                                                                       select new PersonagesPageResponseDtoSpeciality
                                                                       {
                                                                           Id = s.Special.Id,
                                                                           Title = s.Special.Title
                                                                       }).ToList();
                x.Specialities = Specialss;
            });

            // The count covers every filtered match, while list2 holds only the requested page.
            return new PagedResultDto<PersonagesPageResponseDto>(totalCount, list2);
        }



        /// <summary>
        /// Applies the same filters, counting, paging and store, category and speciality lookups as
        /// GetPageAsync, but maps to the special-column DTO and also attaches each personage's
        /// published top details.
        /// </summary>
        public virtual async Task<PagedResultDto<PersonageSpecialColumnsPageResponseDto>> GetSpecialColumnPageAsync(PersonagesPageRequestDto input)
        {
            var input1 = new PagedAndSortedResultRequestDto
            {
                MaxResultCount = input.MaxResultCount,
                SkipCount = input.SkipCount,
                Sorting = input.Sorting
            };
            IQueryable<Personages> queryable = await _personagesRepository.GetQueryableAsync();
            // Same tenant and State 0 base filter as in GetPageAsync. The two methods repeat their
            // filter steps rather than sharing them, so a change to one must be made in both.
            queryable = from x in queryable where x.TenantId == CurrentTenant.Id && x.State == 0 select x;

            // As in GetPageAsync, IsOptio limits results to personages whose Published equals
            // FeatureOption.是.
            if (input.IsOptio)
            {
                queryable = from x in queryable where x.Published == FeatureOption.是 select x;
            }

            if (input.Type.HasValue)
            {
                queryable = from x in queryable where x.Type == input.Type.Value select x;
            }

            if (input.Ids != null)
            {
                // A null Ids skips this filter, while an empty list yields no results.
                queryable = from x in queryable where input.Ids.Contains(x.Id) select x;
            }

            if (input.StoreId.HasValue)
            {
                IQueryable<Stores> queryable2 = await _storesRepository.GetQueryableAsync();
                queryable2 = from x in queryable2 where x.Id == input.StoreId.Value select x;
                IQueryable<StaffInfos> queryable3 = await _staffInfosRepository.GetQueryableAsync();
                queryable3 = from x in queryable3 where x.StoreId == input.StoreId.Value && x.State == 0 select x;
                // A store filter keeps personages that have a live staff record for that store, once.
                queryable = from s in queryable where queryable3.Any(u => u.PersonageId == (Guid?)s.Id) && s.TenantId == CurrentTenant.Id && s.State == 0 select s;
            }

            // Inner join on live category links, so a personage linked twice to the category
            // appears twice in both the page and the count.
            if (input.CategoryId.HasValue)
            {
                IQueryable<PersonageCategories> queryable4 = await _personageCategoriesRepository.GetQueryableAsync();
                queryable4 = from x in queryable4 where x.TenantId == CurrentTenant.Id && x.State == 0 && x.CategoryId == input.CategoryId.Value select x;
                queryable = from s in queryable join u in queryable4 on s.Id equals u.PersonageId
                            select new { s, u } into xu
                            orderby xu.u.OrderNum
                            select xu.s;
            }

            // Keyword is matched as a substring of Name or Tel, and a null or empty value skips
            // it.
            if (!string.IsNullOrEmpty(input.Keyword))
            {
                queryable = queryable.Where(x => x.Name.Contains(input.Keyword) || x.Tel.Contains(input.Keyword));
            }

            // The total is taken before paging, as in GetPageAsync.
            long totalCount = queryable.LongCount();
            if (input1 != null)
            {
                // Blank Sorting falls back to newest CreationTime first; any other value is parsed
                // as a dynamic ordering before PageBy applies SkipCount and MaxResultCount.
                queryable = ((input1.Sorting.IsNullOrWhiteSpace() && input1 is PagedAndSortedResultRequestDto) ? queryable.OrderByDescending((Personages x) => x.CreationTime).PageBy(input1.SkipCount, input1.MaxResultCount) : queryable.OrderBy(input1.Sorting).PageBy(input1.SkipCount, input1.MaxResultCount));
            }

            List<Personages> list = queryable.ToList();
            // The mapping produces one special-column DTO per personage on the page, in page
            // order.
            List<PersonageSpecialColumnsPageResponseDto> list2 = ObjectMapper.Map<List<Personages>, List<PersonageSpecialColumnsPageResponseDto>>(list);
            IQueryable<Users> queryable5 = await _storeUsersRepository.GetQueryableAsync();
            queryable5 = from s in queryable5 where s.TenantId == CurrentTenant.Id && s.PersonageId.HasValue && s.State == 0 && s.IsStore == false select s;
            IQueryable<StaffInfos> queryable6 = await _staffInfosRepository.GetQueryableAsync();
            queryable6 = from x in queryable6 where x.TenantId == CurrentTenant.Id && x.PersonageId.HasValue && x.State == 0 select x;
            IQueryable<Stores> queryable7 = await _storesRepository.GetQueryableAsync();
            queryable7 = from x in queryable7 where x.TenantId == CurrentTenant.Id && x.State == 0 select x;
            // Tenant-wide store links, loaded the same way as in GetPageAsync.
            var stores = (from s in queryable5 join u in queryable6 on (Guid?)s.UserId equals u.UserId join t in queryable7 on u.StoreId equals t.Id select new { StoreUser = s, Store = t }).ToList();

            IQueryable<PersonageCategories> queryable8 = await _personageCategoriesRepository.GetQueryableAsync();
            // IsHome true limits Categories to home categories here too.
            queryable8 = from x in queryable8 where x.TenantId == CurrentTenant.Id && x.State == 0 && x.IsHome == true select x;
            IQueryable<Categories> queryable9 = await _categoriesRepository.GetQueryableAsync();
            queryable9 = from x in queryable9 where x.TenantId == CurrentTenant.Id && x.State == 0 select x;
            var categories = (from s in queryable8 join u in queryable9 on s.CategoryId equals u.Id select new { PeronsCategory = s, Category = u }).ToList();

            IQueryable<PersonageSpecialities> queryable10 = await _personageSpecialitiesRepository.GetQueryableAsync();
            queryable10 = from x in queryable10 where x.TenantId == CurrentTenant.Id && x.State == 0 select x;
            IQueryable<Specialities> queryable11 = await _specialitiesRepository.GetQueryableAsync();
            queryable11 = from x in queryable11 where x.TenantId == CurrentTenant.Id && x.State == 0 select x;
            var specials = (from s in queryable10 join u in queryable11 on s.SpecialId equals u.Id select new { PersonageSpecial = s, Special = u }).ToList();

            var personIds = list2.Select(x => x.Id).ToList();
            // Ids of the current page only, so the top-details query fetches records for at most
            // MaxResultCount personages.
            var personageIds = list2.Select(x => x.Id).ToList();
            IQueryable<PersonageTopDetails> queryable12 = await _personageTopDetailsRepository.GetQueryableAsync();
            // Keeps published, live top-details records whose PersonageId is in the page's id
            // list; Contains over an in-memory list becomes an IN condition in the query.
            queryable12 = from x in queryable12 where x.TenantId == CurrentTenant.Id && x.State == 0  && x.IsPublished == true && personageIds.Contains(x.PersonageId) select x;
            // Unlike the ToList calls above, AsyncExecuter runs this query asynchronously through
            // the ABP provider.
            var personageArticles = await AsyncExecuter.ToListAsync(queryable12);

            // Each DTO receives its stores, categories and specialities by PersonageId, as in
            // GetPageAsync, and then its top details.
            list2.ForEach(delegate (PersonageSpecialColumnsPageResponseDto x)
            {
                List<PersonageSpecialColumnsPageResponseDtoStore> stores2 = (from s in stores
                                                                             where s.StoreUser.PersonageId == x.Id
                                                                             select new PersonageSpecialColumnsPageResponseDtoStore
                                                                             {
                                                                                 Id = s.Store.Id,
                                                                                 Name = s.Store.Name
                                                                             }).ToList();
                x.Stores = stores2;

                List<PersonageSpecialColumnsPageResponseDtoCategory> categoriesList = (from s in categories
                                                                                       where s.PeronsCategory.PersonageId == x.Id
                                                                                       select new PersonageSpecialColumnsPageResponseDtoCategory
                                                                                       {
                                                                                           Id = s.Category.Id,
                                                                                           Title = s.Category.Title
                                                                                       }).ToList();
                x.Categories = categoriesList;

                List<PersonageSpecialColumnsPageResponseDtoSpeciality> specialtysList = (from s in specials
                                                                                         where s.PersonageSpecial.PersonageId == x.Id
                                                                                         select new PersonageSpecialColumnsPageResponseDtoSpeciality
                                                                                         {
                                                                                             Id = s.Special.Id,
                                                                                             Title = s.Special.Title
                                                                                         }).ToList();
                x.Specialities = specialtysList;
                // When a personage has several published records, the first one in the loaded list
                // is used.
                PersonageTopDetails details = personageArticles.FirstOrDefault(s => s.PersonageId == x.Id);
                if(details != null)
                {
                    // Details holds JSON text, and JsonHelper turns it into the content DTO.
                    // Without a record, x.Details keeps whatever the object mapping gave it.
                    x.Details = JsonHelper.Deserialize<PersonageTopDetailsContentDto>(details.Details);
                }
            });


            // Returns the full filtered count together with only this page of DTOs.
            return new PagedResultDto<PersonageSpecialColumnsPageResponseDto>(totalCount, list2);
        }
    }
}
