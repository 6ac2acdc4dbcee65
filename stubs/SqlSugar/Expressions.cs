// Stand-in for SqlSugar, written from the project's calls: runs the callers' lambda expressions over rows in
// memory with the meaning that SQL Server gives them. Text compares without regard to case or trailing
// blanks (the default collation), LIKE-style Contains/StartsWith/EndsWith too. Conditions have three values:
// a comparison with NULL is unknown (so x.A != "b" skips rows whose A is NULL, while x.A != null is IS NOT
// NULL), as is a part that meets a NULL on the way (x.A.Trim() == "b" with A NULL); AND, OR and NOT combine
// them as SQL does, and only rows whose condition is true pass. A projected value that meets a NULL is NULL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    internal static class SqlExpression
    {
        /// <summary>A condition as SQL Server reads it: only a row for which it is true passes, not one for
        /// which it is false or unknown (NULL).</summary>
        public static Func<T, bool> Predicate<T>(Expression<Func<T, bool>> expression)
        {
            var body = Expression.Equal(Tri(expression.Body), Expression.Constant(true, typeof(bool?)));
            var compiled = Expression.Lambda<Func<T, bool>>(body, expression.Parameters).Compile();
            return row => compiled(row);
        }

        /// <summary>A projection or key; a NULL met on the way gives NULL.</summary>
        public static Func<T, TResult> Projection<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            var body = new SqlValues().Visit(expression.Body);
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

        // ---- the functions that the rewritten expressions call; null stands for unknown ----

        private static string Trimmed(string s) => s.TrimEnd(' ');

        public static bool? TextEqual(string a, string b)
        {
            if (a == null || b == null) return null;
            return string.Equals(Trimmed(a), Trimmed(b), StringComparison.OrdinalIgnoreCase);
        }

        public static int TextCompare(string a, string b)
        {
            if (a == null || b == null) throw new NullReferenceException();
            return string.Compare(Trimmed(a), Trimmed(b), StringComparison.OrdinalIgnoreCase);
        }

        public static bool? Like(string text, string part, int where)
        {
            if (text == null || part == null) return null;
            switch (where)
            {
                case 0: return text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
                case 1: return text.StartsWith(part, StringComparison.OrdinalIgnoreCase);
                default: return text.EndsWith(part, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool? In<TValue>(IEnumerable<TValue> values, TValue value)
        {
            if (value == null) return null;
            if (values == null) return false;
            if (value is string text) return values.Any(v => TextEqual(v as string, text) == true);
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

        private static readonly MethodInfo TextEqualMethod = typeof(SqlExpression).GetMethod(nameof(TextEqual));
        private static readonly MethodInfo TextCompareMethod = typeof(SqlExpression).GetMethod(nameof(TextCompare));
        private static readonly MethodInfo LikeMethod = typeof(SqlExpression).GetMethod(nameof(Like));
        private static readonly MethodInfo InMethod = typeof(SqlExpression).GetMethod(nameof(In));
        private static readonly Expression Unknown = Expression.Constant(null, typeof(bool?));
        private static readonly Expression True = Expression.Constant(true, typeof(bool?));
        private static readonly Expression False = Expression.Constant(false, typeof(bool?));

        private static bool IsNullConstant(Expression e)
        {
            while (e is UnaryExpression u && e.NodeType == ExpressionType.Convert) e = u.Operand;
            return e is ConstantExpression c && c.Value == null;
        }

        private static bool IsComparison(ExpressionType type)
        {
            return type == ExpressionType.Equal || type == ExpressionType.NotEqual || type == ExpressionType.LessThan
                || type == ExpressionType.LessThanOrEqual || type == ExpressionType.GreaterThan || type == ExpressionType.GreaterThanOrEqual;
        }

        /// <summary>A condition whose truth SQL decides in three values (Tri handles it).</summary>
        private static bool IsCondition(Expression e)
        {
            if (e.Type != typeof(bool)) return false;
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso:
                case ExpressionType.OrElse:
                case ExpressionType.Not:
                    return true;
                case ExpressionType.Call:
                    return Predicate((MethodCallExpression)e) != null;
                default:
                    return IsComparison(e.NodeType);
            }
        }

        /// <summary>A bool expression rewritten to bool?, where null is SQL's unknown: AND, OR and NOT in three
        /// values; a comparison with NULL, or a NULL met while working out a part, is unknown.</summary>
        private static Expression Tri(Expression e)
        {
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso:
                case ExpressionType.OrElse:
                {
                    var node = (BinaryExpression)e;
                    var and = e.NodeType == ExpressionType.AndAlso;
                    var left = Expression.Variable(typeof(bool?));
                    // false AND x is false and true OR x is true without working out x, as C# does.
                    return Expression.Block(new[] { left },
                        Expression.Assign(left, Tri(node.Left)),
                        Expression.Condition(Expression.Equal(left, and ? False : True), and ? False : True,
                            and ? Expression.And(left, Tri(node.Right)) : Expression.Or(left, Tri(node.Right))));
                }
                case ExpressionType.Not:
                    if (e.Type == typeof(bool)) return Expression.Not(Tri(((UnaryExpression)e).Operand));
                    break;
                case ExpressionType.Conditional:
                {
                    var node = (ConditionalExpression)e;
                    return Expression.Condition(Expression.Equal(Tri(node.Test), True), Tri(node.IfTrue), Tri(node.IfFalse));
                }
                case ExpressionType.Call:
                {
                    var predicate = Predicate((MethodCallExpression)e);
                    if (predicate != null) return Guard(predicate);
                    break;
                }
            }
            if (IsComparison(e.NodeType)) return Guard(Compare((BinaryExpression)e));
            return Guard(Expression.Convert(new SqlValues().Visit(e), typeof(bool?)));
        }

        /// <summary>A part whose working out meets a NULL (x.A.Length with A NULL) is unknown.</summary>
        private static Expression Guard(Expression e)
        {
            return Expression.TryCatch(e,
                Expression.Catch(typeof(NullReferenceException), Unknown),
                Expression.Catch(typeof(InvalidOperationException), Unknown));
        }

        /// <summary>A comparison as bool?: text without regard to case or trailing blanks; anything compared
        /// with NULL is unknown, but x.A == null and x.A != null are IS NULL and IS NOT NULL.</summary>
        private static Expression Compare(BinaryExpression node)
        {
            var values = new SqlValues();
            var left = values.Visit(node.Left);
            var right = values.Visit(node.Right);
            var equality = node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual;
            if (equality && (IsNullConstant(left) || IsNullConstant(right)))
                return Expression.Convert(node.Update(left, node.Conversion, right), typeof(bool?));
            if (equality && left.Type == typeof(string) && right.Type == typeof(string))
            {
                var equal = Expression.Call(TextEqualMethod, left, right);
                return node.NodeType == ExpressionType.Equal ? (Expression)equal : Expression.Not(equal);
            }
            if (left.Type == right.Type && Nullable.GetUnderlyingType(left.Type) != null)
                return Expression.MakeBinary(node.NodeType, left, right, true, node.Method);
            return Expression.Convert(node.Update(left, node.Conversion, right), typeof(bool?));
        }

        /// <summary>Calls that are SQL conditions, as bool?: text Contains/StartsWith/EndsWith/Equals (LIKE and =)
        /// and list.Contains(x.A) (IN); null for any other call.</summary>
        private static Expression Predicate(MethodCallExpression node)
        {
            var method = node.Method;
            var args = node.Arguments;
            if (method.DeclaringType == typeof(string))
            {
                if (!method.IsStatic && args.Count == 1 && args[0].Type == typeof(string))
                {
                    var values = new SqlValues();
                    switch (method.Name)
                    {
                        case "Contains": return Expression.Call(LikeMethod, values.Visit(node.Object), values.Visit(args[0]), Expression.Constant(0));
                        case "StartsWith": return Expression.Call(LikeMethod, values.Visit(node.Object), values.Visit(args[0]), Expression.Constant(1));
                        case "EndsWith": return Expression.Call(LikeMethod, values.Visit(node.Object), values.Visit(args[0]), Expression.Constant(2));
                        case "Equals": return Expression.Call(TextEqualMethod, values.Visit(node.Object), values.Visit(args[0]));
                    }
                }
                if (method.IsStatic && method.Name == "Equals" && args.Count == 2 && args[0].Type == typeof(string) && args[1].Type == typeof(string))
                {
                    var values = new SqlValues();
                    return Expression.Call(TextEqualMethod, values.Visit(args[0]), values.Visit(args[1]));
                }
                return null;
            }
            if (method.Name == "Contains")
            {
                Expression list = null, value = null;
                if (method.IsStatic && method.DeclaringType == typeof(Enumerable) && args.Count == 2)
                {
                    list = args[0];
                    value = args[1];
                }
                else if (!method.IsStatic && args.Count == 1 && node.Object != null)
                {
                    list = node.Object;
                    value = args[0];
                }
                if (list != null)
                {
                    var enumerable = typeof(IEnumerable<>).MakeGenericType(value.Type);
                    if (enumerable.IsAssignableFrom(list.Type))
                    {
                        var values = new SqlValues();
                        return Expression.Call(InMethod.MakeGenericMethod(value.Type), Expression.Convert(values.Visit(list), enumerable), values.Visit(value));
                    }
                }
            }
            return null;
        }

        /// <summary>Values: a call on a NULL gives NULL (or, where nothing can stand for NULL, fails, so that the
        /// condition around it is unknown); text compares as SQL does; a condition inside a value is true only
        /// when SQL finds it true.</summary>
        private class SqlValues : ExpressionVisitor
        {
            public override Expression Visit(Expression node)
            {
                if (node != null && IsCondition(node)) return Expression.Equal(Tri(node), True);
                return base.Visit(node);
            }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                var method = node.Method;
                var args = node.Arguments;
                if (method.DeclaringType == typeof(string))
                {
                    if (!method.IsStatic && method.Name == "CompareTo" && args.Count == 1 && args[0].Type == typeof(string))
                        return Expression.Call(TextCompareMethod, Visit(node.Object), Visit(args[0]));
                    if (method.IsStatic && method.Name == "Compare" && args.Count == 2 && args[0].Type == typeof(string) && args[1].Type == typeof(string))
                        return Expression.Call(TextCompareMethod, Visit(args[0]), Visit(args[1]));
                }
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
