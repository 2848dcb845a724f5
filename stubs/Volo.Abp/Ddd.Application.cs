// Stand-in for ABP's Volo.Abp.Ddd.Application(.Contracts) (not served): DTO shapes, application
// services and the keyed CRUD service base.
using System.Linq.Dynamic.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Timing;
using Volo.Abp.Uow;
using Volo.Abp.Users;

namespace Volo.Abp.Application.Dtos
{
    public interface IEntityDto { }
    public interface IEntityDto<TKey> : IEntityDto { TKey Id { get; set; } }

    /// <summary>A DTO with no key.</summary>
    [Serializable] public abstract class EntityDto : IEntityDto { }

    /// <summary>A DTO with an Id.</summary>
    [Serializable] public abstract class EntityDto<TKey> : EntityDto, IEntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    [Serializable] public abstract class CreationAuditedEntityDto<TKey> : EntityDto<TKey>
    {
        public DateTime CreationTime { get; set; }
        public Guid? CreatorId { get; set; }
    }
    [Serializable] public abstract class AuditedEntityDto<TKey> : CreationAuditedEntityDto<TKey>
    {
        public DateTime? LastModificationTime { get; set; }
        public Guid? LastModifierId { get; set; }
    }
    [Serializable] public abstract class FullAuditedEntityDto<TKey> : AuditedEntityDto<TKey>
    {
        public bool IsDeleted { get; set; }
        public Guid? DeleterId { get; set; }
        public DateTime? DeletionTime { get; set; }
    }
    [Serializable] public class ExtensibleFullAuditedEntityDto<TKey> : FullAuditedEntityDto<TKey>
    {
        public Volo.Abp.Data.ExtraPropertyDictionary ExtraProperties { get; set; } = new();
    }
    [Serializable] public class ExtensibleEntityDto<TKey> : EntityDto<TKey>
    {
        public Volo.Abp.Data.ExtraPropertyDictionary ExtraProperties { get; set; } = new();
    }

    public interface ILimitedResultRequest { int MaxResultCount { get; set; } }
    public interface IPagedResultRequest : ILimitedResultRequest { int SkipCount { get; set; } }
    public interface ISortedResultRequest { string Sorting { get; set; } }
    public interface IPagedAndSortedResultRequest : IPagedResultRequest, ISortedResultRequest { }
    public interface IListResult<T> { IReadOnlyList<T> Items { get; set; } }
    public interface IHasTotalCount { long TotalCount { get; set; } }
    public interface IPagedResult<T> : IListResult<T>, IHasTotalCount { }

    [Serializable] public class LimitedResultRequestDto : ILimitedResultRequest
    {
        public static int DefaultMaxResultCount { get; set; } = 10;
        public static int MaxMaxResultCount { get; set; } = 1000;
        /// <summary>
        /// Only the lower bound is enforced here, while ABP also refuses a MaxResultCount above
        /// MaxMaxResultCount when it validates the request.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue)]
        public virtual int MaxResultCount { get; set; } = DefaultMaxResultCount;
    }
    [Serializable] public class PagedResultRequestDto : LimitedResultRequestDto, IPagedResultRequest
    {
        [System.ComponentModel.DataAnnotations.Range(0, int.MaxValue)]
        public virtual int SkipCount { get; set; }
    }
    [Serializable] public class PagedAndSortedResultRequestDto : PagedResultRequestDto, IPagedAndSortedResultRequest
    {
        public virtual string Sorting { get; set; }
    }

    [Serializable] public class ListResultDto<T> : IListResult<T>
    {
        private IReadOnlyList<T> _items;
        public IReadOnlyList<T> Items { get => _items ??= new List<T>(); set => _items = value; }
        public ListResultDto() { }
        public ListResultDto(IReadOnlyList<T> items) { Items = items; }
    }
    [Serializable] public class PagedResultDto<T> : ListResultDto<T>, IPagedResult<T>
    {
        public long TotalCount { get; set; }
        public PagedResultDto() { }
        public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items) { TotalCount = totalCount; }
    }
}

namespace System.Linq
{
    /// <summary>ABP's paging shortcut for page requests.</summary>
    public static class AbpPagingExtensions
    {
        public static IQueryable<T> PageBy<T>(this IQueryable<T> query, IPagedResultRequest pagedResultRequest)
            => query.PageBy(pagedResultRequest.SkipCount, pagedResultRequest.MaxResultCount);
    }
}

namespace Volo.Abp.Application.Services
{
    /// <summary>Marks an application service: served over HTTP by the conventional API.</summary>
    public interface IApplicationService : IRemoteService { }

    /// <summary>Base of application services; framework services come from the container.</summary>
    public abstract class ApplicationService : IApplicationService, ITransientDependency, IHasServiceProvider
    {
        public IServiceProvider ServiceProvider { get; set; }
        protected Type LocalizationResource { get; set; }
        protected Type ObjectMapperContext { get; set; }

