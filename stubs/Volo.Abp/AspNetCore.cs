// Stand-in for ABP's Volo.Abp.AspNetCore.Mvc and Volo.Abp.AspNetCore.MultiTenancy (not served), and
// a plain stand-in for the sign-in service: the conventional HTTP API over the app services, the
// error answers, one unit of work per call, the tenant from the __tenant header, and a caller
// trusted from the X-User-Id header.
using System.Reflection;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Volo.Abp.ExceptionHandling;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Security.Claims;
using Volo.Abp.Uow;

namespace Volo.Abp.AspNetCore.Mvc
{
    /// <summary>Which assemblies' app services become controllers.</summary>
    public class AbpAspNetCoreMvcOptions
    {
        public ConventionalControllerSettingList ConventionalControllers { get; } = new();
    }

    /// <summary>The assemblies served by the conventional API.</summary>
    public class ConventionalControllerSettingList : List<ConventionalControllerSetting>
    {
        public void Create(Assembly assembly, Action<ConventionalControllerSetting> optionsAction = null)
        {
            var setting = new ConventionalControllerSetting { Assembly = assembly };
            optionsAction?.Invoke(setting);
            Add(setting);
        }
    }

    /// <summary>One served assembly and which of its app services it serves.</summary>
    public class ConventionalControllerSetting
    {
        public Assembly Assembly { get; set; }
        public Func<Type, bool> TypePredicate { get; set; } = _ => true;
    }

