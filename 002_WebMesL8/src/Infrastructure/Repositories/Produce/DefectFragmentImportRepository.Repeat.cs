/*
 * Checks for, and fetches, the DefectFragmentImport row that shares eight fields with an import
 * request: shift date, area, workstation, shift type, cell supplier, cell size, cell type and
 * module size. Both methods build the same condition with SqlSugar's Expressionable and pass it to
 * the Repository base, IsAny for existence and QuerySingle for the row. The two stay consistent
 * only while their conditions are identical, so a change to the key fields must be made in both.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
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
        /// Returns true when any stored row matches all eight fields of the request.
        /// </summary>
        public bool IsExist(DefectFragmentImportRequestModel model)
        {
            var whereExpression = SqlSugar.Expressionable.Create<DefectFragmentImport>()
                .And(t => t.ShiftDate == model.ShiftDate && t.AreaCode == model.AreaCode && t.WksId == model.WksId && t.ShiftType == model.ShiftType && t.CellSupplier == model.CellSupplier && t.CellSize == model.CellSize && t.CellType == model.CellType && t.ModSize == model.ModSize)
                .ToExpression();
            if (IsAny(whereExpression))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hands the same eight-field condition to the base QuerySingle and returns its row.
        /// </summary>
        public DefectFragmentImport QuerySingleByModel(DefectFragmentImportRequestModel model)
        {
            var whereExpression = SqlSugar.Expressionable.Create<DefectFragmentImport>()
                .And(t => t.ShiftDate == model.ShiftDate && t.AreaCode == model.AreaCode && t.WksId == model.WksId && t.ShiftType == model.ShiftType && t.CellSupplier == model.CellSupplier && t.CellSize == model.CellSize && t.CellType == model.CellType && t.ModSize == model.ModSize)
                .ToExpression();
            return QuerySingle(whereExpression);
        }
    }
}
