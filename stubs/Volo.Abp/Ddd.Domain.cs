// Stand-in for ABP's Volo.Abp.Ddd.Domain, Volo.Abp.Data, Volo.Abp.MultiTenancy.Abstractions and
// Volo.Abp.Auditing.Contracts (not served): entities, audit shapes, repositories, domain services.
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;

namespace Volo.Abp.Domain.Entities
{
    /// <summary>An entity: something with keys.</summary>
    public interface IEntity { object[] GetKeys(); }

    /// <summary>An entity with a single key.</summary>
    public interface IEntity<TKey> : IEntity { TKey Id { get; } }

    /// <summary>Marks an aggregate root.</summary>
    public interface IAggregateRoot : IEntity { }

    /// <summary>Marks an aggregate root with a single key.</summary>
    public interface IAggregateRoot<TKey> : IEntity<TKey>, IAggregateRoot { }

    /// <summary>Base of entities with a composite key.</summary>
    [Serializable]
    public abstract class Entity : IEntity
    {
        public abstract object[] GetKeys();
        public override string ToString() => $"[ENTITY: {GetType().Name}] Keys = {string.Join(", ", GetKeys())}";
    }

    /// <summary>Base of entities with a single key.</summary>
    [Serializable]
    public abstract class Entity<TKey> : Entity, IEntity<TKey>
    {
        public virtual TKey Id { get; protected set; }
        protected Entity() { }
        protected Entity(TKey id) { Id = id; }
        public override object[] GetKeys() => new object[] { Id };
    }

    /// <summary>Base of aggregate roots with a composite key.</summary>
    [Serializable]
    public abstract class AggregateRoot : Entity, IAggregateRoot, Volo.Abp.Data.IHasExtraProperties, Volo.Abp.Domain.Entities.IHasConcurrencyStamp
    {
        public virtual Volo.Abp.Data.ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();
        public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");
    }

    /// <summary>Base of aggregate roots with a single key.</summary>
    [Serializable]
    public abstract class AggregateRoot<TKey> : BasicAggregateRoot<TKey>, Volo.Abp.Data.IHasExtraProperties, IHasConcurrencyStamp
    {
        public virtual Volo.Abp.Data.ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();
        public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");
        protected AggregateRoot() { }
        protected AggregateRoot(TKey id) : base(id) { }
    }

    /// <summary>Aggregate root without extra properties.</summary>
    [Serializable]
    public abstract class BasicAggregateRoot<TKey> : Entity<TKey>, IAggregateRoot<TKey>
    {
        /// <summary>
        /// Unlike ABP, where BasicAggregateRoot collects local and distributed domain events to
        /// publish on save, this stub keeps no event lists.
        /// </summary>
        protected BasicAggregateRoot() { }
        protected BasicAggregateRoot(TKey id) : base(id) { }
    }

    /// <summary>A concurrency stamp.</summary>
    public interface IHasConcurrencyStamp { string ConcurrencyStamp { get; set; } }

    /// <summary>Thrown when an entity is not found.</summary>
    public class EntityNotFoundException : AbpException, Volo.Abp.ExceptionHandling.IHasHttpStatusCode
    {
        public Type EntityType { get; set; }
        public object Id { get; set; }
        public int HttpStatusCode => 404;
        public EntityNotFoundException() { }
        public EntityNotFoundException(string message) : base(message) { }
        public EntityNotFoundException(Type entityType, object id = null)
            : base(id == null ? $"There is no such an entity given id. Entity type: {entityType.FullName}" : $"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
        {
            EntityType = entityType;
            Id = id;
        }
    }
}

namespace Volo.Abp.Auditing
{
    /// <summary>Creation time.</summary>
    public interface IHasCreationTime { DateTime CreationTime { get; } }
    /// <summary>Creator id.</summary>
    public interface IMayHaveCreator { Guid? CreatorId { get; } }
    /// <summary>Creation audit.</summary>
    public interface ICreationAuditedObject : IHasCreationTime, IMayHaveCreator { }
    /// <summary>Modification time.</summary>
    public interface IHasModificationTime { DateTime? LastModificationTime { get; } }
    /// <summary>Modification audit.</summary>
    public interface IModificationAuditedObject : IHasModificationTime { Guid? LastModifierId { get; } }
    /// <summary>Creation and modification audit.</summary>
    public interface IAuditedObject : ICreationAuditedObject, IModificationAuditedObject { }
    /// <summary>Deletion audit.</summary>
    public interface IDeletionAuditedObject : ISoftDelete { Guid? DeleterId { get; } DateTime? DeletionTime { get; } }
    /// <summary>Full audit.</summary>
    public interface IFullAuditedObject : IAuditedObject, IDeletionAuditedObject { }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    using Volo.Abp.Auditing;

