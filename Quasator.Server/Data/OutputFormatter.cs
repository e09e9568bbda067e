/*
 * Reflection helpers for the CSV formatter. They choose which properties become columns and read a
 * cell value from either a plain entity or an OData select/expand wrapper. Columns are public
 * readable instance properties of simple types, narrowed to the $select list when one is given.
 */
using System.Reflection;
using System.Web;
using Microsoft.AspNetCore.OData.Query.Wrapper;

namespace Quasator.Server.Data;

public static class OutputFormatter
{
    public static object GetValue(object target, string name)
    {
        // Rows shaped by $select arrive as wrappers whose values are read by name from their
        // dictionary, while plain entities are read by reflection.
        var wrapper = target as ISelectExpandWrapper;
        return wrapper is null
            ? target.GetType().GetProperty(name).GetValue(target)
            : wrapper.ToDictionary()[name];
    }

    public static IEnumerable<KeyValuePair<string, Type>> 
        GetPropertiesFromSelect(string queryString, Type type)
    {
        var values = HttpUtility.ParseQueryString(queryString);
        // An entry "Nav.Prop as NavProp" is the column named by its alias.
        var propertyNames = values["$select"]?.Split(",").Select(name => name.Split(" as ").Last().Trim()).ToArray() ?? Array.Empty<string>();
        // For a wrapper type, the first generic argument is the entity type whose properties are
        // listed.
        var actualType = typeof(ISelectExpandWrapper).IsAssignableFrom(type) 
                ? type.GenericTypeArguments.First() : type;
        return GetProperties(actualType).Where(p => propertyNames.Contains(p.Key));
    }

    public static IEnumerable<KeyValuePair<string, Type>> GetProperties(Type type)
    {
        var query = 
            from p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            where p.CanRead && OutputFormatter.IsSimpleType(p.PropertyType)
            select new KeyValuePair<string, Type>(p.Name, p.PropertyType);
        return query;
    }

    public static bool IsSimpleType(Type type)
    {
        var visitedType = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)
            ? Nullable.GetUnderlyingType(type) : type;

        // Simple types are Guid, DateTimeOffset and any TypeCode from Boolean through String,
        // covering numerics, char, DateTime and string. Nullable forms count by their underlying
        // type.
        if (visitedType == typeof(Guid) || visitedType == typeof(DateTimeOffset)) return true;

        var code = Type.GetTypeCode(visitedType);
        return (
            code >= TypeCode.Boolean && code <= TypeCode.String
        );
    }
}
