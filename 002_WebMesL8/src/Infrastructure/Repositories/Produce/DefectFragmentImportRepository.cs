using System;
using System.Linq.Expressions;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class DefectFragmentImportRepository : Repository<DefectFragmentImport>, IDefectFragmentImportRepository
    {
        public DefectFragmentImportRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// A record is identified by shift date, area, station, shift type, cell supplier, cell
        /// size, cell type and module size. Keep this key the same as the one in
        /// QuerySingleByModel.
        /// </summary>
        public bool IsExist(DefectFragmentImportRequestModel model)
        {
            Expression<Func<DefectFragmentImport, bool>> expression = Expressionable.Create<DefectFragmentImport>()
                .And(t => t.ShiftDate == model.ShiftDate)
                .And(t => t.AreaCode == model.AreaCode)
                .And(t => t.WksId == model.WksId)
                .And(t => t.ShiftType == model.ShiftType)
                .And(t => t.CellSupplier == model.CellSupplier)
                .And(t => t.CellSize == model.CellSize)
                .And(t => t.CellType == model.CellType)
                .And(t => t.ModSize == model.ModSize)
                .ToExpression();

            if (IsAny(expression))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same eight-field key as IsExist.
        /// </summary>
        public DefectFragmentImport QuerySingleByModel(DefectFragmentImportRequestModel model)
        {
            Expression<Func<DefectFragmentImport, bool>> expression = Expressionable.Create<DefectFragmentImport>()
                .And(t => t.ShiftDate == model.ShiftDate)
                .And(t => t.AreaCode == model.AreaCode)
                .And(t => t.WksId == model.WksId)
                .And(t => t.ShiftType == model.ShiftType)
                .And(t => t.CellSupplier == model.CellSupplier)
                .And(t => t.CellSize == model.CellSize)
                .And(t => t.CellType == model.CellType)
                .And(t => t.ModSize == model.ModSize)
                .ToExpression();

            return QuerySingle(expression);
        }
    }
}
