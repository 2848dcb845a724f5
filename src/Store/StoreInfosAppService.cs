/*
 * Holds a store-info repository passed in through the constructor, as an application service that
 * otherwise relies on its base class and interface.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AutoMapper;
using Volo.Abp.Data;
using Volo.Abp.ObjectMapping;

namespace QuaviNia.XTime.Store.Store
{
    public class StoreInfosAppService : StoreAppService, IStoreInfosAppService
    {
        /// <summary>
        /// Readonly, so it is assigned only in the constructor.
        /// </summary>
        private readonly IStoreInfosRepository _storeInfosRepository;
        public StoreInfosAppService(IStoreInfosRepository storeInfosRepository)
        {
            _storeInfosRepository = storeInfosRepository;
        }
    }
}
