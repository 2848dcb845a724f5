// Stand-in for ABP's Volo.Abp.EntityFrameworkCore (not served): the base DbContext with the
// soft-delete and tenant filters and audit fields, and the generic EF Core repository.
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;
using Volo.Abp.Users;

namespace Volo.Abp.EntityFrameworkCore
{
    /// <summary>A DbContext with ABP's data filters and audit fields.</summary>
    public abstract class AbpDbContext<TDbContext> : DbContext, ISavableDatabase where TDbContext : DbContext
    {
        public IServiceProvider ServiceProvider { get; set; }
        protected ICurrentTenant CurrentTenant => ServiceProvider?.GetService<ICurrentTenant>();
        protected ICurrentUser CurrentUser => ServiceProvider?.GetService<ICurrentUser>();

        // Read by the query filters each time a query runs.
        public bool IsSoftDeleteFilterEnabled => DataFilter.IsEnabled(typeof(ISoftDelete));
        public bool IsMultiTenantFilterEnabled => DataFilter.IsEnabled(typeof(IMultiTenant));
        public Guid? CurrentTenantId => Volo.Abp.MultiTenancy.CurrentTenant.CurrentId;

        protected AbpDbContext(DbContextOptions<TDbContext> options) : base(options) { }

        Task ISavableDatabase.SaveChangesAsync(CancellationToken cancellationToken) => SaveChangesAsync(cancellationToken);

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            // SQLite keeps decimals as text, which neither sorts nor compares as numbers.
            configurationBuilder.Properties<decimal>().HaveConversion<double>();
            configurationBuilder.Properties<decimal?>().HaveConversion<double?>();
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
            {
                var clr = entityType.ClrType;
                if (entityType.BaseType != null || entityType.IsOwned()) continue;
                if (typeof(IHasExtraProperties).IsAssignableFrom(clr))
                    modelBuilder.Entity(clr).Property<ExtraPropertyDictionary>(nameof(IHasExtraProperties.ExtraProperties))
                        .HasConversion(new Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<ExtraPropertyDictionary, string>(
                            d => Newtonsoft.Json.JsonConvert.SerializeObject(d),
                            s => string.IsNullOrEmpty(s) ? new ExtraPropertyDictionary() : Newtonsoft.Json.JsonConvert.DeserializeObject<ExtraPropertyDictionary>(s)),
                            new Microsoft.EntityFrameworkCore.ChangeTracking.ValueComparer<ExtraPropertyDictionary>(
                                (a, b) => Newtonsoft.Json.JsonConvert.SerializeObject(a) == Newtonsoft.Json.JsonConvert.SerializeObject(b),
                                d => Newtonsoft.Json.JsonConvert.SerializeObject(d).GetHashCode(),
                                d => new ExtraPropertyDictionary(d)));
                var filter = BuildFilter(clr);
                if (filter != null) modelBuilder.Entity(clr).HasQueryFilter(filter);
            }
        }

        private LambdaExpression BuildFilter(Type clr)
        {
            var e = Expression.Parameter(clr, "e");
            Expression body = null;
            var self = Expression.Constant(this);
            if (typeof(ISoftDelete).IsAssignableFrom(clr))
            {
                var deleted = Expression.Call(typeof(EF), nameof(EF.Property), new[] { typeof(bool) }, e, Expression.Constant(nameof(ISoftDelete.IsDeleted)));
                body = Expression.OrElse(Expression.Not(Expression.Property(self, nameof(IsSoftDeleteFilterEnabled))), Expression.Not(deleted));
            }
            if (typeof(IMultiTenant).IsAssignableFrom(clr))
            {
                var tenant = Expression.Call(typeof(EF), nameof(EF.Property), new[] { typeof(Guid?) }, e, Expression.Constant(nameof(IMultiTenant.TenantId)));
                var check = Expression.OrElse(Expression.Not(Expression.Property(self, nameof(IsMultiTenantFilterEnabled))),
                    Expression.Equal(tenant, Expression.Property(self, nameof(CurrentTenantId))));
                body = body == null ? check : Expression.AndAlso(body, check);
            }
            return body == null ? null : Expression.Lambda(body, e);
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            ApplyAbpConcepts();
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            ApplyAbpConcepts();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }

