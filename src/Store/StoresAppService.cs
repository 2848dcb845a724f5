using Microsoft.AspNetCore.Authorization;
using QuaviNia.BaoFu.Common.Enums;
using QuaviNia.XTime.Common;
using QuaviNia.XTime.Common.DtoComm;
using QuaviNia.XTime.Common.Extension;
using QuaviNia.XTime.Common.Permissions;
using QuaviNia.XTime.Company.Application.Contracts.Logging;
using QuaviNia.XTime.Site.Application.Contracts.Config;
using QuaviNia.XTime.Site.Application.Contracts.Login;
using QuaviNia.XTime.Site.Domain.Config;
using QuaviNia.XTime.Site.Domain.Shared.Config;
using QuaviNia.XTime.Store.Application.Contracts.Apply;
using QuaviNia.XTime.Store.Application.Contracts.Device;
using QuaviNia.XTime.Store.Application.Contracts.Event;
using QuaviNia.XTime.Store.Application.Contracts.File;
using QuaviNia.XTime.Store.Application.Contracts.Finance;
using QuaviNia.XTime.Store.Application.Contracts.Goods;
using QuaviNia.XTime.Store.Application.Contracts.Member;
using QuaviNia.XTime.Store.Application.Contracts.Order;
using QuaviNia.XTime.Store.Application.Contracts.Projects;
using QuaviNia.XTime.Store.Application.Contracts.Rbac;
using QuaviNia.XTime.Store.Application.Contracts.Store;
using QuaviNia.XTime.Store.Application.Contracts.Users;
using QuaviNia.XTime.Store.Domain;
using QuaviNia.XTime.Store.Domain.Device.DomainEvent;
using QuaviNia.XTime.Store.Domain.File;
using QuaviNia.XTime.Store.Domain.Goods;
using QuaviNia.XTime.Store.Domain.Member;
using QuaviNia.XTime.Store.Domain.Order;
using QuaviNia.XTime.Store.Domain.Rbac;
using QuaviNia.XTime.Store.Domain.Shared.Order;
using QuaviNia.XTime.Store.Domain.Shared.Users;
using QuaviNia.XTime.Store.Domain.Users;
using QuaviNia.XTime.Store.Domains.Store;
using Volo.Abp.Domain.Entities;
using System.Linq.Expressions;

namespace QuaviNia.XTime.Store.Store
{
    /// <summary>
    /// Application service that holds only the shop repository it is given. Everything else it
    /// inherits from StoreAppService, and no members of its own are declared here.
    /// </summary>
    public class StoresAppService : StoreAppService, IStoresAppService
    {
        /// <summary>
        /// Set once by the constructor and never reassigned, so every call on this instance uses
        /// the same repository the container supplied.
        /// </summary>
        private readonly IStoresRepository _repository;
        /// <summary>
        /// The repository comes in through constructor injection. The constructor does not check
        /// for null, so a null argument is stored as is.
        /// </summary>
        public StoresAppService(IStoresRepository repository)
        {
            this._repository = repository;
        }
    }
}
