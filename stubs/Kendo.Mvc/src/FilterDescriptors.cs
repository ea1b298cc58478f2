// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): the grid's filter and sort descriptors.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace Kendo.Mvc
{
    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsNull,
        IsNotNull,
        IsEmpty,
        IsNotEmpty
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or
    }

    public interface IFilterDescriptor
    {
        Expression CreateFilterExpression(ParameterExpression parameter);
    }

    public class SortDescriptor
    {
        public SortDescriptor() { }

        public SortDescriptor(string member, ListSortDirection sortDirection)
        {
            Member = member;
            SortDirection = sortDirection;
        }

        public string Member { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }

    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor() { }

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue)
        {
            Member = member;
            Operator = filterOperator;
            Value = filterValue;
        }

        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        public Expression CreateFilterExpression(ParameterExpression parameter)
        {
            Expression member = parameter;
            foreach (var name in Member.Split('.'))
                member = Expression.PropertyOrField(member, name);

            var type = member.Type;
            var canBeNull = !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            var nullConstant = canBeNull ? Expression.Constant(null, type) : null;

            switch (Operator)
            {
                case FilterOperator.IsNull:
                    return canBeNull ? Expression.Equal(member, nullConstant) : (Expression)Expression.Constant(false);
                case FilterOperator.IsNotNull:
                    return canBeNull ? Expression.NotEqual(member, nullConstant) : (Expression)Expression.Constant(true);
                case FilterOperator.IsEmpty:
                    return Expression.Equal(member, Expression.Constant(string.Empty, type));
                case FilterOperator.IsNotEmpty:
                    return Expression.NotEqual(member, Expression.Constant(string.Empty, type));
            }

            if (type == typeof(string))
                return CreateStringExpression(member);

            var value = Expression.Constant(ConvertValue(Value, type), type);
            switch (Operator)
            {
                case FilterOperator.IsEqualTo: return Expression.Equal(member, value);
                case FilterOperator.IsNotEqualTo: return Expression.NotEqual(member, value);
                case FilterOperator.IsLessThan: return Expression.LessThan(member, value);
                case FilterOperator.IsLessThanOrEqualTo: return Expression.LessThanOrEqual(member, value);
                case FilterOperator.IsGreaterThan: return Expression.GreaterThan(member, value);
                case FilterOperator.IsGreaterThanOrEqualTo: return Expression.GreaterThanOrEqual(member, value);
                default:
                    // text operators on a non-text member work on its text
                    var text = Expression.Call(member, typeof(object).GetMethod("ToString"));
                    var textFilter = new FilterDescriptor("x", Operator, Value);
                    var body = textFilter.CreateStringExpression(text);
                    return canBeNull ? Expression.AndAlso(Expression.NotEqual(member, nullConstant), body) : body;
            }
        }

        // Text is compared without regard to case, as the grid's filter menu does.
        private Expression CreateStringExpression(Expression member)
        {
            var text = Value == null ? null : Convert.ToString(Value, CultureInfo.InvariantCulture).ToLowerInvariant();
            var value = Expression.Constant(text, typeof(string));
            var notNull = Expression.NotEqual(member, Expression.Constant(null, typeof(string)));
            var lower = Expression.Call(member, typeof(string).GetMethod("ToLower", Type.EmptyTypes));

            switch (Operator)
            {
                case FilterOperator.IsEqualTo:
                    return text == null ? Expression.Equal(member, value) : (Expression)Expression.AndAlso(notNull, Expression.Equal(lower, value));
                case FilterOperator.IsNotEqualTo:
                    return text == null ? Expression.NotEqual(member, value) : (Expression)Expression.OrElse(Expression.Not(notNull), Expression.NotEqual(lower, value));
                case FilterOperator.StartsWith:
                    return Expression.AndAlso(notNull, Expression.Call(lower, typeof(string).GetMethod("StartsWith", new[] { typeof(string) }), value));
                case FilterOperator.EndsWith:
                    return Expression.AndAlso(notNull, Expression.Call(lower, typeof(string).GetMethod("EndsWith", new[] { typeof(string) }), value));
                case FilterOperator.Contains:
                    return Expression.AndAlso(notNull, Expression.Call(lower, typeof(string).GetMethod("Contains", new[] { typeof(string) }), value));
                case FilterOperator.DoesNotContain:
                    return Expression.OrElse(Expression.Not(notNull), Expression.Not(Expression.Call(lower, typeof(string).GetMethod("Contains", new[] { typeof(string) }), value)));
                default:
                    var compare = Expression.Call(typeof(string).GetMethod("Compare", new[] { typeof(string), typeof(string) }), lower, value);
                    var zero = Expression.Constant(0);
                    switch (Operator)
                    {
                        case FilterOperator.IsLessThan: return Expression.AndAlso(notNull, Expression.LessThan(compare, zero));
                        case FilterOperator.IsLessThanOrEqualTo: return Expression.AndAlso(notNull, Expression.LessThanOrEqual(compare, zero));
                        case FilterOperator.IsGreaterThan: return Expression.AndAlso(notNull, Expression.GreaterThan(compare, zero));
                        default: return Expression.AndAlso(notNull, Expression.GreaterThanOrEqual(compare, zero));
                    }
            }
        }

        private static object ConvertValue(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return null;
            if (target.IsInstanceOfType(value))
                return value;
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            if (target == typeof(Guid))
                return Guid.Parse(text);
            if (target == typeof(DateTime))
                return value is DateTime ? value : DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (target == typeof(DateTimeOffset))
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            if (target == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public CompositeFilterDescriptor()
        {
            FilterDescriptors = new List<IFilterDescriptor>();
        }

        public FilterCompositionLogicalOperator LogicalOperator { get; set; }

        public IList<IFilterDescriptor> FilterDescriptors { get; set; }

        public Expression CreateFilterExpression(ParameterExpression parameter)
        {
            Expression result = null;
            foreach (var filter in FilterDescriptors)
            {
                var expression = filter.CreateFilterExpression(parameter);
                result = result == null ? expression
                    : LogicalOperator == FilterCompositionLogicalOperator.And ? Expression.AndAlso(result, expression)
                    : Expression.OrElse(result, expression);
            }
            return result ?? Expression.Constant(true);
        }
    }
}
