/*
 * Helpers for partial updates and optimistic concurrency on OData entities. Apply copies the
 * non-null writable properties of one object onto another. IfMatch reads the If-Match ETag through
 * the OData ETag handler and pairs its values with the element type's concurrency-check
 * properties. ApplyTo turns that map into an equality filter on a query, so only rows still
 * holding those values match.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.OData.Extensions;
using Microsoft.Net.Http.Headers;

namespace Quasator.Server.Data;

public static class EntityPatch
{
    public static void Apply(object obj, object source)
    {
        var type = obj.GetType();
        // Properties marked DatabaseGenerated, with any option, are never overwritten. They are
        // read from the type of obj, so source must be an instance that declares them.
        var properties = type.GetProperties().Where(p => p.CanWrite && !p.GetCustomAttributes(typeof(DatabaseGeneratedAttribute), false).Cast<DatabaseGeneratedAttribute>().Any());
        foreach (var propertyInfo in properties)
        {
            var value = propertyInfo.GetValue(source, null);
            // A null value is skipped, so a patch cannot set a property to null, but value-type
            // defaults such as 0 or false do overwrite.
            if (value != null)
            {
                propertyInfo.SetValue(obj, value, null);
            }
        }
    }
    public static IDictionary<string, object?>? IfMatch(HttpRequest request, Type elementType)
    {
        if (request.Headers.TryGetValue("If-Match", out var value))
        {
            // Only a single header entry is supported, since SingleOrDefault throws when there are
            // several.
            var etagHeader = EntityTagHeaderValue.Parse(value.SingleOrDefault());
            if (etagHeader is not null)
            {
                var values = request.GetETagHandler().ParseETag(etagHeader) ?? new Dictionary<string, object?>();

                // ETag values are keyed by position "0", "1" and so on, and are paired with the
                // ConcurrencyCheck properties sorted by name. For example, RowVersion takes "0"
                // and Status takes "1", and a missing key throws.
                return elementType.GetProperties()
                    .Where(pi => pi.GetCustomAttributes(typeof(ConcurrencyCheckAttribute), false).Any())
                    .OrderBy(pi => pi.Name)
                    .Select((pi, i) => new { Index = i, Name = pi.Name })
                    .ToDictionary(p => p.Name, p => values[p.Index.ToString()]);
            }
        }
        // Null means there is no usable If-Match, which ApplyTo treats as no filter.
        return null;
    }

    public static IQueryable<T> ApplyTo<T>(HttpRequest request, IQueryable<T> query)
    {
        var ifMatch = IfMatch(request, query.ElementType);
        if (ifMatch is not null)
        {
            var type = query.ElementType;

            var parameterExpression = Expression.Parameter(type);

            Expression predicate = null!;
            foreach (var (k, v) in ifMatch)
            {
                var propertyInfo = query.ElementType.GetProperty(k)!;
                var underlyingType = Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;
                // A DateTimeOffset is turned into its UTC DateTime before conversion, and null
                // stays null.
                var value = v is null ? null : Convert.ChangeType((v is DateTimeOffset) ? ((DateTimeOffset)v).UtcDateTime : v, underlyingType);

                var propertyExpression = Expression.Property(parameterExpression, k);
                // Expression.Equal needs both sides to have the same type, so for an int? property
                // a constant 5 of type int is converted to int?.
                var valueExpression = value is not null
                    ? (IsNullable(propertyInfo.PropertyType) ? ToNullable(Expression.Constant(value)) : Expression.Constant(value))
                    : Expression.Constant(null);
                var equalExpression = Expression.Equal(propertyExpression, valueExpression);

                predicate = (predicate is null) ? equalExpression : Expression.AndAlso(predicate, equalExpression);
            }

            // An empty map leaves the predicate null, so the query is returned unfiltered.
            return predicate is not null
                ? query.Where(Expression.Lambda<Func<T, bool>>(predicate, parameterExpression))
                : query;
        }

        return query;
    }

    /// <summary>
    /// Wraps the expression in a conversion to Nullable&lt;T&gt; unless its type already accepts
    /// null.
    /// </summary>
    public static Expression ToNullable(Expression expression)
    {
        return IsNullable(expression.Type)
            ? expression
            : Expression.Convert(expression, ToNullable(expression.Type));
    }

    /// <summary>
    /// For example, string and int? are nullable, while int is not.
    /// </summary>
    public static bool IsNullable(Type clrType)
    {
        return !clrType.IsValueType
            || (clrType.IsGenericType && clrType.GetGenericTypeDefinition() == typeof(Nullable<>));
    }

    public static Type ToNullable(Type clrType)
    {
        return IsNullable(clrType)
            ? clrType
            : typeof(Nullable<>).MakeGenericType(clrType);
    }
}
