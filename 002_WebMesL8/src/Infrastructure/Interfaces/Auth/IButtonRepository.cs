/*
 * Adds one method returning button rows to the generic button repository.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.Auth
{
    public interface IButtonRepository: IRepository<button>,IRepository
    {
        List<button> GetButtonList();
    }
}