    [Serializable] public abstract class CreationAuditedEntity<TKey> : Entity<TKey>, ICreationAuditedObject
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        protected CreationAuditedEntity() { }
        protected CreationAuditedEntity(TKey id) : base(id) { }
    }
    [Serializable] public abstract class AuditedEntity<TKey> : CreationAuditedEntity<TKey>, IAuditedObject
    {
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
        protected AuditedEntity() { }
        protected AuditedEntity(TKey id) : base(id) { }
    }
    [Serializable] public abstract class FullAuditedEntity<TKey> : AuditedEntity<TKey>, IFullAuditedObject
    {
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
        protected FullAuditedEntity() { }
        protected FullAuditedEntity(TKey id) : base(id) { }
    }
    [Serializable] public abstract class CreationAuditedAggregateRoot<TKey> : AggregateRoot<TKey>, ICreationAuditedObject
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        protected CreationAuditedAggregateRoot() { }
        protected CreationAuditedAggregateRoot(TKey id) : base(id) { }
    }
    [Serializable] public abstract class AuditedAggregateRoot<TKey> : CreationAuditedAggregateRoot<TKey>, IAuditedObject
    {
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
        protected AuditedAggregateRoot() { }
        protected AuditedAggregateRoot(TKey id) : base(id) { }
    }
    [Serializable] public abstract class FullAuditedAggregateRoot<TKey> : AuditedAggregateRoot<TKey>, IFullAuditedObject
    {
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
        protected FullAuditedAggregateRoot() { }
        protected FullAuditedAggregateRoot(TKey id) : base(id) { }
    }
    [Serializable] public abstract class CreationAuditedAggregateRoot : AggregateRoot, ICreationAuditedObject
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
    }
    [Serializable] public abstract class AuditedAggregateRoot : CreationAuditedAggregateRoot, IAuditedObject
    {
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
    }
    [Serializable] public abstract class FullAuditedAggregateRoot : AuditedAggregateRoot, IFullAuditedObject
    {
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
    }
    [Serializable] public abstract class CreationAuditedEntity : Entity, ICreationAuditedObject
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
    }
    [Serializable] public abstract class FullAuditedEntity : Entity, IFullAuditedObject
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
    }
}

namespace Volo.Abp.Data
{
    /// <summary>Extra properties kept beside an entity's own (stored as JSON).</summary>
    [Serializable]
    public class ExtraPropertyDictionary : Dictionary<string, object>
    {
        public ExtraPropertyDictionary() { }
        public ExtraPropertyDictionary(IDictionary<string, object> d) : base(d) { }
    }

    /// <summary>Has extra properties.</summary>
    public interface IHasExtraProperties { ExtraPropertyDictionary ExtraProperties { get; } }

    /// <summary>Reads and writes extra properties.</summary>
    public static class HasExtraPropertiesExtensions
    {
        public static T GetProperty<T>(this IHasExtraProperties source, string name, T defaultValue = default)
        {
            if (source.ExtraProperties == null || !source.ExtraProperties.TryGetValue(name, out var value) || value == null)
                return defaultValue;
            if (value is T t) return t;
            if (value is System.Text.Json.JsonElement je) return System.Text.Json.JsonSerializer.Deserialize<T>(je.GetRawText());
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(Guid)) return (T)(object)Guid.Parse(value.ToString());
            if (type.IsEnum) return (T)Enum.Parse(type, value.ToString());
            return (T)Convert.ChangeType(value, type);
        }

