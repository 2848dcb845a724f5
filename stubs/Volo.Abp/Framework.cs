// Stand-in for the ABP packages beyond Volo.Abp.Core that the files use (not served): exceptions,
// GUIDs, clock, async LINQ, current user, unit of work, object mapping, caching, and their modules.
using System.Linq.Expressions;
using System.Security.Claims;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ExceptionHandling;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Authorization
{
    /// <summary>Authorization failed: 401 for an anonymous caller.</summary>
    public class AbpAuthorizationException : AbpException, IHasErrorCode
    {
        public string Code { get; set; }
        public AbpAuthorizationException(string message = null, string code = null) : base(message) { Code = code; }
    }
}

namespace Volo.Abp.DependencyInjection
{
    /// <summary>Stand-in detail: services built by the container get it, as ABP's property injection would give them.</summary>
    public interface IHasServiceProvider { IServiceProvider ServiceProvider { get; set; } }

    /// <summary>Registers application and domain services so that each instance gets the container.</summary>
    public class ServiceProviderInjectingRegistrar : DefaultConventionalRegistrar
    {
        public override void AddType(IServiceCollection services, Type type)
        {
            if (!typeof(IHasServiceProvider).IsAssignableFrom(type) || type.IsAbstract || !type.IsClass || IsConventionalRegistrationDisabled(type))
                return;
            var lifeTime = GetLifeTimeOrNull(type, null) ?? ServiceLifetime.Transient;
            var factory = ActivatorUtilities.CreateFactory(type, Type.EmptyTypes);
            foreach (var exposed in ExposedServiceExplorer.GetExposedServices(type).Distinct())
            {
                services.RemoveAll(exposed);
                services.Add(new ServiceDescriptor(exposed, sp =>
                {
                    var instance = (IHasServiceProvider)factory(sp, null);
                    instance.ServiceProvider = sp;
                    return instance;
                }, lifeTime));
            }
        }
    }
}

namespace Volo.Abp.Guids
{
    /// <summary>Makes GUIDs.</summary>
    public interface IGuidGenerator { Guid Create(); }

    /// <summary>Sequential-enough GUIDs for the stand-in.</summary>
    public class SimpleGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        public static SimpleGuidGenerator Instance { get; } = new();
        /// <summary>
        /// Gives time-ordered version 7 GUIDs, whereas ABP's SimpleGuidGenerator returns random
        /// ones from Guid.NewGuid.
        /// </summary>
        public Guid Create() => Guid.CreateVersion7();
    }
}

namespace Volo.Abp.Timing
{
    /// <summary>The clock.</summary>
    public interface IClock { DateTime Now { get; } DateTime Normalize(DateTime dateTime); }

    /// <summary>Local time.</summary>
    public class Clock : IClock, ISingletonDependency
    {
        /// <summary>
        /// There are no clock options here. Now is always local time and Normalize returns its
        /// input unchanged. That matches ABP's Clock only under its default unspecified kind; when
        /// ABP's kind is set to UTC, it returns UtcNow and converts values.
        /// </summary>
        public DateTime Now => DateTime.Now;
        public DateTime Normalize(DateTime dateTime) => dateTime;
    }
}

