/*
 * Adds nothing beyond the constructor, which binds the generic repository base to df_lines and the
 * unit of work.
 */
using Microsoft.AspNetCore.Http;
using SqlSugar;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfLinesRepository : Repository<df_lines>, IDfLinesRepository
    {
        public DfLinesRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
