/*
 * Declares order-data maintenance. It provides a paged list wrapped in PageItem, add, update and
 * delete through model objects that return a string, and a list lookup keyed by a saleorder
 * string.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IWorkOrder
{
    public interface IOrderDataService
    {
        PageItem<Object> GetOrderDataList(OrderTypePageModel model);
        string AddOrderData(AddOrderDataModel model);
        string UpdateOrderData(UpdateOrderDataModel model);
        string DeleteOrderData(DeleteOrderDataModel model);
        List<Object> GetOrderDataListByProductCode(string saleorder);
    }
}
