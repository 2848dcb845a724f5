/*
 * Admin API service for store categories; it receives the store category repository through its
 * constructor and keeps it, defining no methods of its own.
 */
using Microsoft.AspNetCore.Authorization;
using QuaviNia.XTime.Store.Store.Dtos;   
using Volo.Abp.Content;
using QuaviNia.XTime.Store.Store;

namespace QuaviNia.XTime.Store.Store
{
	/// <summary>
	/// 商家分类表：管理操作 API 实现
	/// </summary>
public  class StoreCategoriesAdminAppService : StoreAppService, IStoreCategoriesAdminAppService
{
		private readonly IStoreCategoriesRepository _repository;

		public StoreCategoriesAdminAppService(IStoreCategoriesRepository repository)
        {
			_repository = repository;
        }
	}
}
