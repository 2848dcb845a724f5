/*
 * Basic API service for store categories; like the admin one, it only stores the injected category
 * repository and defines no methods of its own.
 */
using Microsoft.AspNetCore.Authorization;
using QuaviNia.XTime.Store.Store.Dtos;   
using Volo.Abp.Content;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Store
{
	/// <summary>
	/// 商家分类表：基础操作 API 实现
	/// </summary>
public  class StoreCategoriesAppService : StoreAppService, IStoreCategoriesAppService
{
		private readonly IStoreCategoriesRepository _repository;

		public StoreCategoriesAppService(IStoreCategoriesRepository repository)
        {
			_repository = repository;
        }
	}
}
