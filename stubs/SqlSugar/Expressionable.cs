// Stand-in for SqlSugar, written from the project's calls: builds one condition out of several.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    public static class Expressionable
    {
        public static Expressionable<T> Create<T>() where T : class, new()
        {
            return new Expressionable<T>();
        }
    }

    /// <summary>
    /// This stub only joins conditions with AND, unlike SqlSugar's Expressionable, which also
    /// offers Or and OrIF.
    /// </summary>
    public class Expressionable<T> where T : class, new()
    {
        private Expression<Func<T, bool>> _expression;

        public Expressionable<T> And(Expression<Func<T, bool>> expression)
        {
            _expression = _expression == null ? expression : Join(_expression, expression);
            return this;
        }

        public Expressionable<T> AndIF(bool isAnd, Expression<Func<T, bool>> expression)
        {
            return isAnd ? And(expression) : this;
        }

        /// <summary>The joined condition; it => true when none was added.</summary>
        public Expression<Func<T, bool>> ToExpression()
        {
            return _expression ?? (it => true);
        }

        private static Expression<Func<T, bool>> Join(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var parameter = left.Parameters[0];
            var body = new Rebind(right.Parameters[0], parameter).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, body), parameter);
        }

        private class Rebind : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public Rebind(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node) => node == _from ? _to : node;
        }
    }
}