namespace Volo.Abp.Linq
{
    /// <summary>Runs queries asynchronously where the provider can.</summary>
    public interface IAsyncQueryableExecuter
    {
        Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default);
        Task<T> FirstAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<int> CountAsync<T>(IQueryable<T> queryable, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default);
        Task<long> LongCountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<bool> AnyAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<bool> AnyAsync<T>(IQueryable<T> queryable, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default);
        Task<T> SingleOrDefaultAsync<T>(IQueryable<T> queryable, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default);
        Task<T[]> ToArrayAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
        Task<decimal> SumAsync(IQueryable<decimal> queryable, CancellationToken cancellationToken = default);
        Task<int> SumAsync(IQueryable<int> queryable, CancellationToken cancellationToken = default);
    }

    /// <summary>EF Core's async operators for EF queries, LINQ's own for the rest.</summary>
    public class AsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        private static bool IsEf<T>(IQueryable<T> q) => q.Provider is Microsoft.EntityFrameworkCore.Query.IAsyncQueryProvider;
        public Task<List<T>> ToListAsync<T>(IQueryable<T> q, CancellationToken ct = default) => IsEf(q) ? q.ToListAsync(ct) : Task.FromResult(q.ToList());
        public Task<T> FirstOrDefaultAsync<T>(IQueryable<T> q, CancellationToken ct = default) => IsEf(q) ? q.FirstOrDefaultAsync(ct) : Task.FromResult(q.FirstOrDefault());
        public Task<T> FirstOrDefaultAsync<T>(IQueryable<T> q, Expression<Func<T, bool>> p, CancellationToken ct = default) => FirstOrDefaultAsync(q.Where(p), ct);
        public Task<T> FirstAsync<T>(IQueryable<T> q, CancellationToken ct = default) => IsEf(q) ? q.FirstAsync(ct) : Task.FromResult(q.First());
        public Task<int> CountAsync<T>(IQueryable<T> q, CancellationToken ct = default) => IsEf(q) ? q.CountAsync(ct) : Task.FromResult(q.Count());
        public Task<int> CountAsync<T>(IQueryable<T> q, Expression<Func<T, bool>> p, CancellationToken ct = default) => CountAsync(q.Where(p), ct);
        public Task<long> LongCountAsync<T>(IQueryable<T> q, CancellationToken ct = default) => IsEf(q) ? q.LongCountAsync(ct) : Task.FromResult(q.LongCount());
        public Task<bool> AnyAsync<T>(IQueryable<T> q, CancellationToken ct = default) => IsEf(q) ? q.AnyAsync(ct) : Task.FromResult(q.Any());
        public Task<bool> AnyAsync<T>(IQueryable<T> q, Expression<Func<T, bool>> p, CancellationToken ct = default) => AnyAsync(q.Where(p), ct);
        public Task<T> SingleOrDefaultAsync<T>(IQueryable<T> q, Expression<Func<T, bool>> p, CancellationToken ct = default) => IsEf(q) ? q.SingleOrDefaultAsync(p, ct) : Task.FromResult(q.SingleOrDefault(p));
        public Task<T[]> ToArrayAsync<T>(IQueryable<T> q, CancellationToken ct = default) => IsEf(q) ? q.ToArrayAsync(ct) : Task.FromResult(q.ToArray());
        public Task<decimal> SumAsync(IQueryable<decimal> q, CancellationToken ct = default) => IsEf(q) ? q.SumAsync(ct) : Task.FromResult(q.Sum());
        public Task<int> SumAsync(IQueryable<int> q, CancellationToken ct = default) => IsEf(q) ? q.SumAsync(ct) : Task.FromResult(q.Sum());
    }
}

namespace Volo.Abp.Security.Claims
{
    /// <summary>Claim type names.</summary>
    public static class AbpClaimTypes
    {
        public static string UserId { get; set; } = ClaimTypes.NameIdentifier;
        public static string UserName { get; set; } = ClaimTypes.Name;
        public static string PhoneNumber { get; set; } = "phone_number";
        public static string Role { get; set; } = ClaimTypes.Role;
        public static string TenantId { get; set; } = "tenantid";
    }

    /// <summary>The principal of the current call.</summary>
    public interface ICurrentPrincipalAccessor { ClaimsPrincipal Principal { get; } }

    /// <summary>Reads the principal from the HTTP context.</summary>
    public class HttpContextCurrentPrincipalAccessor(IHttpContextAccessor accessor) : ICurrentPrincipalAccessor, ISingletonDependency
    {
        public ClaimsPrincipal Principal => accessor.HttpContext?.User ?? Thread.CurrentPrincipal as ClaimsPrincipal;
    }
}

namespace Volo.Abp.Users
{
    using Volo.Abp.Security.Claims;

    /// <summary>The signed-in user of the current call.</summary>
    public interface ICurrentUser
    {
        bool IsAuthenticated { get; }
        Guid? Id { get; }
        string UserName { get; }
        string PhoneNumber { get; }
        Guid? TenantId { get; }
        string[] Roles { get; }
        bool IsInRole(string roleName);
    }

    /// <summary>The user read from the call's claims.</summary>
    public class CurrentUser(ICurrentPrincipalAccessor principalAccessor) : ICurrentUser, ITransientDependency
    {
        private string Find(string type) => principalAccessor.Principal?.FindFirst(type)?.Value;
        public bool IsAuthenticated => Id.HasValue;
        public Guid? Id => Guid.TryParse(Find(AbpClaimTypes.UserId), out var id) ? id : null;
        public string UserName => Find(AbpClaimTypes.UserName);
        public string PhoneNumber => Find(AbpClaimTypes.PhoneNumber);
        public Guid? TenantId => Guid.TryParse(Find(AbpClaimTypes.TenantId), out var id) ? id : null;
        public string[] Roles => principalAccessor.Principal?.FindAll(AbpClaimTypes.Role).Select(c => c.Value).ToArray() ?? Array.Empty<string>();
        public bool IsInRole(string roleName) => Roles.Contains(roleName);
    }

