// Stand-in for SqlSugar, written from the project's calls: runs the callers' lambda expressions over rows in
// memory with the meaning that SQL Server gives them. Text compares without regard to case or trailing
// blanks (the default collation), LIKE-style Contains/StartsWith/EndsWith too; a comparison with a NULL
// column is not true (so x.A != "b" skips rows whose A is NULL, while x.A != null is IS NOT NULL); a NULL
// met on the way (x.A.Trim() with A NULL) makes a condition unknown, so the row is left out, and makes a
// projected value NULL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    internal static class SqlExpression
    {
        /// <summary>A condition as SQL Server reads it; a row whose condition fails on a NULL is left out.</summary>
        public static Func<T, bool> Predicate<T>(Expression<Func<T, bool>> expression)
        {
            var body = new SqlSemantics().Visit(expression.Body);
            var compiled = Expression.Lambda<Func<T, bool>>(body, expression.Parameters).Compile();
            return row =>
            {
                try
                {
                    return compiled(row);
                }
                catch (NullReferenceException)
                {
                    return false;
                }
                catch (InvalidOperationException)
                {
                    // Nullable<T>.Value of a NULL.
                    return false;
                }
            };
        }

        /// <summary>A projection or key; a NULL met on the way gives NULL.</summary>
        public static Func<T, TResult> Projection<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            var body = new SqlSemantics().Visit(expression.Body);
            return Expression.Lambda<Func<T, TResult>>(body, expression.Parameters).Compile();
        }

        /// <summary>The names of the members that a lambda such as it => new { it.a, it.b } or it => it.a names.</summary>
        public static List<string> MemberNames(LambdaExpression expression)
        {
            var names = new List<string>();
            var body = expression.Body;
            while (body is UnaryExpression unary && body.NodeType == ExpressionType.Convert) body = unary.Operand;
            if (body is NewExpression create)
            {
                foreach (var argument in create.Arguments)
                {
                    var a = argument;
                    while (a is UnaryExpression u && a.NodeType == ExpressionType.Convert) a = u.Operand;
                    if (a is MemberExpression m) names.Add(m.Member.Name);
                }
                if (names.Count == 0 && create.Members != null) names.AddRange(create.Members.Select(m => m.Name));
            }
            else if (body is MemberInitExpression init)
            {
                names.AddRange(init.Bindings.Select(b => b.Member.Name));
            }
            else if (body is MemberExpression member)
            {
                names.Add(member.Member.Name);
            }
            else if (body is NewArrayExpression array)
            {
                foreach (var item in array.Expressions)
                {
                    var a = item;
                    while (a is UnaryExpression u && a.NodeType == ExpressionType.Convert) a = u.Operand;
                    if (a is MemberExpression m) names.Add(m.Member.Name);
                }
            }
            return names;
        }

        // ---- the functions that the rewritten expressions call ----

        private static string Trimmed(string s) => s.TrimEnd(' ');

        public static bool TextEqual(string a, string b)
        {
            if (a == null || b == null) return false;
            return string.Equals(Trimmed(a), Trimmed(b), StringComparison.OrdinalIgnoreCase);
        }

        public static bool TextNotEqual(string a, string b)
        {
            if (a == null || b == null) return false;
            return !string.Equals(Trimmed(a), Trimmed(b), StringComparison.OrdinalIgnoreCase);
        }

        public static int TextCompare(string a, string b)
        {
            if (a == null || b == null) throw new NullReferenceException();
            return string.Compare(Trimmed(a), Trimmed(b), StringComparison.OrdinalIgnoreCase);
        }

        public static bool NotEqual<TValue>(TValue? a, TValue? b) where TValue : struct
        {
            if (!a.HasValue || !b.HasValue) return false;
            return !a.Value.Equals(b.Value);
        }

        public static bool Like(string text, string part, int where)
        {
            if (text == null || part == null) throw new NullReferenceException();
            switch (where)
            {
                case 0: return text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
                case 1: return text.StartsWith(part, StringComparison.OrdinalIgnoreCase);
                default: return text.EndsWith(part, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool In<TValue>(IEnumerable<TValue> values, TValue value)
        {
            if (values == null) return false;
            if (value is string text) return values.Any(v => TextEqual(v as string, text));
            return values.Contains(value);
        }

        /// <summary>Orders as SQL Server does: NULL first, text without regard to case.</summary>
        public static readonly IComparer<object> Comparer = new SqlComparer();

        private class SqlComparer : IComparer<object>
        {
            public int Compare(object x, object y)
            {
                if (x == null || x is DBNull) return y == null || y is DBNull ? 0 : -1;
                if (y == null || y is DBNull) return 1;
                if (x is string a && y is string b) return string.Compare(Trimmed(a), Trimmed(b), StringComparison.OrdinalIgnoreCase);
                if (x.GetType() != y.GetType() && IsNumber(x) && IsNumber(y))
                    return Convert.ToDecimal(x).CompareTo(Convert.ToDecimal(y));
                if (x is IComparable c) return c.CompareTo(y);
                return string.CompareOrdinal(x.ToString(), y.ToString());
            }

            private static bool IsNumber(object v) => v is int || v is long || v is short || v is byte || v is decimal || v is double || v is float;
        }

        /// <summary>The rewriting itself.</summary>
        private class SqlSemantics : ExpressionVisitor
        {
            private static readonly MethodInfo TextEqualMethod = typeof(SqlExpression).GetMethod(nameof(TextEqual));
            private static readonly MethodInfo TextNotEqualMethod = typeof(SqlExpression).GetMethod(nameof(TextNotEqual));
            private static readonly MethodInfo TextCompareMethod = typeof(SqlExpression).GetMethod(nameof(TextCompare));
            private static readonly MethodInfo NotEqualMethod = typeof(SqlExpression).GetMethod(nameof(NotEqual));
            private static readonly MethodInfo LikeMethod = typeof(SqlExpression).GetMethod(nameof(Like));
            private static readonly MethodInfo InMethod = typeof(SqlExpression).GetMethod(nameof(In));

            private static bool IsNullConstant(Expression e)
            {
                while (e is UnaryExpression u && e.NodeType == ExpressionType.Convert) e = u.Operand;
                return e is ConstantExpression c && c.Value == null;
            }

            protected override Expression VisitBinary(BinaryExpression node)
            {
                if (node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual)
                {
                    var left = Visit(node.Left);
                    var right = Visit(node.Right);
                    // x.A == null and x.A != null are IS NULL and IS NOT NULL.
                    if (IsNullConstant(left) || IsNullConstant(right))
                        return node.Update(left, node.Conversion, right);
                    if (left.Type == typeof(string) && right.Type == typeof(string))
                        return Expression.Call(node.NodeType == ExpressionType.Equal ? TextEqualMethod : TextNotEqualMethod, left, right);
                    if (node.NodeType == ExpressionType.NotEqual && left.Type == right.Type && Nullable.GetUnderlyingType(left.Type) != null && node.Method == null)
                        return Expression.Call(NotEqualMethod.MakeGenericMethod(Nullable.GetUnderlyingType(left.Type)), left, right);
                    return node.Update(left, node.Conversion, right);
                }
                return base.VisitBinary(node);
            }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                var method = node.Method;
                var args = node.Arguments;
                if (method.DeclaringType == typeof(string))
                {
                    if (!method.IsStatic && args.Count == 1 && args[0].Type == typeof(string))
                    {
                        var target = Visit(node.Object);
                        var arg = Visit(args[0]);
                        switch (method.Name)
                        {
                            case "Contains": return Expression.Call(LikeMethod, target, arg, Expression.Constant(0));
                            case "StartsWith": return Expression.Call(LikeMethod, target, arg, Expression.Constant(1));
                            case "EndsWith": return Expression.Call(LikeMethod, target, arg, Expression.Constant(2));
                            case "Equals": return Expression.Call(TextEqualMethod, target, arg);
                            case "CompareTo": return Expression.Call(TextCompareMethod, target, arg);
                        }
                    }
                    if (method.IsStatic && args.Count == 2 && args[0].Type == typeof(string) && args[1].Type == typeof(string))
                    {
                        if (method.Name == "Equals") return Expression.Call(TextEqualMethod, Visit(args[0]), Visit(args[1]));
                        if (method.Name == "Compare") return Expression.Call(TextCompareMethod, Visit(args[0]), Visit(args[1]));
                    }
                }
                // list.Contains(x.A) and Enumerable.Contains(list, x.A) are IN (...).
                if (method.Name == "Contains")
                {
                    Expression values = null, value = null;
                    if (method.IsStatic && method.DeclaringType == typeof(Enumerable) && args.Count == 2)
                    {
                        values = args[0];
                        value = args[1];
                    }
                    else if (!method.IsStatic && args.Count == 1 && node.Object != null && node.Object.Type != typeof(string))
                    {
                        values = node.Object;
                        value = args[0];
                    }
                    if (values != null)
                    {
                        var enumerable = typeof(IEnumerable<>).MakeGenericType(value.Type);
                        if (enumerable.IsAssignableFrom(values.Type))
                            return Expression.Call(InMethod.MakeGenericMethod(value.Type), Expression.Convert(Visit(values), enumerable), Visit(value));
                    }
                }
                // Any other call on a NULL gives NULL (or leaves the row out, when nothing can stand for NULL).
                if (!method.IsStatic && node.Object != null && !node.Object.Type.IsValueType && !(node.Object is ParameterExpression)
                    && (!node.Type.IsValueType || Nullable.GetUnderlyingType(node.Type) != null))
                {
                    var target = Visit(node.Object);
                    var visited = args.Select(Visit).ToList();
                    if (target is ConstantExpression) return node.Update(target, visited);
                    var holder = Expression.Variable(target.Type);
                    return Expression.Block(new[] { holder },
                        Expression.Assign(holder, target),
                        Expression.Condition(Expression.Equal(holder, Expression.Constant(null, target.Type)),
                            Expression.Constant(null, node.Type),
                            node.Update(holder, visited)));
                }
                return base.VisitMethodCall(node);
            }
        }
    }
}