        /// <summary>
        /// This stub stores the value with no check, while ABP's SetProperty by default validates
        /// it against any object extension rules set up for the property.
        /// </summary>
        public static TSource SetProperty<TSource>(this TSource source, string name, object value) where TSource : IHasExtraProperties
        {
            source.ExtraProperties[name] = value;
            return source;
        }
    }

    /// <summary>Turns a data filter (soft delete, multi-tenancy) off for a scope.</summary>
    public interface IDataFilter
    {
        IDisposable Disable<TFilter>() where TFilter : class;
        IDisposable Enable<TFilter>() where TFilter : class;
        bool IsEnabled<TFilter>() where TFilter : class;
    }

    /// <summary>Filter states kept per async flow, every filter on by default.</summary>
    public class DataFilter : IDataFilter, ISingletonDependency
    {
        private static readonly AsyncLocal<Dictionary<Type, bool>> States = new();

        public IDisposable Disable<TFilter>() where TFilter : class => Set(typeof(TFilter), false);
        public IDisposable Enable<TFilter>() where TFilter : class => Set(typeof(TFilter), true);
        public bool IsEnabled<TFilter>() where TFilter : class => IsEnabled(typeof(TFilter));

        /// <summary>
        /// Filter defaults configured through ABP's AbpDataFilterOptions are not read here: a
        /// filter is on until Disable is called for it in the current async flow. For example, a
        /// filter type never passed to Disable or Enable gives true.
        /// </summary>
        public static bool IsEnabled(Type filter) => States.Value == null || !States.Value.TryGetValue(filter, out var on) || on;

        private static IDisposable Set(Type filter, bool enabled)
        {
            var previous = States.Value;
            States.Value = new Dictionary<Type, bool>(previous ?? new Dictionary<Type, bool>()) { [filter] = enabled };
            return new DisposeAction(() => States.Value = previous);
        }
    }

    /// <summary>Connection string names.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConnectionStringNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }
}

namespace Volo.Abp.MultiTenancy
{
    /// <summary>An entity owned by a tenant.</summary>
    public interface IMultiTenant { Guid? TenantId { get; } }

    /// <summary>The tenant of the current call.</summary>
    public interface ICurrentTenant
    {
        bool IsAvailable { get; }
        Guid? Id { get; }
        string Name { get; }
        IDisposable Change(Guid? id, string name = null);
    }

    /// <summary>Tenant kept per async flow; set from the request's __tenant header by the host.</summary>
    public class CurrentTenant : ICurrentTenant, ISingletonDependency
    {
        private static readonly AsyncLocal<(Guid? Id, string Name)?> Current = new();
        public static Guid? CurrentId => Current.Value?.Id;
        public bool IsAvailable => Id.HasValue;
        public Guid? Id => Current.Value?.Id;
        public string Name => Current.Value?.Name;

        public IDisposable Change(Guid? id, string name = null)
        {
            var previous = Current.Value;
            Current.Value = (id, name);
            return new DisposeAction(() => Current.Value = previous);
        }
    }
}

namespace Volo.Abp.Domain.Repositories
{
    using Volo.Abp.Domain.Entities;

    /// <summary>Marks a repository.</summary>
    public interface IRepository { }