    /// <summary>ABP's shortcuts on the current user.</summary>
    public static class CurrentUserExtensions
    {
        public static Guid GetId(this ICurrentUser currentUser) => currentUser.Id ?? throw new Volo.Abp.Authorization.AbpAuthorizationException("The current user is not signed in.");
    }
}

namespace Volo.Abp.Uow
{
    /// <summary>Options of a unit of work.</summary>
    public class AbpUnitOfWorkOptions
    {
        public bool IsTransactional { get; set; }
        public System.Data.IsolationLevel? IsolationLevel { get; set; }
        public int? Timeout { get; set; }
    }

    /// <summary>Marks a method or class as one unit of work (each HTTP call already is one).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface)]
    public class UnitOfWorkAttribute : Attribute
    {
        public bool? IsTransactional { get; set; }
        public bool IsDisabled { get; set; }
        public UnitOfWorkAttribute() { }
        public UnitOfWorkAttribute(bool isTransactional) { IsTransactional = isTransactional; }
    }

    /// <summary>A database context that a unit of work saves.</summary>
    public interface ISavableDatabase { Task SaveChangesAsync(CancellationToken cancellationToken = default); }

    /// <summary>A unit of work: saves what the call changed.</summary>
    public interface IUnitOfWork : IDisposable
    {
        Guid Id { get; }
        Task SaveChangesAsync(CancellationToken cancellationToken = default);
        Task CompleteAsync(CancellationToken cancellationToken = default);
        Task RollbackAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>Begins units of work and gives the current one.</summary>
    public interface IUnitOfWorkManager
    {
        IUnitOfWork Current { get; }
        IUnitOfWork Begin(AbpUnitOfWorkOptions options, bool requiresNew = false);
        IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false, System.Data.IsolationLevel? isolationLevel = null, int? timeout = null);
    }

    /// <summary>The call's unit of work over the scope's databases.</summary>
    public class UnitOfWork(IServiceProvider serviceProvider) : IUnitOfWork, IScopedDependency
    {
        public Guid Id { get; } = Guid.NewGuid();

        public async Task SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            foreach (var database in serviceProvider.GetServices<ISavableDatabase>())
                await database.SaveChangesAsync(cancellationToken);
        }

        public Task CompleteAsync(CancellationToken cancellationToken = default) => SaveChangesAsync(cancellationToken);
        /// <summary>
        /// Rollback does nothing and Dispose releases nothing, so changes already saved stay saved.
        /// ABP's unit of work rolls back its database transactions.
        /// </summary>
        public Task RollbackAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public void Dispose() { }
    }

    /// <summary>ABP's unit-of-work manager class; here every unit begun is the call's unit of work.</summary>
    public class UnitOfWorkManager(UnitOfWork unitOfWork) : IUnitOfWorkManager
    {
        public IUnitOfWork Current => unitOfWork;
        /// <summary>
        /// Options and requiresNew are ignored, and every call returns the one scoped unit. ABP's
        /// manager starts a new or child unit with the given transaction settings.
        /// </summary>
        public IUnitOfWork Begin(AbpUnitOfWorkOptions options, bool requiresNew = false) => unitOfWork;
        public IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false, System.Data.IsolationLevel? isolationLevel = null, int? timeout = null) => unitOfWork;
    }
}

namespace Volo.Abp.ObjectMapping
{
    /// <summary>Maps objects.</summary>
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
    }

    /// <summary>The mapper of one module's context.</summary>
    public interface IObjectMapper<TContext> : IObjectMapper { }
}

namespace Volo.Abp.AutoMapper
{
    using Volo.Abp.ObjectMapping;

    /// <summary>Profiles to load into AutoMapper.</summary>
    public class AbpAutoMapperOptions
    {
        public List<Action<IMapperConfigurationExpression>> Configurators { get; } = new();
        public HashSet<Type> ValidatingProfiles { get; } = new();

        public void AddMaps<TModule>(bool validate = false)
        {
            var assembly = typeof(TModule).Assembly;
            Configurators.Add(c => c.AddMaps(assembly));
            if (validate) foreach (var p in assembly.GetTypes().Where(t => typeof(Profile).IsAssignableFrom(t))) ValidatingProfiles.Add(p);
        }

        public void AddProfile<TProfile>(bool validate = false) where TProfile : Profile, new()
        {
            Configurators.Add(c => c.AddProfile<TProfile>());
            if (validate) ValidatingProfiles.Add(typeof(TProfile));
        }
    }