    /// <summary>ABP's MVC module: controllers, errors, units of work, tenant and caller.</summary>
    public class AbpAspNetCoreMvcModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            var services = context.Services;
            services.AddAuthentication(HeaderAuthenticationHandler.SchemeName)
                .AddScheme<AuthenticationSchemeOptions, HeaderAuthenticationHandler>(HeaderAuthenticationHandler.SchemeName, null);
            // Any signed-in caller passes [Authorize] and every named policy.
            services.AddAuthorization();
            services.AddSingleton<IAuthorizationPolicyProvider, AnySignedInPolicyProvider>();
            var mvc = services.AddControllers(o =>
            {
                o.Conventions.Add(new ConventionalRouteConvention());
                o.Filters.Add<AbpExceptionFilter>();
                o.Filters.Add<UnitOfWorkFilter>();
            }).AddJsonOptions(o => o.JsonSerializerOptions.Converters.Add(new StringToEnumConverterFactory()));
        }

        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            // The served assemblies are named by the modules (PreConfigure), and the controller
            // registrations come after every module's own.
            var settings = context.Services.ExecutePreConfiguredActions<AbpAspNetCoreMvcOptions>().ConventionalControllers;
            context.Services.AddObjectAccessor<IApplicationBuilder>();
            context.Services.AddMvcCore().ConfigureApplicationPartManager(m =>
            {
                m.FeatureProviders.Add(new AppServiceControllerFeatureProvider(settings));
                foreach (var assembly in settings.Select(x => x.Assembly).Distinct())
                    if (!m.ApplicationParts.OfType<AssemblyPart>().Any(p => p.Assembly == assembly))
                        m.ApplicationParts.Add(new AssemblyPart(assembly));
            }).AddControllersAsServices();
        }
    }

    /// <summary>Makes every public app service class of the served assemblies a controller.</summary>
    public class AppServiceControllerFeatureProvider(List<ConventionalControllerSetting> settings) : ControllerFeatureProvider
    {
        /// <summary>
        /// The type's RemoteService attribute is not consulted here, while ABP leaves out a service
        /// marked [RemoteService(false)].
        /// </summary>
        protected override bool IsController(TypeInfo typeInfo)
            => settings.Any(s => s.Assembly == typeInfo.Assembly && s.TypePredicate(typeInfo)) && typeof(IApplicationService).IsAssignableFrom(typeInfo)
               && typeInfo.IsClass && !typeInfo.IsAbstract && typeInfo.IsPublic && !typeInfo.ContainsGenericParameters;
    }

    /// <summary>ABP's routes and verbs: /api/app/{service}/{id?}/{action}, verb from the method name.</summary>
    public class ConventionalRouteConvention : IApplicationModelConvention
    {
        private static readonly string[] Postfixes = { "AppService", "ApplicationService", "Service" };
        private static readonly (string Verb, string[] Prefixes)[] Verbs =
        {
            ("GET", new[] { "GetList", "GetAll", "Get", "Select" }),
            ("PUT", new[] { "Update", "Put" }),
            ("DELETE", new[] { "Delete", "Remove" }),
            ("POST", new[] { "Create", "Add", "Insert", "Post" }),
        };

        public void Apply(ApplicationModel application)
        {
            foreach (var controller in application.Controllers.Where(c => typeof(IApplicationService).IsAssignableFrom(c.ControllerType)))
            {
                var name = controller.ControllerType.Name;
                foreach (var postfix in Postfixes)
                    if (name.EndsWith(postfix) && name.Length > postfix.Length) { name = name[..^postfix.Length]; break; }
                controller.ControllerName = name;
                controller.Selectors.Clear();
                foreach (var action in controller.Actions.ToList())
                {
                    if (action.ActionMethod.DeclaringType == typeof(object)) { controller.Actions.Remove(action); continue; }
                    ConfigureAction(controller, action, Kebab(name));
                }
            }
        }

        private static void ConfigureAction(ControllerModel controller, ActionModel action, string controllerRoute)
        {
            var methodName = action.ActionMethod.Name;
            if (methodName.EndsWith("Async")) methodName = methodName[..^5];
            var verb = "POST";
            var actionName = methodName;
            foreach (var (v, prefixes) in Verbs)
            {
                var prefix = prefixes.FirstOrDefault(p => methodName.StartsWith(p));
                if (prefix == null) continue;
                verb = v;
                actionName = methodName[prefix.Length..];
                break;
            }

            var template = "api/app/" + controllerRoute;
            var id = action.Parameters.FirstOrDefault(p => p.ParameterName.Equals("id", StringComparison.OrdinalIgnoreCase));
            if (id != null && IsSimple(id.ParameterType)) template += "/{" + id.ParameterName + "}";
            // A composite key gives one route part per key member.
            else if (id != null) foreach (var p in id.ParameterType.GetProperties()) template += "/{" + char.ToLowerInvariant(p.Name[0]) + p.Name[1..] + "}";
            if (actionName.Length > 0) template += "/" + Kebab(actionName);
            // An explicit verb attribute on the method wins (its route, if it names one, is kept below).
            var explicitVerb = action.Attributes.OfType<Microsoft.AspNetCore.Mvc.Routing.HttpMethodAttribute>().FirstOrDefault();
            if (explicitVerb != null) verb = explicitVerb.HttpMethods.First();

            // ABP keeps a route given explicitly ([Route], [HttpPost("...")]); its {names} bind from the path.
            var explicitRoute = action.Selectors.FirstOrDefault(s => s.AttributeRouteModel?.Template != null)?.AttributeRouteModel.Template;
            if (explicitRoute != null)
                id = action.Parameters.FirstOrDefault(p => explicitRoute.Contains("{" + p.ParameterName + "}", StringComparison.OrdinalIgnoreCase));
            else
            {
                action.Selectors.Clear();
                var selector = new SelectorModel { AttributeRouteModel = new AttributeRouteModel { Template = template } };
                selector.ActionConstraints.Add(new Microsoft.AspNetCore.Mvc.ActionConstraints.HttpMethodActionConstraint(new[] { verb }));
                selector.EndpointMetadata.Add(new Microsoft.AspNetCore.Routing.HttpMethodMetadata(new[] { verb }));
                action.Selectors.Add(selector);
            }
            // ABP names each action by its route so overloads stay apart.
            action.ActionName = methodName + "_" + action.Parameters.Count;

            var bodyTaken = false;
            foreach (var parameter in action.Parameters)
            {
                if (parameter.BindingInfo?.BindingSource != null) continue;
                var type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
                if (id == parameter)
                    parameter.BindingInfo = new BindingInfo { BindingSource = BindingSource.Path };
                else if (typeof(IFormFile).IsAssignableFrom(type) || HasFormFile(type))
                    parameter.BindingInfo = new BindingInfo { BindingSource = BindingSource.Form };
                else if (IsSimple(type) || (verb is "GET" or "DELETE"))
                    parameter.BindingInfo = new BindingInfo { BindingSource = BindingSource.Query };
                else if (!bodyTaken)
                {
                    parameter.BindingInfo = new BindingInfo { BindingSource = BindingSource.Body };
                    bodyTaken = true;
                }
                else parameter.BindingInfo = new BindingInfo { BindingSource = BindingSource.Query };
            }
        }

        private static bool HasFormFile(Type type)
            => type.IsClass && type != typeof(string) && type.GetProperties().Any(p => typeof(IFormFile).IsAssignableFrom(p.PropertyType));

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid) || type == typeof(decimal)
                   || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
                   || (type.IsArray && IsSimple(type.GetElementType()!))
                   || (type.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && type.GetGenericArguments().Length == 1 && IsSimple(type.GetGenericArguments()[0]));
        }

        // ABP's own kebab case (Volo.Abp.Core), so the routes are the ones ABP gives.
        public static string Kebab(string name) => name.ToKebabCase();
    }

    /// <summary>Each call is one unit of work: saved when the action returns, dropped when it throws. Invalid input is refused first.</summary>
    public class UnitOfWorkFilter : IAsyncActionFilter
    {
        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            // ABP validates the input first: a value that does not bind answers 400.
            if (!context.ModelState.IsValid)
                throw new AbpValidationException("Your request is not valid: " + string.Join(" ", context.ModelState
                    .Where(x => x.Value.Errors.Count > 0).Select(x => $"{x.Key}: {x.Value.Errors[0].ErrorMessage}")));
            // A transaction is begun on every resolved DbContext for every call, GET included,
            // while ABP by default makes a GET request's unit of work non-transactional.
            var databases = context.HttpContext.RequestServices.GetServices<DbContext>().ToList();
            var transactions = new List<Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction>();
            foreach (var db in databases) transactions.Add(await db.Database.BeginTransactionAsync());
            var executed = await next();
            try
            {
                if (executed.Exception == null || executed.ExceptionHandled)
                {
                    await context.HttpContext.RequestServices.GetRequiredService<IUnitOfWorkManager>().Current.SaveChangesAsync();
                    foreach (var t in transactions) await t.CommitAsync();
                }
                else foreach (var t in transactions) await t.RollbackAsync();
            }
            finally
            {
                foreach (var t in transactions) await t.DisposeAsync();
            }
        }
    }

    /// <summary>Errors answer { "error": { "code", "message" } } with ABP's status codes.</summary>
    public class AbpExceptionFilter(ILogger<AbpExceptionFilter> logger) : IAsyncExceptionFilter
    {
        public Task OnExceptionAsync(ExceptionContext context)
        {
            var exception = context.Exception;
            // EF Core wraps what a query parameter throws (CurrentUser.GetId(), a rule) in its own error.
            if (exception is InvalidOperationException { InnerException: AbpAuthorizationException or IBusinessException } wrapped)
                exception = wrapped.InnerException;
            // Business and user-friendly errors answer 400 here, where ABP's default status finder
            // gives 403, and an ArgumentException answers 400 with its own message, which ABP
            // treats as an unknown error with status 500 and a generic message.
            var status = exception switch
            {
                AbpAuthorizationException => context.HttpContext.User.Identity?.IsAuthenticated == true ? 403 : 401,
                EntityNotFoundException => 404,
                IHasHttpStatusCode withStatus => withStatus.HttpStatusCode,
                IBusinessException or IUserFriendlyException or AbpValidationException or ArgumentException => 400,
                _ => 500
            };
            // As ABP, every handled error is logged with its cause: a 500 as an error, the rest as warnings.
            logger.Log(status == 500 ? LogLevel.Error : LogLevel.Warning, exception, status == 500 ? "Unhandled error" : exception.Message);
            var message = exception is IUserFriendlyException or IBusinessException or AbpAuthorizationException or EntityNotFoundException or ArgumentException or IHasHttpStatusCode or AbpValidationException
                ? exception.Message
                : "An internal error occurred during your request!";
            // The body carries only code, message and details, while ABP's error answer also has
            // data and validationErrors; a validation failure here lists its fields only inside
            // the message.
            context.Result = new ObjectResult(new { error = new { code = (exception as IHasErrorCode)?.Code, message, details = (exception as IHasErrorDetails)?.Details } }) { StatusCode = status };
            context.ExceptionHandled = true;
            return Task.CompletedTask;
        }
    }

    /// <summary>As ABP's JSON setup: an enum reads from its name or number and is written as a number.</summary>
    public class StringToEnumConverterFactory : System.Text.Json.Serialization.JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert) => typeToConvert.IsEnum;

        public override System.Text.Json.Serialization.JsonConverter CreateConverter(Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
            => (System.Text.Json.Serialization.JsonConverter)Activator.CreateInstance(typeof(StringToEnumConverter<>).MakeGenericType(typeToConvert));

        private class StringToEnumConverter<T> : System.Text.Json.Serialization.JsonConverter<T> where T : struct, Enum
        {
            public override T Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
                => reader.TokenType == System.Text.Json.JsonTokenType.String
                    ? Enum.Parse<T>(reader.GetString()!, ignoreCase: true)
                    : (T)Enum.ToObject(typeof(T), reader.GetInt64());

            public override void Write(System.Text.Json.Utf8JsonWriter writer, T value, System.Text.Json.JsonSerializerOptions options)
                => writer.WriteNumberValue(Convert.ToInt64(value));
        }
    }

    /// <summary>A request that failed validation.</summary>
    public class AbpValidationException(string message) : AbpException(message);

    /// <summary>Every policy asks only for a signed-in caller.</summary>
    public class AnySignedInPolicyProvider(IOptions<AuthorizationOptions> options) : DefaultAuthorizationPolicyProvider(options)
    {
        /// <summary>
        /// A policy that is not registered by name falls back to requiring a signed-in caller,
        /// while ABP builds a policy from the permission of that name, which passes only when the
        /// caller is granted that permission.
        /// </summary>
        public override async Task<AuthorizationPolicy> GetPolicyAsync(string policyName)
            => await base.GetPolicyAsync(policyName) ?? new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build();
    }

    /// <summary>
    /// Plain stand-in for the sign-in service: trusts X-User-Id (and X-User-Name, X-User-Phone,
    /// X-User-Roles) as the caller.
    /// </summary>
    public class HeaderAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
        : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
    {
        public const string SchemeName = "HeaderStandIn";

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            if (!Guid.TryParse(Request.Headers["X-User-Id"].ToString(), out var userId)) return Task.FromResult(AuthenticateResult.NoResult());
            var claims = new List<Claim> { new(AbpClaimTypes.UserId, userId.ToString()) };
            if (Request.Headers.TryGetValue("X-User-Name", out var name)) claims.Add(new Claim(AbpClaimTypes.UserName, name.ToString()));
            if (Request.Headers.TryGetValue("X-User-Phone", out var phone)) claims.Add(new Claim(AbpClaimTypes.PhoneNumber, phone.ToString()));
            foreach (var role in Request.Headers["X-User-Roles"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries))
                claims.Add(new Claim(AbpClaimTypes.Role, role.Trim()));
            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
        }

        protected override async Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            Response.StatusCode = 401;
            await Response.WriteAsJsonAsync(new { error = new { code = "Unauthorized", message = "Sign in first: send X-User-Id." } });
        }
    }

    /// <summary>Sets the current tenant from the __tenant header, as ABP resolves it.</summary>
    public class MultiTenancyMiddleware(RequestDelegate next)
    {
        public async Task InvokeAsync(HttpContext context, ICurrentTenant currentTenant)
        {
            var raw = context.Request.Headers["__tenant"].ToString();
            if (string.IsNullOrEmpty(raw)) raw = context.Request.Query["__tenant"].ToString();
            if (string.IsNullOrEmpty(raw)) { await next(context); return; }
            // Only a GUID from the header or the query string is read, while ABP also resolves a
            // tenant by its name and from other sources such as a cookie.
            if (!Guid.TryParse(raw, out var tenantId))
            {
                context.Response.StatusCode = 404;
                await context.Response.WriteAsJsonAsync(new { error = new { code = "Volo.AbpIo.MultiTenancy:010001", message = $"Tenant not found: {raw}" } });
                return;
            }
            // Any well-formed GUID becomes the current tenant without a lookup, while ABP checks
            // the tenant store and answers tenant-not-found when no tenant matches.
            using (currentTenant.Change(tenantId)) await next(context);
        }
    }

    /// <summary>Starts the ABP application inside the web host and wires the request pipeline.</summary>
    public static class AbpApplicationBuilderExtensions
    {
        public static async Task<IAbpApplicationWithExternalServiceProvider> AddApplicationAsync<TStartupModule>(this WebApplicationBuilder builder)
            where TStartupModule : IAbpModule
            => await builder.Services.AddApplicationAsync<TStartupModule>();

        public static async Task InitializeApplicationAsync(this IApplicationBuilder app)
        {
            app.ApplicationServices.GetRequiredService<Volo.Abp.DependencyInjection.ObjectAccessor<IApplicationBuilder>>().Value = app;
            await app.ApplicationServices.GetRequiredService<IAbpApplicationWithExternalServiceProvider>().InitializeAsync(app.ApplicationServices);
        }

        public static IApplicationBuilder GetApplicationBuilder(this ApplicationInitializationContext context)
            => context.ServiceProvider.GetRequiredService<Volo.Abp.DependencyInjection.IObjectAccessor<IApplicationBuilder>>().Value;

        public static IApplicationBuilder UseAbpStandIns(this IApplicationBuilder app)
        {
            app.UseRouting();
            app.UseAuthentication();
            app.UseMiddleware<MultiTenancyMiddleware>();
            app.UseAuthorization();
            app.UseEndpoints(e => e.MapControllers());
            return app;
        }
    }
}