        protected T Lazy<T>() => ServiceProvider == null ? default : ServiceProvider.GetService<T>();
        protected ICurrentUser CurrentUser => Lazy<ICurrentUser>();
        protected ICurrentTenant CurrentTenant => Lazy<ICurrentTenant>();
        protected IGuidGenerator GuidGenerator => Lazy<IGuidGenerator>() ?? SimpleGuidGenerator.Instance;
        protected IClock Clock => Lazy<IClock>();
        protected IAsyncQueryableExecuter AsyncExecuter => Lazy<IAsyncQueryableExecuter>();
        protected IUnitOfWorkManager UnitOfWorkManager => Lazy<IUnitOfWorkManager>();
        protected IUnitOfWork CurrentUnitOfWork => UnitOfWorkManager?.Current;
        protected ILoggerFactory LoggerFactory => Lazy<ILoggerFactory>();
        protected ILogger Logger => LoggerFactory?.CreateLogger(GetType().FullName) ?? NullLogger.Instance;
        protected IObjectMapper ObjectMapper => ObjectMapperContext == null
            ? Lazy<IObjectMapper>()
            : (IObjectMapper)ServiceProvider.GetRequiredService(typeof(IObjectMapper<>).MakeGenericType(ObjectMapperContext));

        /// <summary>Refuses an anonymous caller for a named policy; any signed-in caller passes.</summary>
        protected virtual Task CheckPolicyAsync(string policyName)
        {
            // ABP instead runs the named policy through its authorization service, so a signed-in
            // caller there still needs that permission granted.
            if (!string.IsNullOrEmpty(policyName) && CurrentUser?.IsAuthenticated != true)
                throw new Volo.Abp.Authorization.AbpAuthorizationException("Authorization failed: " + policyName);
            return Task.CompletedTask;
        }
    }

    /// <summary>Keyed CRUD for entities with a composite key.</summary>
    public abstract class AbstractKeyCrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput> : ApplicationService
        where TEntity : class, IEntity
    {
        protected IRepository<TEntity> Repository { get; }
        protected virtual string GetPolicyName { get; set; }
        protected virtual string GetListPolicyName { get; set; }
        protected virtual string CreatePolicyName { get; set; }
        protected virtual string UpdatePolicyName { get; set; }
        protected virtual string DeletePolicyName { get; set; }

        protected AbstractKeyCrudAppService(IRepository<TEntity> repository) { Repository = repository; }

        public virtual async Task<TEntityDto> GetAsync(TKey id)
        {
            await CheckPolicyAsync(GetPolicyName);
            var entity = await GetEntityByIdAsync(id) ?? throw new EntityNotFoundException(typeof(TEntity), id);
            return ObjectMapper.Map<TEntity, TEntityDto>(entity);
        }

        public virtual async Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input)
        {
            await CheckPolicyAsync(GetListPolicyName);
            // ABP first passes the query through an overridable CreateFilteredQueryAsync(input)
            // step, while here every entity in the repository is counted and listed.
            var query = await Repository.GetQueryableAsync();
            var total = await AsyncExecuter.CountAsync(query);
            if (input is ISortedResultRequest { Sorting: { Length: > 0 } sorting }) query = query.OrderBy(sorting);
            else query = ApplyDefaultSorting(query);
            if (input is IPagedResultRequest paged) query = query.PageBy(paged);
            else if (input is ILimitedResultRequest limited) query = query.Take(limited.MaxResultCount);
            var entities = await AsyncExecuter.ToListAsync(query);
            return new PagedResultDto<TEntityDto>(total, entities.Select(e => ObjectMapper.Map<TEntity, TEntityDto>(e)).ToList());
        }

        public virtual async Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            await CheckPolicyAsync(CreatePolicyName);
            var entity = ObjectMapper.Map<TCreateInput, TEntity>(input);
            if (entity is IMultiTenant && CurrentTenant?.Id != null)
                entity.GetType().GetProperty(nameof(IMultiTenant.TenantId))?.SetValue(entity, CurrentTenant.Id);
            await Repository.InsertAsync(entity, autoSave: true);
            return ObjectMapper.Map<TEntity, TEntityDto>(entity);
        }

        public virtual async Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            await CheckPolicyAsync(UpdatePolicyName);
            var entity = await GetEntityByIdAsync(id) ?? throw new EntityNotFoundException(typeof(TEntity), id);
            ObjectMapper.Map(input, entity);
            await Repository.UpdateAsync(entity, autoSave: true);
            return ObjectMapper.Map<TEntity, TEntityDto>(entity);
        }

        public virtual async Task DeleteAsync(TKey id)
        {
            await CheckPolicyAsync(DeletePolicyName);
            await DeleteByIdAsync(id);
        }

        protected abstract Task DeleteByIdAsync(TKey id);
        protected abstract Task<TEntity> GetEntityByIdAsync(TKey id);
        /// <summary>
        /// The order is left to the database here, while ABP sorts by CreationTime descending when
        /// the entity has that property and throws otherwise.
        /// </summary>
        protected virtual IQueryable<TEntity> ApplyDefaultSorting(IQueryable<TEntity> query) => query;
    }
}
