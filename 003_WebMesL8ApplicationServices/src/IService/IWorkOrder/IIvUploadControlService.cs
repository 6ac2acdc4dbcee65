/*
 * Declares upload-control records that are listed by work order, saved from a model, and deleted
 * by an int id; saving and deleting report through a string.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IWorkOrder
{
    public interface IIvUploadControlService
    {
        List<Object> GetList(string workOrder);
        string Save(SaveIvUploadControlModel model);
        string Delete(int id);
    }
}