        private void ApplyAbpConcepts()
        {
            var userId = CurrentUser?.Id;
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                var entity = entry.Entity;
                // Extra properties mapped to their own columns (ABP's MapEfCoreProperty: a string
                // shadow property of the same name) are written to those columns too.
                if (entry.State is EntityState.Added or EntityState.Modified && entity is IHasExtraProperties extra)
                    foreach (var column in entry.Metadata.GetProperties().Where(p => p.IsShadowProperty() && p.ClrType == typeof(string) && extra.ExtraProperties.ContainsKey(p.Name)))
                        entry.Property(column.Name).CurrentValue = extra.ExtraProperties[column.Name]?.ToString();
                switch (entry.State)
                {
                    case EntityState.Added:
                        if (entity is IMultiTenant { TenantId: null } && CurrentTenantId != null) TrySet(entry, nameof(IMultiTenant.TenantId), CurrentTenantId);
                        if (entity is IHasCreationTime { CreationTime: var created } && created == default) TrySet(entry, nameof(IHasCreationTime.CreationTime), DateTime.Now);
                        if (entity is IMayHaveCreator { CreatorId: null } && userId != null) TrySet(entry, nameof(IMayHaveCreator.CreatorId), userId);
                        break;
                    case EntityState.Modified:
                        if (entity is IHasModificationTime) TrySet(entry, nameof(IHasModificationTime.LastModificationTime), DateTime.Now);
                        if (entity is IModificationAuditedObject) TrySet(entry, nameof(IModificationAuditedObject.LastModifierId), userId);
                        if (entity is IHasConcurrencyStamp stamp) stamp.ConcurrencyStamp = Guid.NewGuid().ToString("N");
                        break;
                    case EntityState.Deleted when entity is ISoftDelete:
                        entry.Reload();
                        entry.State = EntityState.Modified;
                        TrySet(entry, nameof(ISoftDelete.IsDeleted), true);
                        if (entity is IDeletionAuditedObject)
                        {
                            TrySet(entry, nameof(IDeletionAuditedObject.DeletionTime), DateTime.Now);
                            TrySet(entry, nameof(IDeletionAuditedObject.DeleterId), userId);
                        }
                        break;
                }
            }
        }

        private static void TrySet(Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry, string name, object value)
        {
            var property = entry.Metadata.FindProperty(name);
            if (property != null) entry.Property(name).CurrentValue = value;
        }
    }

    /// <summary>ABP's EF Core module.</summary>
    public class AbpEntityFrameworkCoreModule : AbpModule { }

    /// <summary>Registers a DbContext the ABP way.</summary>
    public static class AbpEfCoreServiceCollectionExtensions
    {
        /// <summary>
        /// Unlike ABP's AddAbpDbContext, which takes registration options that can add default
        /// repositories for the context's entities, this stub registers only the context itself and
        /// the two aliases that resolve to it.
        /// </summary>
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
            where TDbContext : AbpDbContext<TDbContext>
        {
            services.AddDbContext<TDbContext>(optionsAction);
            services.AddScoped<ISavableDatabase>(sp => sp.GetRequiredService<TDbContext>());
            services.AddScoped<DbContext>(sp => sp.GetRequiredService<TDbContext>());
            return services;
        }
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    using Volo.Abp.EntityFrameworkCore;

    /// <summary>A repository over one DbSet.</summary>
    public class EfCoreRepository<TDbContext, TEntity> : IRepository<TEntity>, ITransientDependency
        where TDbContext : AbpDbContext<TDbContext>
        where TEntity : class, IEntity
    {
        protected TDbContext DbContext { get; }
        public IAsyncQueryableExecuter AsyncExecuter { get; }

        public EfCoreRepository(TDbContext dbContext, IServiceProvider serviceProvider)
        {
            DbContext = dbContext;
            dbContext.ServiceProvider ??= serviceProvider;
            AsyncExecuter = serviceProvider.GetRequiredService<IAsyncQueryableExecuter>();
        }

        protected DbSet<TEntity> DbSet => DbContext.Set<TEntity>();
        public Task<TDbContext> GetDbContextAsync() => Task.FromResult(DbContext);
        public Task<DbSet<TEntity>> GetDbSetAsync() => Task.FromResult(DbSet);

        public virtual Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult<IQueryable<TEntity>>(DbSet);
        public virtual Task<IQueryable<TEntity>> WithDetailsAsync() => GetQueryableAsync();
        public virtual async Task<IQueryable<TEntity>> WithDetailsAsync(params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            var query = await GetQueryableAsync();
            foreach (var selector in propertySelectors) query = query.Include(selector);
            return query;
        }

        /// <summary>
        /// This stub ignores includeDetails and always queries the bare DbSet, while ABP goes
        /// through WithDetailsAsync when it is true. The same holds for GetPagedListAsync, both
        /// FindAsync overloads and the GetAsync overloads that call them.
        /// </summary>
        public Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default) => DbSet.ToListAsync(cancellationToken);
        public Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default)
            => DbSet.Where(predicate).ToListAsync(cancellationToken);
        public Task<List<TEntity>> GetPagedListAsync(int skipCount, int maxResultCount, string sorting, bool includeDetails = false, CancellationToken cancellationToken = default)
        {
            IQueryable<TEntity> query = DbSet;
            if (!string.IsNullOrWhiteSpace(sorting)) query = System.Linq.Dynamic.Core.DynamicQueryableExtensions.OrderBy(query, sorting);
            return query.Skip(skipCount).Take(maxResultCount).ToListAsync(cancellationToken);
        }
        public async Task<long> GetCountAsync(CancellationToken cancellationToken = default) => await DbSet.LongCountAsync(cancellationToken);
        public Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default)
            => DbSet.Where(predicate).SingleOrDefaultAsync(cancellationToken);
        public async Task<TEntity> GetAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default)
            => await FindAsync(predicate, includeDetails, cancellationToken) ?? throw new EntityNotFoundException(typeof(TEntity));

        /// <summary>
        /// Unlike ABP's InsertAsync, which gives an entity with an empty Guid key a new id from the
        /// Guid generator before adding it, this stub adds the entity with its key as given.
        /// </summary>
        public async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var saved = (await DbSet.AddAsync(entity, cancellationToken)).Entity;
            if (autoSave) await DbContext.SaveChangesAsync(cancellationToken);
            return saved;
        }
        public async Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            await DbSet.AddRangeAsync(entities, cancellationToken);
            if (autoSave) await DbContext.SaveChangesAsync(cancellationToken);
        }
        public async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            if (DbContext.Entry(entity).State == EntityState.Detached) DbSet.Update(entity);
            if (autoSave) await DbContext.SaveChangesAsync(cancellationToken);
            return entity;
        }
        public async Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            foreach (var entity in entities) await UpdateAsync(entity, false, cancellationToken);
            if (autoSave) await DbContext.SaveChangesAsync(cancellationToken);
        }
        public async Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            Attach(entity);
            DbSet.Remove(entity);
            if (autoSave) await DbContext.SaveChangesAsync(cancellationToken);
        }
        public async Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            foreach (var entity in entities.ToList()) { Attach(entity); DbSet.Remove(entity); }
            if (autoSave) await DbContext.SaveChangesAsync(cancellationToken);
        }
        public async Task DeleteAsync(Expression<Func<TEntity, bool>> predicate, bool autoSave = false, CancellationToken cancellationToken = default)
            => await DeleteManyAsync(await DbSet.Where(predicate).ToListAsync(cancellationToken), autoSave, cancellationToken);
        public async Task DeleteDirectAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
            => await DbSet.Where(predicate).ExecuteDeleteAsync(cancellationToken);

        // Rows read with AsNoTracking come back detached; the tracked copy, if any, is the one removed.
        private void Attach(TEntity entity)
        {
            if (DbContext.Entry(entity).State != EntityState.Detached) return;
            var keys = DbContext.Model.FindEntityType(typeof(TEntity))!.FindPrimaryKey()!.Properties;
            var tracked = DbContext.ChangeTracker.Entries<TEntity>().FirstOrDefault(e => keys.All(k => Equals(e.Property(k.Name).CurrentValue, DbContext.Entry(entity).Property(k.Name).CurrentValue)));
            if (tracked != null) tracked.State = EntityState.Detached;
            DbSet.Attach(entity);
        }

        // Obsolete IQueryable face of ABP repositories.
        private IQueryable<TEntity> Queryable => DbSet;
        public Type ElementType => Queryable.ElementType;
        public Expression Expression => Queryable.Expression;
        public IQueryProvider Provider => Queryable.Provider;
        public IEnumerator<TEntity> GetEnumerator() => Queryable.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A repository of an entity with a single key.</summary>
    public class EfCoreRepository<TDbContext, TEntity, TKey> : EfCoreRepository<TDbContext, TEntity>, IRepository<TEntity, TKey>
        where TDbContext : AbpDbContext<TDbContext>
        where TEntity : class, IEntity<TKey>
    {
        public EfCoreRepository(TDbContext dbContext, IServiceProvider serviceProvider) : base(dbContext, serviceProvider) { }

        public async Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
            => await FindAsync(id, includeDetails, cancellationToken) ?? throw new EntityNotFoundException(typeof(TEntity), id);
        public Task<TEntity> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
            => DbSet.FirstOrDefaultAsync(e => e.Id.Equals(id), cancellationToken);
        public async Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var entity = await FindAsync(id, false, cancellationToken);
            if (entity != null) await DeleteAsync(entity, autoSave, cancellationToken);
        }
        public async Task DeleteManyAsync(IEnumerable<TKey> ids, bool autoSave = false, CancellationToken cancellationToken = default)
            => await DeleteManyAsync(await DbSet.Where(e => ids.Contains(e.Id)).ToListAsync(cancellationToken), autoSave, cancellationToken);
    }
}