    /// <summary>One AutoMapper for all loaded profiles.</summary>
    public class AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options, IServiceProvider serviceProvider) : IObjectMapper
    {
        /// <summary>
        /// The static cache means the first container to read Mapper fixes the profiles for the
        /// whole process, whereas ABP builds one mapper per service provider. ValidatingProfiles is
        /// never checked here, while ABP asserts that those profiles' configuration is valid.
        /// </summary>
        private static IMapper _mapper;
        private static readonly object Sync = new();

        public IMapper Mapper
        {
            get
            {
                lock (Sync)
                {
                    if (_mapper == null)
                    {
                        var config = new MapperConfiguration(c =>
                        {
                            c.ConstructServicesUsing(serviceProvider.GetService);
                            foreach (var configure in options.Value.Configurators) configure(c);
                        });
                        _mapper = config.CreateMapper();
                    }
                    return _mapper;
                }
            }
        }

        public TDestination Map<TSource, TDestination>(TSource source) => source == null ? default : Mapper.Map<TSource, TDestination>(source);
        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) => Mapper.Map(source, destination);
    }

    /// <summary>The mapper for a module's context.</summary>
    public class AutoMapperObjectMapper<TContext>(IOptions<AbpAutoMapperOptions> options, IServiceProvider serviceProvider)
        : AutoMapperObjectMapper(options, serviceProvider), IObjectMapper<TContext> { }

    /// <summary>Registers AutoMapper as the object mapper.</summary>
    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper(this IServiceCollection services)
            => services.Replace(ServiceDescriptor.Transient<IObjectMapper, AutoMapperObjectMapper>());
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
            => services.Replace(ServiceDescriptor.Transient<IObjectMapper<TContext>, AutoMapperObjectMapper<TContext>>());
    }

    /// <summary>ABP's AutoMapper module.</summary>
    public class AbpAutoMapperModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context) => context.Services.AddAutoMapperObjectMapper();
    }
}

namespace Volo.Abp.Caching
{
    /// <summary>A typed distributed cache; keys are prefixed with the item type and tenant, as ABP does.</summary>
    public interface IDistributedCache<TCacheItem> where TCacheItem : class
    {
        Task<TCacheItem> GetAsync(string key, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default);
        Task SetAsync(string key, TCacheItem value, DistributedCacheEntryOptions options = null, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default);
        Task RemoveAsync(string key, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default);
    }

    /// <summary>Hands on to the framework's distributed cache.</summary>
    public class DistributedCache<TCacheItem>(IDistributedCache cache, ICurrentTenant currentTenant) : IDistributedCache<TCacheItem> where TCacheItem : class
    {
        private string Normalize(string key)
            => $"c:{typeof(TCacheItem).FullName},{(currentTenant.Id.HasValue ? "t:" + currentTenant.Id + "," : "")}k:{key}";

        public async Task<TCacheItem> GetAsync(string key, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default)
        {
            var json = await cache.GetStringAsync(Normalize(key), token);
            return json == null ? null : JsonConvert.DeserializeObject<TCacheItem>(json);
        }

        /// <summary>
        /// hideErrors and considerUow are ignored, so cache errors reach the caller and writes
        /// happen at once. ABP by default logs and hides cache errors and can defer writes until
        /// the unit of work completes. A null options value here gives an entry with no expiry
        /// instead of ABP's global entry options.
        /// </summary>
        public Task SetAsync(string key, TCacheItem value, DistributedCacheEntryOptions options = null, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default)
            => cache.SetStringAsync(Normalize(key), JsonConvert.SerializeObject(value), options ?? new DistributedCacheEntryOptions(), token);

        public Task RemoveAsync(string key, bool? hideErrors = null, bool considerUow = false, CancellationToken token = default)
            => cache.RemoveAsync(Normalize(key), token);
    }
}

namespace Volo.Abp.Application
{
    using Volo.Abp.Caching;
    using Volo.Abp.Uow;

    /// <summary>ABP's DDD application module: container wiring the stand-ins need.</summary>
    public class AbpDddApplicationModule : AbpModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
            => context.Services.AddConventionalRegistrar(new ServiceProviderInjectingRegistrar());

        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddHttpContextAccessor();
            context.Services.AddDistributedMemoryCache();
            context.Services.AddTransient(typeof(IDistributedCache<>), typeof(DistributedCache<>));
            context.Services.AddScoped<IUnitOfWork>(sp => sp.GetRequiredService<UnitOfWork>());
            context.Services.AddScoped<UnitOfWorkManager>();
            context.Services.AddScoped<IUnitOfWorkManager>(sp => sp.GetRequiredService<UnitOfWorkManager>());
        }
    }
}