    /// <summary>Read access to an entity set.</summary>
    public interface IReadOnlyRepository<TEntity> : IQueryable<TEntity>, IRepository where TEntity : class, IEntity
    {
        IAsyncQueryableExecuter AsyncExecuter { get; }
        Task<IQueryable<TEntity>> GetQueryableAsync();
        Task<IQueryable<TEntity>> WithDetailsAsync();
        Task<IQueryable<TEntity>> WithDetailsAsync(params Expression<Func<TEntity, object>>[] propertySelectors);
        Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default);
        Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default);
        Task<List<TEntity>> GetPagedListAsync(int skipCount, int maxResultCount, string sorting, bool includeDetails = false, CancellationToken cancellationToken = default);
        Task<long> GetCountAsync(CancellationToken cancellationToken = default);
        Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default);
        Task<TEntity> GetAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default);
    }

    /// <summary>Read and write access to an entity set.</summary>
    public interface IBasicRepository<TEntity> : IReadOnlyRepository<TEntity> where TEntity : class, IEntity
    {
        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);
    }

    /// <summary>A repository of an entity with any key.</summary>
    public interface IRepository<TEntity> : IBasicRepository<TEntity> where TEntity : class, IEntity
    {
        Task DeleteAsync(Expression<Func<TEntity, bool>> predicate, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteDirectAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
    }

    /// <summary>A read-only repository of an entity with a single key.</summary>
    public interface IReadOnlyRepository<TEntity, TKey> : IReadOnlyRepository<TEntity> where TEntity : class, IEntity<TKey>
    {
        Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);
        Task<TEntity> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);
    }

    /// <summary>Read and write access to an entity set with a single key.</summary>
    public interface IBasicRepository<TEntity, TKey> : IBasicRepository<TEntity>, IReadOnlyRepository<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default);
        Task DeleteManyAsync(IEnumerable<TKey> ids, bool autoSave = false, CancellationToken cancellationToken = default);
    }

    /// <summary>A repository of an entity with a single key.</summary>
    public interface IRepository<TEntity, TKey> : IRepository<TEntity>, IBasicRepository<TEntity, TKey> where TEntity : class, IEntity<TKey> { }

    /// <summary>ABP's async query shortcuts on repositories.</summary>
    public static class RepositoryAsyncExtensions
    {
        public static async Task<T> FirstOrDefaultAsync<T>(this IReadOnlyRepository<T> repository, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) where T : class, IEntity
            => await repository.AsyncExecuter.FirstOrDefaultAsync((await repository.GetQueryableAsync()).Where(predicate), cancellationToken);
        public static async Task<T> FirstOrDefaultAsync<T>(this IReadOnlyRepository<T> repository, CancellationToken cancellationToken = default) where T : class, IEntity
            => await repository.AsyncExecuter.FirstOrDefaultAsync(await repository.GetQueryableAsync(), cancellationToken);
        public static async Task<T> FirstAsync<T>(this IReadOnlyRepository<T> repository, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) where T : class, IEntity
            => await repository.AsyncExecuter.FirstAsync((await repository.GetQueryableAsync()).Where(predicate), cancellationToken);
        public static async Task<int> CountAsync<T>(this IReadOnlyRepository<T> repository, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) where T : class, IEntity
            => await repository.AsyncExecuter.CountAsync((await repository.GetQueryableAsync()).Where(predicate), cancellationToken);
        public static async Task<int> CountAsync<T>(this IReadOnlyRepository<T> repository, CancellationToken cancellationToken = default) where T : class, IEntity
            => await repository.AsyncExecuter.CountAsync(await repository.GetQueryableAsync(), cancellationToken);
        public static async Task<bool> AnyAsync<T>(this IReadOnlyRepository<T> repository, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) where T : class, IEntity
            => await repository.AsyncExecuter.AnyAsync((await repository.GetQueryableAsync()).Where(predicate), cancellationToken);
        public static async Task<List<T>> ToListAsync<T>(this IReadOnlyRepository<T> repository, CancellationToken cancellationToken = default) where T : class, IEntity
            => await repository.AsyncExecuter.ToListAsync(await repository.GetQueryableAsync(), cancellationToken);
    }
}

namespace Volo.Abp.Domain.Services
{
    using Volo.Abp.ObjectMapping;

    /// <summary>Marks a domain service.</summary>
    public interface IDomainService : ITransientDependency { }

    /// <summary>Base of domain services; framework services come from the container.</summary>
    public abstract class DomainService : IDomainService, Volo.Abp.DependencyInjection.IHasServiceProvider
    {
        public IServiceProvider ServiceProvider { get; set; }
        /// <summary>
        /// This stub resolves the service again on every access, whereas ABP's lazy service
        /// provider caches the first result. With no ServiceProvider set, CurrentTenant, Clock,
        /// AsyncExecuter and LoggerFactory are null here, and GuidGenerator and Logger fall back to
        /// their simple defaults.
        /// </summary>
        protected T Lazy<T>() => ServiceProvider == null ? default : ServiceProvider.GetService<T>();
        protected IGuidGenerator GuidGenerator => Lazy<IGuidGenerator>() ?? SimpleGuidGenerator.Instance;
        protected ICurrentTenant CurrentTenant => Lazy<ICurrentTenant>();
        protected IClock Clock => Lazy<IClock>();
        protected IAsyncQueryableExecuter AsyncExecuter => Lazy<IAsyncQueryableExecuter>();
        protected ILoggerFactory LoggerFactory => Lazy<ILoggerFactory>();
        protected ILogger Logger => LoggerFactory?.CreateLogger(GetType().FullName) ?? NullLogger.Instance;
    }
}
