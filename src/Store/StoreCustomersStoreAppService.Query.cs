/*
 * Serves read-only queries over a store's customers, limited to the store of the calling user.
 * Both methods first resolve the current user's store for the request's channel through the
 * store-user service, and stop with UserNotInAnyStoreErrorException when there is none. Every
 * later query filters on that store's Id. GetPageAsync joins customer records to identity users to
 * build a filtered, paged list. GetAsync loads one customer by user Id and adds store, user and
 * inviter details. The Id returned in page items is the user's Id, which is the value GetAsync
 * expects as UserId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviNia.XTime.Store.Exceptions;
using QuaviNia.XTime.Store.Store.Store.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.Application.Dtos;
using Microsoft.EntityFrameworkCore;
using QuaviNia.XTime.Site.User;
using QuaviNia.XTime.Site;
using QuaviNia.XTime.Store.User;


namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// 门店顾客管理应用服务
    /// </summary>
    public partial class StoreCustomersStoreAppService
    {
        #region 公共查询


        /// <summary>
        /// 查询门店顾客管理分页数据
        /// </summary>
        /// <param name="input">查询请求</param>
        /// <returns>门店顾客管理分页数据</returns>
        public virtual async Task<PagedResultDto<StoreCustomersPageResponseDto>> GetPageAsync(StoreCustomersPageRequestDto input)
        {
            var result = new PagedResultDto<StoreCustomersPageResponseDto>();

            //检查用户是否属于某个门店
            var userStore = await _storeUsersStoreAppService.GetCurrentUserAsync(input.ChannelId);
            // A null Store means the caller is attached to no store in this channel; nameof yields
            // the literal "Id" as the exception argument.
            if(userStore.Store == null)
            {
                //用户不属于任何一个门店
                throw new UserNotInAnyStoreErrorException(nameof(userStore.Store.Id));
            }
                    

            // Page size maps to MaxResultCount and the offset comes from the request's own
            // GetSkipCount, so PageBy later applies both.
            var dto = new PagedAndSortedResultRequestDto();
            dto.MaxResultCount = input.PageSize;
            dto.SkipCount = input.GetSkipCount();

            var queryQueryable = await _storeCustomersRepository.GetQueryableAsync();
            // Restricting to the caller's store first keeps every later filter, and the count,
            // inside that store.
            queryQueryable = queryQueryable.Where(x => x.StoreId == userStore.Store.Id);
           

            var queryIdentityUserQueryable = await _identityUserRepository.GetQueryableAsync();
            






            // An inner join drops customer rows with no matching identity user from both the count
            // and the page. Ordering uses the user's account creation time, newest first, not the
            // customer's CreateDate.
            var query = from storeCustomers in queryQueryable
                        join users in queryIdentityUserQueryable on storeCustomers.UserId equals users.Id
                        orderby users.CreationTime descending
        select new
        {
            StoreCustomers = storeCustomers,
            users = users


        };

            //匹配顾客编号
            query = query.WhereIf(!string.IsNullOrEmpty(input.CustomerNo),x => x.StoreCustomers.CustomerNo == input.CustomerNo);


            //匹配顾客手机
            query = query.WhereIf(!string.IsNullOrEmpty(input.PhoneNumber),x => x.users.PhoneNumber == input.PhoneNumber)
            ;


            //匹配创建时间开始
            query = query.WhereIf(input.StartCreateDate.HasValue,x => x.StoreCustomers.CreateDate >= input.StartCreateDate);


            //匹配创建时间结束
            query = query.WhereIf(input.EndCreateDate.HasValue,x => x.StoreCustomers.CreateDate <= input.EndCreateDate);


            //匹配顾客姓名
            query = query.WhereIf(!string.IsNullOrEmpty(input.CustomerName),x => x.StoreCustomers.CustomerName.Contains(input.CustomerName));



            // Counted after all filters but before paging, so it is the total across pages: for
            // example, 23 matches with PageSize 10 give a count of 23 and at most 10 items.
            var count = query.Count();

            // Id and CreationTime come from the identity user, while CreateDate comes from the
            // customer record.
            var items = query.PageBy(dto).Select(x => new StoreCustomersPageResponseDto{
                    CreateDate = x.StoreCustomers.CreateDate,
                    CreationTime = x.users.CreationTime,
                    CustomerName = x.StoreCustomers.CustomerName,
                    CustomerNo = x.StoreCustomers.CustomerNo,
                    Id = x.users.Id,
                    Phone = x.users.PhoneNumber
                }).ToList();

            result = new PagedResultDto<StoreCustomersPageResponseDto>(count,items);


            return result;
        }


        /// <summary>
        /// 查询门店顾客管理
        /// </summary>
        /// <param name="input">查询请求</param>
        /// <returns>门店顾客管理</returns>
        public virtual async Task<StoreCustomersDto> GetAsync(StoreCustomersRequestDto input)
        {
            StoreCustomersDto response = new StoreCustomersDto();

            //检查用户是否属于某个门店
            var userStore = await _storeUsersStoreAppService.GetCurrentUserAsync(input.ChannelId);
            // Same store guard as GetPageAsync, so the store Id used below comes from the caller,
            // never from the input.
            if(userStore.Store == null)
            {
                //用户不属于任何一个门店
                throw new UserNotInAnyStoreErrorException(nameof(userStore.Store.Id));
            }

            //检查顾客是否属于指定门店
            var storeCustomer = await _storeCustomersRepository.FirstOrDefaultAsync(x => x.UserId == input.UserId && x.StoreId == userStore.Store.Id);

            //判断顾客是否属于门店
            if(storeCustomer == null)
            {
                // Raised when the user has no customer record in the caller's store, so this
                // method never returns customers of another store.
                throw new UserNotStoreCustomerErrorException(nameof(userStore.Store.Id));
            }

            // Base fields come from the customer record. Store, User and inviters are filled in
            // below only when their lookups succeed; otherwise they keep whatever the mapping set.
            response = ObjectMapper.Map<Customers,StoreCustomersDto>(storeCustomer);

            //查询门店信息
            var store = await _storesRepository.FirstOrDefaultAsync(x=>x.Id == storeCustomer.StoreId);

            //填充门店信息
            if (store != null)
            {
                
                response.Store = ObjectMapper.Map<Stores, StoreCustomersStoreDto>(store);
            }
           
            //查询顾客信息
            var user =await _identityUserRepository.FirstOrDefaultAsync(x=>x.Id == storeCustomer.UserId);

            if (user != null)
            {
                response.User = ObjectMapper.Map<IdentityUser, StoreCustomerUserDto>(user);
            }
            //填充顾客上级
            var userRelationship = await _userRelationshipRepository.GetListAsync(x=>x.UserId == storeCustomer.UserId);
            // Each relationship row names one inviter. All the inviter users are then fetched in a
            // single query by their Ids.
            if(userRelationship != null && userRelationship.Any() )
            {
                //填充顾客上级
                var inviterIds = userRelationship.Select(x => x.InviterId).ToList();

                //查询所有用户
                var inviters = await _identityUserRepository.GetListAsync(x => inviterIds.Contains(x.Id));

                // inviters is replaced only when at least one inviter user is found.
                if(inviters != null && inviters.Any())
                {
                    response.inviters = new List<StoreCustomerInviteUserDto>();
                    // One entry per inviter user found; when several relationship rows share an
                    // inviter, the first row supplies Layer.
                    inviters.ForEach(x => {

                        //查询出用户
                        var relationship = userRelationship.FirstOrDefault(r => r.InviterId == x.Id);


                        // A missing Avatar key gives a default pair with a null Value, so Avatar
                        // becomes an empty string. Layer falls back to 0 when no row matches or
                        // the row's Id is Guid.Empty.
                        response.inviters.Add(new StoreCustomerInviteUserDto { 
                            Avatar = x.ExtraProperties.FirstOrDefault(s=>s.Key== "Avatar").Value?.ToString() ?? "",
                            Id = x.Id,
                            Layer = relationship == null || relationship.Id == Guid.Empty ? 0 : relationship.Layer,
                            Name = x.Name,

                        });
                    });

                }

            }





            return response;
        }


        #endregion
    }
}
